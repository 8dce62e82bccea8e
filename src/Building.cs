//──────────────────────────────────────

// 建物 (家 28..39、会社 40..51)。1セルに1つ。
internal class Building : BaseBuild
{
	/// <summary>
	/// obj, m_id and m_baDL are parallel arrays. A slot whose m_type is -1 is free and can be taken
	/// by add.
	/// </summary>
	public static Building[] obj = new Building[0];
	public static int[] m_id = new int[0];		// 建物の ID (obj と同じ添字)
	public static byte[] m_baDL = new byte[0];	// 表示リストを作ったか (obj と同じ添字)

	/// <summary>
	/// These cursors let nextHouse and nextOffice go round the array evenly instead of always
	/// returning the first match.
	/// </summary>
	private static int s_iNextH = 0;			// nextHouse が次に見る添字
	private static int s_iNextO = 0;			// nextOffice が次に見る添字

	public sbyte m_type;						// 種類 (地図の種類と同じ値)。-1 は無効
	public sbyte m_an3;							// 向き (Sub.getVY4/getVX4 の方向番号 0..3)
	public sbyte m_owner;						// 持ち主。-1 はなし (保存しない。Property から renewOwner で作る)

	public Building()
	{
		m_type = -1;
		m_owner = -1;
	}

	public Building(int my, int mx, int t, int owner)
	{
		m_type = (sbyte)t;
		m_my = (short)my;
		m_mx = (short)mx;
		// 前後左右で最初に見つかった道のほうを向く。道がなければ 0
		int d4 = Map.searchRoadNei4(my, mx, 0);
		// Map.searchRoadNei4 returns a negative value when no road is next to the cell, and then
		// the building faces 0.
		m_an3 = (sbyte)(d4 < 0 ? 0 : d4);
		m_owner = (sbyte)(owner < 0 ? -1 : owner);
	}

	public static void init()
	{
		resize(0);
		s_iNextH = 0;
		s_iNextO = 0;
	}

	public static int size()
	{
		return obj.Length;
	}

	// 増えたところは無効な建物
	public static void resize(int n)
	{
		Building[] no = new Building[n];
		int[] id = new int[n];
		byte[] dl = new byte[n];
		// Existing Building objects are carried over by reference. m_id and m_baDL are copied only
		// as far as their own lengths reach, since they can be shorter than obj.
		int l = (n < obj.Length) ? n : obj.Length;
		int i;
		for (i = 0; i < l; i++)
		{
			no[i] = obj[i];
			if (i < m_id.Length) id[i] = m_id[i];
			if (i < m_baDL.Length) dl[i] = m_baDL[i];
		}
		for (i = l; i < n; i++)
			no[i] = new Building();
		obj = no;
		m_id = id;
		m_baDL = dl;
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && obj[i] != null && obj[i].isValid() != 0) ? (byte)1 : (byte)0;
	}
	public byte isValid()
	{
		return (m_type >= 0) ? (byte)1 : (byte)0;
	}

	// 空きを使って加える。なければ1つ増やす。owner が 0 以上なら Property にも加える。
	public static int add(int my, int mx, int t, int id, int owner)
	{
		int i;
		// The first invalid slot is reused; only when there is none does the array grow by exactly
		// one.
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;
		if (i == size())
			resize(i + 1);
		set(i, my, mx, t, id, owner);
		return i;
	}

	// 添字 a に置く。足りなければ増やす。
	public static int add_main(int my, int mx, int t, int id, int owner, int a)
	{
		if (a >= size())
			resize(a + 1);
		set(a, my, mx, t, id, owner);
		return a;
	}

	private static void set(int i, int my, int mx, int t, int id, int owner)
	{
		// A new object replaces the old one, and the display-list mark is cleared so the new
		// building is not treated as already built into a list.
		obj[i] = new Building(my, mx, t, owner);
		m_id[i] = id;
		m_baDL[i] = 0;
		if (owner >= 0)
			Property.add(i);
	}

	// セル (my,mx) の建物をなくす
	public static void remove(int my, int mx)
	{
		int i = searchIndex_myx(my, mx);
		if (i < 0)
			return;
		// The slot only becomes invalid and stays in the array for add to reuse. Property.remove
		// is called even for a building that had no owner.
		obj[i].remove();
		Property.remove(i);
	}
	public void remove()
	{
		m_type = -1;
		m_owner = -1;
	}

	// セル (my,mx) の建物の添字。なければ -1
	public static int searchIndex_myx(int my, int mx)
	{
		// The search skips invalid slots, so a removed building's old position is never matched.
		for (int i = size() - 1; i >= 0; i--)
		{
			if (isValid(i) == 0)
				continue;
			if (obj[i].m_my == my && obj[i].m_mx == mx)
				return i;
		}
		return -1;
	}

	// セル (my,mx) の建物が自社のものか
	public static byte isOwner(int my, int mx)
	{
		int i = searchIndex_myx(my, mx);
		return (i >= 0 && obj[i].m_owner >= 0) ? (byte)1 : (byte)0;
	}

	// Property.m_bi から持ち主を作り直す
	public static void renewOwner()
	{
		int i;
		// Every owner is reset first. Then each valid building index in Property.m_bi gets owner
		// 0, so 0 is the only owner value this sets.
		for (i = 0; i < size(); i++)
			if (obj[i] != null)
				obj[i].m_owner = -1;
		for (i = 0; i < Property.size(); i++)
		{
			int bi = Property.m_bi[i];
			if (isValid(bi) != 0)
				obj[bi].m_owner = 0;
		}
	}

	// 次の家 (前回の続きから順に回る)。なければ -1
	public static int nextHouse()
	{
		int n = size();
		for (int k = 0; k < n; k++)
		{
			// The search starts at the cursor and wraps. With n = 5 and s_iNextH = 3, it checks 3,
			// 4, 0, 1, 2. A cursor equal to n wraps to 0, and n = 0 returns -1 at once.
			int i = (s_iNextH + k) % n;
			if (isValid(i) != 0 && Map.isHouse(obj[i].m_type) != 0)
			{
				s_iNextH = i + 1;
				return i;
			}
		}
		return -1;
	}
	// 次の会社 (前回の続きから順に回る)。なければ -1
	public static int nextOffice()
	{
		int n = size();
		for (int k = 0; k < n; k++)
		{
			int i = (s_iNextO + k) % n;
			// Offices are the types 40..51, checked directly instead of through a Map helper.
			if (isValid(i) != 0 && obj[i].m_type >= 40 && obj[i].m_type <= 51)
			{
				s_iNextO = i + 1;
				return i;
			}
		}
		return -1;
	}

	// 表示リストの印を消す
	public static void clearDL()
	{
		m_baDL = new byte[size()];
	}

	// 3Dブロック (by,bx) (1辺 bs 細単位) に中心がある種類 typ の建物。ex は除くセル (my,mx の並び)
	public static Vector getListBYX(int by, int bx, int bs, int[] ex, int typ)
	{
		Vector v = new Vector();
		int ry0 = by * bs;
		int rx0 = bx * bs;
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
				continue;
			Building b = obj[i];
			if (b.m_type != typ)
				continue;
			int ry = b.getRCY();
			int rx = b.getRCX();
			// The building's cell centre must be inside the block's half-open range [ry0, ry0 +
			// bs) on both axes, so a centre on the far edge belongs to the next block.
			if (ry < ry0 || ry >= ry0 + bs || rx < rx0 || rx >= rx0 + bs)
				continue;
			if (BaseBuildEx.isExclusion(ex, b.m_my, b.m_mx) != 0)
				continue;
			v.addElement(b);
		}
		return v;
	}

	// 向き (度)。m_an3 は 90 度単位
	public override int getAngle()
	{
		return m_an3 * 90;
	}

	//──────────────── 読み込み
	// 読み込んだ配列のあと、作り直す配列を用意する
	public static void init_ary()
	{
		// m_id keeps the loaded values up to the building count and is padded with 0. The
		// display-list marks and both cursors always start fresh.
		if (m_id == null || m_id.Length != size())
		{
			int[] id = new int[size()];
			for (int i = 0; i < size() && m_id != null && i < m_id.Length; i++)
				id[i] = m_id[i];
			m_id = id;
		}
		m_baDL = new byte[size()];
		s_iNextH = 0;
		s_iNextO = 0;
	}

	// 読み込み: n 個の空の建物を作る。setAry_* はこのあと
	public static void setAry(int n)
	{
		// This must run before the setAry_* methods, which write into obj[i]. Each src array must
		// be no longer than n.
		obj = new Building[n];
		for (int i = 0; i < n; i++)
			obj[i] = new Building();
		m_id = new int[n];
		m_baDL = new byte[n];
	}
	public static void setAry_type(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_type = src[i];
	}
	public static void setAry_my(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_my = src[i];
	}
	public static void setAry_mx(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_mx = src[i];
	}
	public static void setAry_an3(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_an3 = src[i];
	}
	// 書き出し
	public static sbyte[] getAry_type()
	{
		sbyte[] r = new sbyte[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = obj[i].m_type;
		return r;
	}
	public static short[] getAry_my()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = obj[i].m_my;
		return r;
	}
	public static short[] getAry_mx()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = obj[i].m_mx;
		return r;
	}
	public static sbyte[] getAry_an3()
	{
		sbyte[] r = new sbyte[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = obj[i].m_an3;
		return r;
	}
}
