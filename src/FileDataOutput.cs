/*
 * Writes big-endian numbers and byte ranges to a stream by forwarding each call to one
 * DataOutputStream, which rethrows stream IOExceptions as the j2me IOException.
 */
namespace j2me
{
	// ファイルへ書く DataOutput。数値はビッグエンディアン
	internal class FileDataOutput
	{
		DataOutputStream m_dos;

		public FileDataOutput(System.IO.Stream st)
		{
			m_dos = new DataOutputStream(st);
		}

		public void writeByte(int v)
		{
			m_dos.writeByte(v);
		}

		public void writeShort(int v)
		{
			m_dos.writeShort(v);
		}

		public void writeInt(int v)
		{
			m_dos.writeInt(v);
		}

		public void writeLong(long v)
		{
			m_dos.writeLong(v);
		}

		public void write(sbyte[] b, int off, int len)
		{
			m_dos.write(b, off, len);
		}

		public void close()
		{
			m_dos.close();
		}
	}
}
