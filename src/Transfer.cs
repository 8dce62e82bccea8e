
//──────────────────────────────────────

// 乗り継ぎ（1区間: 徒歩・道路・列車）
// m_typ: 0,1 徒歩 / 2 道路まで徒歩 / 3 道路→最初の交差点 / 4 最後の交差点→道路 / 5 交差点間 / 6 列車
// 経路欄は1つにつき8個: 0〜16383 は Route のインデックス, 16384 以上は 駅インデックス+16384, 負は終わり
class Transfer : JObject
{
	public static sbyte[] m_typ = null;		// 種類。負なら空きスロット
	public static short[] m_swaP = null;	// [ti*4] fy, fx, ty, tx
	/// <summary>
	/// Unused entries are -1, and getRIEnd stops at the first negative one.
	/// </summary>
	public static short[] m_swaC = null;	// [ti*8] 経路欄（セーブされる配列）
	// mergeMap が使う m_swaC の別名。resize が両方を同じ配列にする
	public static short[] m_swaR = null;

	// 追加。経路欄は routes の先頭から（8個まで）。いっぱいなら -1
	public static int add(int typ, int fy, int fx, int ty, int tx, int[] routes)
	{
		// A list longer than 8 is refused before any slot is taken.
		if (routes.Length > 8)
			return -1;
		int i = getNewIndex();
		if (i < 0)
			return -1;
		set(i, typ, fy, fx, ty, tx);
		// Entries past routes.Length stay -1 from set.
		for (int k = 0; k < routes.Length; k++)
			m_swaC[i * 8 + k] = (short)routes[k];
		return i;
	}

	// 経路欄が2つの場合
	public static int add(int typ, int fy, int fx, int ty, int tx, int r0, int r1)
	{
		int i = getNewIndex();
		if (i < 0)
			return -1;
		set(i, typ, fy, fx, ty, tx);
		m_swaC[i * 8] = (short)r0;
		m_swaC[i * 8 + 1] = (short)r1;
		return i;
	}

	static void set(int i, int typ, int fy, int fx, int ty, int tx)
	{
		m_typ[i] = (sbyte)typ;
		m_swaP[i * 4] = (short)fy;
		m_swaP[i * 4 + 1] = (short)fx;
		m_swaP[i * 4 + 2] = (short)ty;
		m_swaP[i * 4 + 3] = (short)tx;
		// Clearing all 8 entries makes a shorter list end in -1.
		for (int k = 0; k < 8; k++)
			m_swaC[i * 8 + k] = -1;
	}

	// 空きスロット。なければ1つ増やす。インデックスは short に入るまで
	static int getNewIndex()
	{
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				return i;
		// The size is capped at 32767 so indexes fit a short; isMax applies the same limit.
		if (i >= 32767)
			return -1;
		resize(i + 1);
		return i;
	}

	// 経路欄 tri の値。範囲外・無効は -1
	public static int getRI(int ti, int tri)
	{
		if (isValid(ti) == 0 || tri < 0 || tri >= 8)
			return -1;
		return m_swaC[ti * 8 + tri];
	}

	// 経路欄の最後の有効な値。なければ -1
	public static int getRIEnd(int ti)
	{
		if (isValid(ti) == 0)
			return -1;
		int r = -1;
		for (int k = 0; k < 8; k++)
		{
			if (m_swaC[ti * 8 + k] < 0)
				break;
			r = m_swaC[ti * 8 + k];
		}
		return r;
	}

	// もう追加できないか
	public static byte isMax()
	{
		for (int i = 0; i < size(); i++)
			if (isValid(i) == 0)
				return 0;
		return (size() >= 32767) ? (byte)1 : (byte)0;
	}

	public static byte isValid(int ti)
	{
		return (ti >= 0 && ti < size() && m_typ[ti] >= 0) ? (byte)1 : (byte)0;
	}

	// 削除。経路欄の Route も削除する
	public static void remove(int ti)
	{
		if (isValid(ti) == 0)
			return;
		for (int k = 0; k < 8; k++)
		{
			int r = m_swaC[ti * 8 + k];
			// Only 0 to 16383 are Route indexes; stations (16384 and up) and -1 are skipped.
			if (r >= 0 && r < 16384)
				Route.remove(r);
			m_swaC[ti * 8 + k] = -1;
		}
		m_typ[ti] = -1;
	}

	// Route の一覧を削除（負と駅は飛ばす）
	public static void removeRoute(int[] routes)
	{
		for (int k = 0; k < routes.Length; k++)
			if (routes[k] >= 0 && routes[k] < 16384)
				Route.remove(routes[k]);
	}

	// 駅 si を通る乗り継ぎを削除し, そのインデックスの一覧を返す
	public static int[] remove_Station(int si)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
				continue;
			for (int k = 0; k < 8; k++)
			{
				// The station is stored as si+16384, and the break follows because remove clears
				// the entries.
				if (m_swaC[i * 8 + k] == si + 16384)
				{
					r = TUJLib.arrayadd(r, i);
					remove(i);
					break;
				}
			}
		}
		return r;
	}

	// 先頭 min(n, 旧サイズ) を残す。増えた分は空き
	public static void resize(int n)
	{
		int o = size();
		m_typ = TUJLib.arrayresize(m_typ, n);
		m_swaP = TUJLib.arrayresize(m_swaP, n * 4);
		m_swaC = TUJLib.arrayresize(m_swaC, n * 8);
		// New slots start free with all route entries -1.
		for (int k = o; k < n; k++)
			m_typ[k] = -1;
		for (int k = o * 8; k < n * 8; k++)
			m_swaC[k] = -1;
		// m_swaR is reassigned on every call so it refers to the current m_swaC array.
		m_swaR = m_swaC;
	}

	public static int size()
	{
		return (m_typ == null) ? 0 : m_typ.Length;
	}
}
