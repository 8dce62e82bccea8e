/*
 * Keeps platforms and yards in parallel static arrays indexed by one number, where a negative
 * m_typ marks a free slot. add reuses the first free slot or grows the arrays by one and fills
 * type, form and build date. setRail then copies the rail's end points, so both calls are needed
 * before an entry has a position. Lookups scan every valid entry by rail, by a point on the
 * segment, or by mesh cell within a height range. init_ary brings every array to the length of
 * m_typ after loading.
 */
using System;

//──────────────────────────────────────

// ホーム・車庫。線路 m_ri の端から端まで (m_fz,m_fy,m_fx)-(m_tz,m_ty,m_tx)（線路単位）を占める
// （ホームの端で線路を分ける @see Heisoku.addFoBuild）。
class FoBuild : JObject
{
	public static sbyte[] m_typ = null;		// 0 ホーム / 1 車庫。負なら無効（空き）
	public static short[] m_fo = null;		// 番線 @see Form
	public static int[] m_ri = null;		// 線路 @see Rail
	public static short[] m_fz = null;
	public static int[] m_fy = null;
	public static int[] m_fx = null;
	public static short[] m_tz = null;
	public static int[] m_ty = null;
	public static int[] m_tx = null;
	public static short[] m_gym = null;		// 建設年月 @see MainCanvas.getYM

	public static int size()
	{
		return (m_typ == null) ? 0 : m_typ.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_typ -1).
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_typ = TUJLib.arrayresize(m_typ, n);
		m_fo = TUJLib.arrayresize(m_fo, n);
		m_ri = TUJLib.arrayresize(m_ri, n);
		m_fz = TUJLib.arrayresize(m_fz, n);
		m_fy = TUJLib.arrayresize(m_fy, n);
		m_fx = TUJLib.arrayresize(m_fx, n);
		m_tz = TUJLib.arrayresize(m_tz, n);
		m_ty = TUJLib.arrayresize(m_ty, n);
		m_tx = TUJLib.arrayresize(m_tx, n);
		m_gym = TUJLib.arrayresize(m_gym, n);
		// Only m_typ, m_fo and m_ri are set to -1 for new entries. The coordinate arrays and m_gym
		// keep whatever arrayresize returns.
		for (int i = o; i < n; i++)
		{
			m_typ[i] = -1;
			m_fo[i] = -1;
			m_ri[i] = -1;
		}
	}

	// 読込直後: 欠けた配列を補う
	public static void init_ary()
	{
		// The length is taken from m_typ, so a null m_typ leaves every array at length 0.
		int n = size();
		if (m_typ == null) m_typ = new sbyte[0];
		if (m_fo == null || m_fo.Length != n) m_fo = TUJLib.arrayresize(m_fo, n);
		if (m_ri == null || m_ri.Length != n) m_ri = TUJLib.arrayresize(m_ri, n);
		if (m_fz == null || m_fz.Length != n) m_fz = TUJLib.arrayresize(m_fz, n);
		if (m_fy == null || m_fy.Length != n) m_fy = TUJLib.arrayresize(m_fy, n);
		if (m_fx == null || m_fx.Length != n) m_fx = TUJLib.arrayresize(m_fx, n);
		if (m_tz == null || m_tz.Length != n) m_tz = TUJLib.arrayresize(m_tz, n);
		if (m_ty == null || m_ty.Length != n) m_ty = TUJLib.arrayresize(m_ty, n);
		if (m_tx == null || m_tx.Length != n) m_tx = TUJLib.arrayresize(m_tx, n);
		if (m_gym == null || m_gym.Length != n) m_gym = TUJLib.arrayresize(m_gym, n);
	}

	public static byte isValid(int i)
	{
		return (i >= 0 && i < size() && m_typ[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 車庫か
	public static byte isYard(int i)
	{
		return (m_typ[i] == 1) ? (byte)1 : (byte)0;
	}

	// 線路 rn 上のホーム。無ければ -1
	public static int searchIndex_rail(int rn)
	{
		// Masking lets a rail number that carries direction bits match m_ri. The first valid match
		// wins.
		int r = rn & Rail.MASK;
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) != 0 && m_ri[i] == r)
				return i;
		}
		return -1;
	}

	// 線路 rb（向きは問わない）上のホームの番線。無ければ -1
	public static int searchForm_rail(int rb)
	{
		int i = searchIndex_rail(rb);
		return (i < 0) ? -1 : m_fo[i];
	}

	// 点 (y,x) を区間に含む（両端を含む）有効なホームの一覧
	public static int[] getAll_RYX(int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0) continue;
			if (Rail.isOnSegment(m_fy[i], m_fx[i], m_ty[i], m_tx[i], y, x) != 0)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	// ホーム i 上の点 (y,x) での z
	public static int getZ(int i, int y, int x)
	{
		return Rail.interpolateZ(m_fz[i], m_fy[i], m_fx[i], m_tz[i], m_ty[i], m_tx[i], y, x);
	}

	// ホーム i が使うマス (my,mx) の組（線路と同じ幅）
	public static int[] getUseMesh(int i)
	{
		return Sub.getUseMeshRail(m_fy[i], m_fx[i], m_ty[i], m_tx[i], Rail.WIDTH);
	}

	// マス (my,mx) を使うホーム（z の範囲が lo..hi にかかるもの）
	public static int[] getAllM_main(int my, int mx, int lo, int hi)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0) continue;
			// The height test is an inclusive overlap. A platform with ends at z 2 and 5 is kept
			// for lo 5, hi 8.
			if (Math.Max(m_fz[i], m_tz[i]) < lo || Math.Min(m_fz[i], m_tz[i]) > hi) continue;
			if (Rail.isUseMesh(m_fy[i], m_fx[i], m_ty[i], m_tx[i], my, mx) != 0)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	// ホーム i の建設費: 長さ（線路単位）×100、車庫は長さだけ @see MainCanvas.renewCostForm
	public static long getCost(int i)
	{
		long l = TUJLib.getLength(m_fz[i], m_fy[i], m_fx[i], m_tz[i], m_ty[i], m_tx[i]);
		// A length of 12 costs 1200 for a platform and 12 for a yard.
		return (isYard(i) != 0) ? l : l * 100;
	}

	// 番線 fo のホーム（typ 0 ホーム / 1 車庫）を空きに作る。線路は setRail で決める
	internal static int add(int typ, int fo, int gym)
	{
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;
		if (i == size())
			resize(i + 1);
		m_typ[i] = (sbyte)typ;
		m_fo[i] = (short)fo;
		m_gym[i] = (short)gym;
		return i;
	}
	// ホーム i を線路 ri の端から端までにする
	internal static void setRail(int i, int ri)
	{
		// ri indexes the Rail arrays directly, so it must be a plain index without direction bits.
		m_ri[i] = ri;
		m_fz[i] = Rail.m_iFZ[ri];
		m_fy[i] = Rail.m_iFY[ri];
		m_fx[i] = Rail.m_iFX[ri];
		m_tz[i] = Rail.m_iTZ[ri];
		m_ty[i] = Rail.m_iTY[ri];
		m_tx[i] = Rail.m_iTX[ri];
	}
}
