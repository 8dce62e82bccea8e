namespace j2me
{
	// Java の java.io.IOException に当たる。ファイルが無い、読み切った(EOF)、通信に失敗した時に投げる。
	internal class IOException : System.Exception
	{
		public IOException()
		{
		}

		public IOException(string s) : base(s)
		{
		}
	}
}
