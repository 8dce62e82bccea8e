//──────────────────────────────────────

// 地上子（線路上の点 (m_z,m_y,m_x)、線路単位）。信号と一緒に置かれ (m_t 3 @see MainCanvas.setSignal)、その点は閉塞の境目 @see Heisoku
class Antenna : JObject
{
	public static sbyte[] m_t = null;		// 種類 負なら無効（空き）
	public static short[] m_z = null;
	public static int[] m_y = null;
	public static int[] m_x = null;

	public static int size()
	{
		return (m_t == null) ? 0 : m_t.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_t -1).
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_t = TUJLib.arrayresize(m_t, n);
		m_z = TUJLib.arrayresize(m_z, n);
		m_y = TUJLib.arrayresize(m_y, n);
		m_x = TUJLib.arrayresize(m_x, n);
		for (int i = o; i < n; i++)
			m_t[i] = -1;
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && m_t[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 高架の線路の上にあるか
	public static byte isElevated(int i)
	{
		int[] a = Rail.getAll_RZYX(m_z[i], m_y[i], m_x[i]);
		for (int k = 0; k < a.Length; k++)
			if (Rail.isElevated(a[k]) != 0)
				return 1;
		return 0;
	}
}
