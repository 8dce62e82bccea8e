/*
 * Opens the file named by a zero-terminated sbyte string for reading and hands the stream to
 * InputStream. IO and access errors while opening become the j2me IOException.
 */
namespace j2me
{
	// Java の FileInputStream に当たる。ファイル名は 0 で終わる sbyte 列(ANSI)
	internal class FileInputStream : InputStream
	{
		public unsafe FileInputStream(sbyte* fn) : base(open(new string(fn)))
		{
		}

		static System.IO.Stream open(string fn)
		{
			try
			{
				return new System.IO.FileStream(fn, System.IO.FileMode.Open, System.IO.FileAccess.Read);
			}
			catch (System.IO.IOException e)
			{
				throw new IOException(e.Message);
			}
			catch (System.UnauthorizedAccessException e)
			{
				throw new IOException(e.Message);
			}
		}
	}
}
