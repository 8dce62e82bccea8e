//──────────────────────────────────────

// 信号。Rail.m_iSS / m_iSE から指される（線路の端にあり、その線路へ入る列車に対するもの）。
// 地上子と一緒に置かれ @see Heisoku.addSignalAntennaHeisoku、現示は Bunki.renewSignal が決める。
class Signal : JObject
{
	public static sbyte[] m_st = null;		// 現示 0 停止 / 1 注意 / 5 進行

	public static int size()
	{
		return (m_st == null) ? 0 : m_st.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new signals show 0 (stop).
	/// </summary>
	public static void resize(int n)
	{
		m_st = TUJLib.arrayresize(m_st, n);
	}
}
