//──────────────────────────────────────

// 分岐器（ポイント）
// 位置 (m_z,m_y,m_x) は線路単位、(m_my,m_mx) はマス。ダイヤの枠ごとの開通方向を m_sbaDia に
// Sub.getDiaCount() 個ずつ持つ。
class Bunki : JObject
{
	public static int m_max = 0;			// 最大数 @see init

	public static sbyte[] m_sbaDia = null;	// [i*Sub.getDiaCount()+枠] 開通方向
	public static short[] m_z = null;
	public static int[] m_y = null;
	public static int[] m_x = null;
	public static short[] m_my = null;		// 負なら無効（空き）
	public static short[] m_mx = null;

	// 初期化。max は分岐器の最大数
	public static void init(int max)
	{
		m_max = max;
		m_sbaDia = null;
		m_z = null;
		m_y = null;
		m_x = null;
		m_my = null;
		m_mx = null;
		resize(0);
	}

	public static int size()
	{
		return (m_z == null) ? 0 : m_z.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_my -1) with all dia slots 0.
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		int dc = Sub.getDiaCount();
		m_sbaDia = TUJLib.arrayresize(m_sbaDia, n * dc);
		m_z = TUJLib.arrayresize(m_z, n);
		m_y = TUJLib.arrayresize(m_y, n);
		m_x = TUJLib.arrayresize(m_x, n);
		m_my = TUJLib.arrayresize(m_my, n);
		m_mx = TUJLib.arrayresize(m_mx, n);
		for (int i = o; i < n; i++)
		{
			m_my[i] = -1;
			m_mx[i] = -1;
		}
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && m_my[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 次に add が使う番号。空きが無く m_max に達していれば -1
	public static int addIndex()
	{
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				return i;
		return (i < m_max) ? i : -1;
	}

	/// <summary>
	/// Puts a point at (z,y,x), every dia slot set to branch 0. d is the branch's direction in
	/// degrees (x axis 0, y 90); the point's cell is the one half a cell that way, so a point on a
	/// cell border belongs to the cell its branch runs into. -1 when there is no free number.
	/// </summary>
	public static int add(int z, int y, int x, float d)
	{
		int i = addIndex();
		if (i < 0)
			return -1;
		if (i == size())
			resize(i + 1);
		int dc = Sub.getDiaCount();
		for (int k = 0; k < dc; k++)
			m_sbaDia[i * dc + k] = 0;
		m_z[i] = (short)z;
		m_y[i] = y;
		m_x[i] = x;
		m_my[i] = (short)((y + (int)(FastMath.sin(d) * Map.m_ms / 2)) / Map.m_ms);
		m_mx[i] = (short)((x + (int)(FastMath.cos(d) * Map.m_ms / 2)) / Map.m_ms);
		return i;
	}

	// 点 (z,y,x) にある分岐器。無ければ -1
	public static int searchIndex(int z, int y, int x)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0) continue;
			if (m_z[i] == z && m_y[i] == y && m_x[i] == x)
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Sets every signal for dia slot di: stop (0) when a train is in the block it leads into,
	/// else proceed (5). Each point's setting for the slot (0 straightest, 1 the other branch) goes
	/// to Rail.m_iRL at the trunk rail's end, and the signal into the branch not set shows stop.
	/// </summary>
	public static void renewSignal(int di)
	{
		int i;
		for (i = 0; i < Rail.size(); i++)
		{
			if (Rail.m_typ[i] < 0) continue;
			sbyte st = (Heisoku.m_ti[Rail.m_iHS[i]] >= 0) ? (sbyte)0 : (sbyte)5;
			if (Rail.m_iSS[i] >= 0) Signal.m_st[Rail.m_iSS[i]] = st;
			if (Rail.m_iSE[i] >= 0) Signal.m_st[Rail.m_iSE[i]] = st;
		}
		int dc = Sub.getDiaCount();
		for (i = 0; i < size(); i++)
		{
			if (isValid(i) == 0) continue;
			int b = m_sbaDia[i * dc + di] & 1;
			int[] ra = Rail.searchRailEnd(m_z[i], m_y[i], m_x[i]);
			for (int k = 0; k < ra.Length; k++)
			{
				if (Rail.getConnect(ra[k], 1) < 0) continue;
				int r = ra[k] & Rail.MASK;
				int bit = ((ra[k] & Rail.DIR) == 0) ? 1 : 2;
				Rail.m_iRL[r] = (sbyte)((b != 0) ? (Rail.m_iRL[r] | bit) : (Rail.m_iRL[r] & ~bit));
				int s = Rail.getSignal(Rail.getConnect(ra[k], 1 - b));
				if (s >= 0)
					Signal.m_st[s] = 0;
			}
		}
	}
}
