using System;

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
		m_sbaDia = Rail.resizeSB(m_sbaDia, n * dc, 0);
		m_z = Rail.resizeSW(m_z, n);
		m_y = Rail.resizeSDW(m_y, n);
		m_x = Rail.resizeSDW(m_x, n);
		m_my = Rail.resizeSW(m_my, n);
		m_mx = Rail.resizeSW(m_mx, n);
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

	// 分岐器を置く。d は分岐の向き
	public static int add(int z, int y, int x, float d)
	{
		throw new NotImplementedException();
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

	// ダイヤ枠 di の開通方向を線路と信号に反映する
	public static void renewSignal(int di)
	{
		throw new NotImplementedException();
	}
}
