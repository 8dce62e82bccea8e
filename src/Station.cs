//──────────────────────────────────────

// 駅（名前、位置のマス (m_y,m_x)、待ち客、月ごとの人数）
class Station : JObject
{
	/// <summary>
	/// Each station owns NAME_LEN bytes of m_sName. add stores at most NAME_LEN-1 bytes, so a 0
	/// always ends the name.
	/// </summary>
	public const int NAME_LEN = 18;			// 名前のバイト数（Shift_JIS、0 で終わる）

	/// <summary>
	/// Only add checks this cap; resize itself grows past it.
	/// </summary>
	public static int m_max = 0;			// 最大数

	public static short[] m_y = null;		// [my] 負なら無効（空き）
	public static short[] m_x = null;		// [mx]
	public static int[] m_PDH = null;		// 住宅側の需要
	public static int[] m_PDO = null;		// 会社側の需要
	public static int[] m_PLM = null;		// 先月の乗車人数
	public static int[] m_PTM = null;		// 今月の乗車人数
	public static sbyte[] m_sName = null;	// [i*NAME_LEN+n] 名前

	// 駅ごとの待ち客（Traveler の番号）。保存しない @see Traveler.renewStationWaitingRide
	public static int[][] m_iaWaiting = null;

	// 駅ごとに使うマス（ホームのマスと駅舎のマスの my,mx の並び）。保存しない。null なら作り直す @see renewMesh
	public static int[][] m_ia2Mesh = null;

	public static int size()
	{
		return (m_y == null) ? 0 : m_y.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_y -1) with empty names,
	/// zero counts and nobody waiting.
	/// </summary>
	public static void resize(int n)
	{
		// Keeps the old size so that only the new slots are marked free. The mesh cache is dropped
		// because its per-station array no longer matches size.
		int o = size();
		m_y = TUJLib.arrayresize(m_y, n);
		m_x = TUJLib.arrayresize(m_x, n);
		m_PDH = TUJLib.arrayresize(m_PDH, n);
		m_PDO = TUJLib.arrayresize(m_PDO, n);
		m_PLM = TUJLib.arrayresize(m_PLM, n);
		m_PTM = TUJLib.arrayresize(m_PTM, n);
		m_sName = TUJLib.arrayresize(m_sName, n * NAME_LEN);
		for (int i = o; i < n; i++)
		{
			m_y[i] = -1;
			m_x[i] = -1;
		}
		resizeWaiting(n);
		m_ia2Mesh = null;
	}

	static void resizeWaiting(int n)
	{
		// Existing waiting lists are kept for min(n, old) stations. New ones get empty arrays, so
		// addWaitingRide and getWaitingNum never see null.
		int[][] w = new int[n][];
		int j = 0;
		if (m_iaWaiting != null)
		{
			j = (n < m_iaWaiting.Length) ? n : m_iaWaiting.Length;
			JSystem.arraycopy(m_iaWaiting, 0, w, 0, j);
		}
		for (int i = j; i < n; i++)
			w[i] = new int[0];
		m_iaWaiting = w;
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && m_y[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 車庫だけの駅か（駅舎もホームも無い）
	public static byte isYard(int i)
	{
		// A station is not a yard if any valid StBuild belongs to it, or any valid FoBuild that is
		// not a yard belongs to it through its Form. A station with no buildings at all also
		// returns 1.
		int k;
		for (k = 0; k < StBuild.size(); k++)
			if (StBuild.isValid(k) != 0 && StBuild.obj[k].m_st == i)
				return 0;
		for (k = 0; k < FoBuild.size(); k++)
			if (FoBuild.isValid(k) != 0 && FoBuild.isYard(k) == 0 && Form.m_st[FoBuild.m_fo[k]] == i)
				return 0;
		return 1;
	}

	public static int countYard()
	{
		int cnt = 0;
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && isYard(i) != 0)
				cnt++;
		return cnt;
	}
	public static int countNoYard()
	{
		int cnt = 0;
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && isYard(i) == 0)
				cnt++;
		return cnt;
	}

	// 名前
	public static J_String getName(int i)
	{
		int n = 0;
		// The name ends at the first 0 byte, or after NAME_LEN bytes.
		while (n < NAME_LEN && m_sName[i * NAME_LEN + n] != 0)
			n++;
		return new J_String(m_sName, i * NAME_LEN, n);
	}
	public static char[] getNameCA(int i)
	{
		return getName(i).ToString().ToCharArray();
	}

	// [線路単位] 駅のマスの角（乗り換えの歩き区間と同じ点）
	public static int[] getRYX(int i)
	{
		int[] r = new int[2];
		// Gives the corner of the station cell, scaled by Map.m_ms. For example, cell (3,4) with
		// m_ms 100 gives (300,400).
		r[0] = m_y[i] * Map.m_ms;
		r[1] = m_x[i] * Map.m_ms;
		return r;
	}
	public static long getRYXq(int i)
	{
		return TUJLib.toLong(m_y[i] * Map.m_ms, m_x[i] * Map.m_ms);
	}

	//──────────────────────────────────────
	// 待ち客

	public static void clearWaitingRide()
	{
		// Setting null first makes resizeWaiting copy nothing, so every station gets a fresh empty
		// list.
		m_iaWaiting = null;
		resizeWaiting(size());
	}
	// 駅 si に Traveler ti を待たせる
	public static void addWaitingRide(int si, int ti)
	{
		// Appends into a copy one longer. The same traveler can be added twice.
		int[] a = m_iaWaiting[si];
		int[] b = new int[a.Length + 1];
		JSystem.arraycopy(a, 0, b, 0, a.Length);
		b[a.Length] = ti;
		m_iaWaiting[si] = b;
	}
	// 駅 si の待ち客から Traveler ti を外す
	public static void delWaitingRide(int si, int ti)
	{
		// Only the first occurrence is removed. If ti is absent, the list is unchanged.
		int[] a = m_iaWaiting[si];
		for (int i = 0; i < a.Length; i++)
		{
			if (a[i] != ti) continue;
			int[] b = new int[a.Length - 1];
			JSystem.arraycopy(a, 0, b, 0, i);
			JSystem.arraycopy(a, i + 1, b, i, a.Length - i - 1);
			m_iaWaiting[si] = b;
			return;
		}
	}
	// 駅 i で待っている人数
	public static int getWaitingNum(int i)
	{
		// Counts passengers (m_swNP) rather than list entries. Indices of invalid travelers stay
		// in the list but add 0.
		int n = 0;
		int[] a = m_iaWaiting[i];
		for (int j = 0; j < a.Length; j++)
		{
			if (Traveler.isValid(a[j]) != 0)
				n += Traveler.obj[a[j]].m_swNP;
		}
		return n;
	}

	//──────────────────────────────────────

	// 駅を (my,mx) に作る。名前は「駅」か（yard なら）「車庫」に番号。作れなければ -1
	internal static int add(byte yard, int my, int mx)
	{
		// Free slots are reused before growing. Growing stops at m_max; for example, with m_max 5
		// and five valid stations the result is -1.
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;
		if (i == size())
		{
			if (i >= m_max)
				return -1;
			resize(i + 1);
		}
		m_y[i] = (short)my;
		m_x[i] = (short)mx;
		m_PDH[i] = 0;
		m_PDO[i] = 0;
		m_PLM[i] = 0;
		m_PTM[i] = 0;
		m_iaWaiting[i] = new int[0];
		// The name is the prefix followed by i+1, taken as bytes from J_String. Bytes past
		// NAME_LEN-1 are dropped, and the rest of the field is zero-filled.
		sbyte[] b = new J_String(((yard != 0) ? "車庫" : "駅") + (i + 1)).getBytes();
		for (int n = 0; n < NAME_LEN; n++)
			m_sName[i * NAME_LEN + n] = (n < b.Length && n < NAME_LEN - 1) ? b[n] : (sbyte)0;
		m_ia2Mesh = null;
		return i;
	}

	// 駅 i に駅舎も番線も無くなっていたら空きにする
	internal static void checkRemove(int i)
	{
		// The station stays if any valid StBuild belongs to it. It also stays if any Form slot
		// refers to it, whatever that Form's state. Only the position is cleared here; the
		// counters and waiting list are reset by add when the slot is reused.
		int k;
		for (k = 0; k < StBuild.size(); k++)
			if (StBuild.isValid(k) != 0 && StBuild.obj[k].m_st == i)
				return;
		for (k = 0; k < Form.size(); k++)
			if (Form.m_st[k] == i)
				return;
		m_y[i] = -1;
		m_x[i] = -1;
		m_ia2Mesh = null;
	}

	// 駅舎を (my,mx) に建てる。si が負なら新しい駅。StBuild の番号、失敗なら -1
	public static int addStBuild(byte yard, int my, int mx, int si, int ym)
	{
		// A negative si creates a station at the building's own cell. It fails with -1 when the
		// station cap is reached.
		if (si < 0)
			si = add(yard, my, mx);
		if (si < 0)
			return -1;
		int i;
		// StBuild slots are reused the same way as stations. Growing is not capped here.
		for (i = 0; i < StBuild.size(); i++)
			if (StBuild.isValid(i) == 0)
				break;
		if (i == StBuild.size())
			StBuild.resize(i + 1);
		StBuild.obj[i] = new StBuild(my, mx, si, ym);
		m_ia2Mesh = null;
		return i;
	}

	// (my,mx) の駅舎を外す（駅舎も番線も無くなった駅も外す）。外した StBuild の番号、無ければ -1
	public static int removeStBuild(int my, int mx)
	{
		for (int i = 0; i < StBuild.size(); i++)
		{
			// Only the first valid building at the cell is handled. Marking m_st -1, instead of
			// nulling the slot, frees it for reuse while checkRemove sees it as gone.
			if (StBuild.isValid(i) == 0 || StBuild.obj[i].m_my != my || StBuild.obj[i].m_mx != mx) continue;
			int si = StBuild.obj[i].m_st;
			StBuild.obj[i].m_st = -1;
			checkRemove(si);
			m_ia2Mesh = null;
			return i;
		}
		return -1;
	}

	// マス (my,mx) を使う駅の一覧
	public static int[] searchStIndex_myx(int my, int mx)
	{
		// The mesh is rebuilt lazily after any add, remove or resize has dropped it.
		if (m_ia2Mesh == null)
			renewMesh();
		int[] r = new int[0];
		// Indices come out in ascending order. One cell can belong to several stations.
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && TUJLib.searchIndex2(m_ia2Mesh[i], my, mx) >= 0)
				r = TUJLib.arrayadd(r, i);
		return r;
	}
	// myx = {my, mx} @see Sub.RtoM
	public static int[] searchStIndex_myx(int[] myx)
	{
		return searchStIndex_myx(myx[0], myx[1]);
	}
	// マス (my,mx) の最初の駅。無ければ -1
	public static int searchStIndex_myx_0(int my, int mx)
	{
		int[] a = searchStIndex_myx(my, mx);
		return (a.Length == 0) ? -1 : a[0];
	}

	// マス (my,mx) から range マス以内の駅（車庫を除く）。近い順
	public static int[] getStList(int my, int mx, int range)
	{
		// The range is compared squared. For example, range 3 allows distance² up to 9, so offset
		// (2,2) at 8 is in but (3,1) at 10 is out. Insertion sort with a strict > keeps stations
		// at equal distance in index order.
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0 || isYard(i) != 0 || getDist2(i, my, mx) > range * range) continue;
			int n = r.Length;
			r = TUJLib.arrayadd(r, i);
			for (; n > 0 && getDist2(r[n - 1], my, mx) > getDist2(i, my, mx); n--)
				r[n] = r[n - 1];
			r[n] = i;
		}
		return r;
	}
	static int getDist2(int i, int my, int mx)
	{
		return (m_y[i] - my) * (m_y[i] - my) + (m_x[i] - mx) * (m_x[i] - mx);
	}

	// 年月 ym での駅の資産価値: 駅舎とホームの建設費を 50年 (600か月) で定額に減らしたものの和
	public static long getValue(int i, int ym)
	{
		long v = 0;
		int k;
		for (k = 0; k < StBuild.size(); k++)
			if (StBuild.isValid(k) != 0 && StBuild.obj[k].m_st == i)
				v += getValue(StBuild.getCost(), ym - StBuild.obj[k].m_gym);
		for (k = 0; k < FoBuild.size(); k++)
			if (FoBuild.isValid(k) != 0 && Form.m_st[FoBuild.m_fo[k]] == i)
				v += getValue(FoBuild.getCost(k), ym - FoBuild.m_gym[k]);
		return v;
	}
	static long getValue(long cost, int age)
	{
		// Age is clamped to 0..600 months. For example, cost 100000 at age 150 gives
		// 100000*450/600 = 75000. A building dated later than ym counts at full cost; one older
		// than 600 months counts 0.
		if (age < 0) age = 0;
		if (age > 600) age = 600;
		return cost * (600 - age) / 600;
	}

	// 駅が使うマスを作り直す
	public static void renewMesh()
	{
		// One list per station. FoBuild cells are appended first, then StBuild cells, with no
		// removal of duplicates. The station index taken from Form.m_st must be below size.
		int[][] m = new int[size()][];
		int i;
		for (i = 0; i < m.Length; i++)
			m[i] = new int[0];
		for (i = 0; i < FoBuild.size(); i++)
		{
			if (FoBuild.isValid(i) == 0) continue;
			int s = Form.m_st[FoBuild.m_fo[i]];
			m[s] = TUJLib.arrayadd(m[s], FoBuild.getUseMesh(i));
		}
		for (i = 0; i < StBuild.size(); i++)
		{
			if (StBuild.isValid(i) == 0) continue;
			int s = StBuild.obj[i].m_st;
			m[s] = TUJLib.arrayadd(m[s], StBuild.obj[i].m_my, StBuild.obj[i].m_mx);
		}
		m_ia2Mesh = m;
	}
}
