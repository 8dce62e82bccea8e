/*
 * Reads big-endian numbers and byte arrays from a stream by wrapping it in an InputStream and a
 * DataInputStream and forwarding each call. close closes that wrapper.
 */
namespace j2me
{
	// ファイルから読む DataInput。数値はビッグエンディアン
	internal class FileDataInput
	{
		DataInputStream m_dis;

		public FileDataInput(System.IO.Stream st)
		{
			m_dis = new DataInputStream(new InputStream(st));
		}

		public sbyte readByte()
		{
			return m_dis.readByte();
		}

		public short readShort()
		{
			return m_dis.readShort();
		}

		public int readInt()
		{
			return m_dis.readInt();
		}

		public long readLong()
		{
			return m_dis.readLong();
		}

		public void readFully(sbyte[] b)
		{
			m_dis.readFully(b);
		}

		public void close()
		{
			m_dis.close();
		}
	}
}
