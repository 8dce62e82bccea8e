//──────────────────────────────────────

// 番線（ホームの停車設定）。FoBuild.m_fo から指される。
class Form : JObject
{
	public static short[] m_st = null;		// 駅 @see Station。負なら無効（空き）
	public static sbyte[] m_no = null;		// 番線の番号
	public static sbyte[] m_DD = null;		// [i*Sub.getDiaCount()+枠] 停車設定

	public static int size()
	{
		return (m_st == null) ? 0 : m_st.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_st -1) with all dia
	/// slots 0.
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_st = TUJLib.arrayresize(m_st, n);
		m_no = TUJLib.arrayresize(m_no, n);
		m_DD = TUJLib.arrayresize(m_DD, n * Sub.getDiaCount());
		for (int i = o; i < n; i++)
			m_st[i] = -1;
	}

	// 読込直後: 欠けた配列を補う
	public static void init_ary()
	{
		int n = size();
		if (m_st == null) m_st = new short[0];
		if (m_no == null || m_no.Length != n) m_no = TUJLib.arrayresize(m_no, n);
		if (m_DD == null || m_DD.Length != n * Sub.getDiaCount()) m_DD = TUJLib.arrayresize(m_DD, n * Sub.getDiaCount());
	}

	// 線路上の点 (y,x) を含むホームの番線の一覧
	public static int[] searchIndex(int y, int x)
	{
		int[] a = FoBuild.getAll_RYX(y, x);
		int[] r = new int[0];
		for (int i = 0; i < a.Length; i++)
		{
			int fo = FoBuild.m_fo[a[i]];
			int j;
			for (j = 0; j < r.Length && r[j] != fo; j++) ;
			if (j == r.Length)
				r = TUJLib.arrayadd(r, fo);
		}
		return r;
	}

	// 駅 si に番線を足す。番号はその駅の番線の数 + 1、停車設定は全部 0
	internal static int add(int si)
	{
		int i, n = 1;
		for (i = 0; i < size(); i++)
			if (m_st[i] == si)
				n++;
		for (i = 0; i < size(); i++)
			if (m_st[i] < 0)
				break;
		if (i == size())
			resize(i + 1);
		m_st[i] = (short)si;
		m_no[i] = (sbyte)n;
		for (int k = 0; k < Sub.getDiaCount(); k++)
			m_DD[i * Sub.getDiaCount() + k] = 0;
		return i;
	}
}
