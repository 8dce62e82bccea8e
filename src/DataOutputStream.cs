/*
 * Writes big-endian numbers one byte at a time through put, which keeps the low 8 bits. Stream
 * IOExceptions are rethrown as the j2me IOException with the same message.
 */
namespace j2me
{
	// Java の DataOutputStream に当たる。数値はビッグエンディアン
	internal class DataOutputStream
	{
		System.IO.Stream m_st;

		public DataOutputStream(System.IO.Stream st)
		{
			m_st = st;
		}

		void put(int b)
		{
			try
			{
				m_st.WriteByte((byte)b);
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
		}

		// 下位 8 ビットを書く
		public void writeByte(int v)
		{
			put(v);
		}

		// 下位 16 ビットを書く
		public void writeShort(int v)
		{
			// v = 0x1234 writes 0x12 and then 0x34. Bits above 16 are dropped by the byte cast.
			put(v >> 8);
			put(v);
		}

		public void writeInt(int v)
		{
			put(v >> 24);
			put(v >> 16);
			put(v >> 8);
			put(v);
		}

		public void writeLong(long v)
		{
			// The high int goes first, then the low int, which matches DataInputStream.readLong.
			writeInt((int)(v >> 32));
			writeInt((int)v);
		}

		public void write(sbyte[] b, int off, int len)
		{
			// The range is copied into a byte array for Stream.Write. The cast keeps the bit
			// pattern, so -1 is written as 255.
			byte[] buf = new byte[len];
			for (int i = 0; i < len; i++)
				buf[i] = (byte)b[off + i];
			try
			{
				m_st.Write(buf, 0, len);
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
		}

		// short を 1 つずつ writeShort と同じ並びで書く (DataInputStream.read(short[]) と対)
		public void write(short[] v, int off, int len)
		{
			for (int i = 0; i < len; i++)
				writeShort(v[off + i]);
		}

		public void close()
		{
			try
			{
				m_st.Close();
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
		}
	}
}
