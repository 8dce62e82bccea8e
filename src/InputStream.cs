/*
 * Adapts a System.IO.Stream to Java-style reads. Bytes come back as ints or signed bytes, end of
 * stream is reported as -1 rather than 0, and stream IO errors are rethrown as j2me.IOException.
 */
namespace j2me
{
	// Java の InputStream に当たる。System.IO.Stream を包む。
	internal class InputStream
	{
		internal System.IO.Stream m_st;

		public InputStream(System.IO.Stream st)
		{
			m_st = st;
		}

		// 1 バイト(0～255)を返す。終わりなら -1
		public int read()
		{
			try
			{
				return m_st.ReadByte();
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
		}

		// b の長さまで読み、読めたバイト数を返す。何も読めずに終わったら -1
		public int read(sbyte[] b)
		{
			return read(b, 0, b.Length);
		}

		public int read(sbyte[] b, int off, int len)
		{
			if (len == 0)
				return 0;
			byte[] buf = new byte[len];
			int n = 0;
			try
			{
				// Loops because Stream.Read may return fewer bytes than asked; it stops early only
				// when a read returns nothing.
				while (n < len)
				{
					int r = m_st.Read(buf, n, len - n);
					if (r <= 0)
						break;
					n += r;
				}
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
			for (int i = 0; i < n; i++)
				b[off + i] = (sbyte)buf[i];
			return n == 0 ? -1 : n;
		}

		public void close()
		{
			if (m_st != null)
				m_st.Close();
		}
	}
}
