//──────────────────────────────────────

// 信号。Rail.m_iSS / m_iSE から指される。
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
		m_st = Rail.resizeSB(m_st, n, 0);
	}
}
