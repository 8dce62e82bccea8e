//──────────────────────────────────────

// 道伸び。駅舎 (StBuild の番号 m_sb) から (m_vy,m_vx) の向きに道を伸ばしていく先 (m_my,m_mx)。
// m_sb が -1 なら空き。
internal class RoadExtend : JObject
{
	/// <summary>
	/// These are parallel arrays indexed by slot. Only m_sb decides whether a slot is in use.
	/// </summary>
	public static short[] m_sb = new short[0];
	public static short[] m_my = new short[0];
	public static short[] m_mx = new short[0];
	public static sbyte[] m_vy = new sbyte[0];
	public static sbyte[] m_vx = new sbyte[0];

	public static int size()
	{
		return m_sb.Length;
	}

	// 増えたところは空き
	public static void resize(int n)
	{
		// Only slots o..n-1 are set to -1. The other arrays are left as arrayresize gives them,
		// because isValid reads m_sb alone. When n shrinks, the loop does not run.
		int o = size();
		m_sb = TUJLib.arrayresize(m_sb, n);
		m_my = TUJLib.arrayresize(m_my, n);
		m_mx = TUJLib.arrayresize(m_mx, n);
		m_vy = TUJLib.arrayresize(m_vy, n);
		m_vx = TUJLib.arrayresize(m_vx, n);
		for (int i = o; i < n; i++)
			m_sb[i] = -1;
	}

	public static byte isValid(int i)
	{
		// Indices out of range count as free instead of failing.
		return (i >= 0 && i < size() && m_sb[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 空きを使って加える。なければ1つ増やす
	public static int add(int si, int my, int mx, int vy, int vx)
	{
		int i;
		// The first free slot is reused. For example, if slot 1 of three is free, it is used. If
		// all three are valid, i ends at 3 and the arrays grow to 4.
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;
		if (i == size())
			resize(i + 1);
		m_sb[i] = (short)si;
		m_my[i] = (short)my;
		m_mx[i] = (short)mx;
		m_vy[i] = (sbyte)vy;
		m_vx[i] = (sbyte)vx;
		return i;
	}

	// 1セル進む
	public static void advance(int i)
	{
		// The direction is added once. For example, (5,7) with (0,-1) becomes (5,6). No map bounds
		// are checked here.
		m_my[i] = (short)(m_my[i] + m_vy[i]);
		m_mx[i] = (short)(m_mx[i] + m_vx[i]);
	}

	public static void erase(int i)
	{
		m_sb[i] = -1;
	}
	// セル (my,mx) にあるものを消す
	public static void erase(int my, int mx)
	{
		// Every valid entry at the cell is freed, including duplicates. Freeing only marks m_sb,
		// so the scan order does not affect the result.
		for (int i = size() - 1; i >= 0; i--)
			if (isValid(i) != 0 && m_my[i] == my && m_mx[i] == mx)
				erase(i);
	}

	// 駅舎 si のものを消す
	public static void removeStBuild(int si)
	{
		// Frees every extension whose m_sb is si.
		for (int i = size() - 1; i >= 0; i--)
			if (isValid(i) != 0 && m_sb[i] == si)
				erase(i);
	}
}
