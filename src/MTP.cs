// セーブの一項目: 名前つきの配列 1 つ。sb/sw/sdw/sqw のうち使うものだけ null でない
internal class MTP
{
	public J_String m_sName;	// 項目名 (例 "Map-m_aTyC.bin")
	public int m_typ;			// 0 そのまま, 1 sb を圧縮, 2 sw を圧縮 (TUJLib.compressSB/SW)
	public sbyte[] sb;
	public short[] sw;
	public int[] sdw;
	public long[] sqw;

	// 持っている配列のバイト数
	public int size()
	{
		int r = 0;
		if (sb != null)
			r += sb.Length;
		if (sw != null)
			r += sw.Length * 2;
		if (sdw != null)
			r += sdw.Length * 4;
		if (sqw != null)
			r += sqw.Length * 8;
		return r;
	}
}
