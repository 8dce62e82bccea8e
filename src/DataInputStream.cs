/*
 * Reads big-endian bytes, shorts, ints, longs and short arrays by assembling single bytes from the
 * InputStream base. Any negative read() is treated as end of data and usually becomes an "EOF"
 * IOException.
 */
namespace j2me
{
	// Java の DataInputStream に当たる。数値はビッグエンディアン
	internal class DataInputStream : InputStream
	{
		public DataInputStream(InputStream ins) : base(ins.m_st)
		{
		}

		// 1 バイト読む。終わりなら IOException (EOF)
		int readU8()
		{
			int b = read();
			if (b < 0)
				throw new IOException("EOF");
			return b;
		}

		public sbyte readByte()
		{
			return (sbyte)readU8();
		}

		public short readShort()
		{
			int a = readU8();
			// The cast to short gives the sign, so the bytes 0xFF 0xFE read as -2.
			return (short)((a << 8) | readU8());
		}

		public int readInt()
		{
			int a = readU8();
			a = (a << 8) | readU8();
			a = (a << 8) | readU8();
			return (a << 8) | readU8();
		}

		public long readLong()
		{
			// The cast to uint keeps a negative low half from sign-extending over the high 32
			// bits.
			long a = (uint)readInt();
			return (a << 32) | (uint)readInt();
		}

		// b を埋めるまで読む。途中で終われば IOException (EOF)
		public void readFully(sbyte[] b)
		{
			// One read call must return the whole length, or this throws. An empty array reads
			// nothing.
			if (b.Length > 0 && read(b, 0, b.Length) != b.Length)
				throw new IOException("EOF");
		}

		// n バイト読み飛ばし、飛ばせたバイト数を返す
		public int skipBytes(int n)
		{
			int i;
			for (i = 0; i < n; i++)
			{
				if (read() < 0)
					break;
			}
			return i;
		}

		// short を v の長さまで読み、読めた個数を返す。何も読めずに終わったら -1
		public int read(short[] v)
		{
			int i;
			// Stopping at a pair boundary is a normal end. Data that ends after the first byte of
			// a pair throws instead. An empty v returns 0, not -1.
			for (i = 0; i < v.Length; i++)
			{
				int a = read();
				if (a < 0)
					break;
				int b = read();
				if (b < 0)
					throw new IOException("EOF");
				v[i] = (short)((a << 8) | b);
			}
			return (i == 0 && v.Length > 0) ? -1 : i;
		}
	}
}
