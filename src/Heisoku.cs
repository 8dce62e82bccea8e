using System;

//──────────────────────────────────────

// 閉塞（信号で区切られた区間）。線路は Rail.m_iHS で所属する閉塞を指す。
class Heisoku : JObject
{
	public static short[] m_ti = null;		// 在線している列車。いなければ -1

	public static int size()
	{
		return (m_ti == null) ? 0 : m_ti.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new blocks hold no train (-1).
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_ti = Rail.resizeSW(m_ti, n);
		for (int i = o; i < n; i++)
			m_ti[i] = -1;
	}

	// 点 (z,y,x) で閉塞を分ける
	public static void division(int z, int y, int x)
	{
		throw new NotImplementedException();
	}

	// 点 (z,y,x) に信号 typ を置き閉塞を分ける。置けたら 0 以外
	public static byte addSignalAntennaHeisoku(int z, int y, int x, int typ)
	{
		throw new NotImplementedException();
	}

	// 点 (z,y,x) の信号を外し閉塞をつなぐ
	public static void eraseSignalAntennaHeisoku(int z, int y, int x)
	{
		throw new NotImplementedException();
	}

	// ホーム（yard なら車庫）を線路上に置く。FoBuild の番号、失敗なら負
	public static int addFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx, int si, int fi, int ym)
	{
		throw new NotImplementedException();
	}

	// 区間 (fz,fy,fx)-(tz,ty,tx) のホームを外す。外した長さ（線路単位）
	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		throw new NotImplementedException();
	}

	// 線路 rn のホームを外す。外したら 1
	public static byte removeFoBuild_rail(int rn)
	{
		throw new NotImplementedException();
	}

	// 線路 rn を外す
	public static void removeRail(int rn)
	{
		throw new NotImplementedException();
	}
}
