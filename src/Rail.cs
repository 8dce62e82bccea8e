using System;

//──────────────────────────────────────

// 線路（区間）
// 1本ごとに from (m_iFZ,m_iFY,m_iFX) から to (m_iTZ,m_iTY,m_iTX) まで。座標は線路単位（1マス = Map.m_ms）。
// 線路番号 rn の bit 30 は向き: 0 なら from→to、1 なら to→from（putSignal2D が両端について呼ぶ）。
class Rail : JObject
{
	public const int DIR = 0x40000000;		// 向きフラグ
	public const int MASK = 0x3fffffff;		// 線路番号

	public static sbyte[] m_typ = null;		// 種類 負なら無効（空き）
	public static sbyte[] m_spd = null;		// 速度区分 @see MainCanvas.getRailColor_spd
	public static short[] m_iFZ = null;		// from z
	public static int[] m_iFY = null;		// from y
	public static int[] m_iFX = null;		// from x
	public static short[] m_iTZ = null;		// to z
	public static int[] m_iTY = null;		// to y
	public static int[] m_iTX = null;		// to x
	public static short[] m_iHS = null;		// 閉塞 @see Heisoku
	public static short[] m_iSS = null;		// from 側の信号 @see Signal
	public static short[] m_iSE = null;		// to 側の信号 @see Signal
	public static sbyte[] m_iRL = null;

	// 描画用の一覧（12個で1件: el, spd, hs, fz, fy, fx, tz, ty, tx, ...）。null なら作り直し
	public static int[] m_iaPutList = null;

	// 容量
	public static int size()
	{
		return (m_typ == null) ? 0 : m_typ.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new entries are free (m_typ -1). The put list is
	/// dropped so that it is rebuilt.
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_typ = resizeSB(m_typ, n, -1);
		m_spd = resizeSB(m_spd, n, 0);
		m_iFZ = resizeSW(m_iFZ, n);
		m_iFY = resizeSDW(m_iFY, n);
		m_iFX = resizeSDW(m_iFX, n);
		m_iTZ = resizeSW(m_iTZ, n);
		m_iTY = resizeSDW(m_iTY, n);
		m_iTX = resizeSDW(m_iTX, n);
		m_iHS = resizeSW(m_iHS, n);
		m_iSS = resizeSW(m_iSS, n);
		m_iSE = resizeSW(m_iSE, n);
		m_iRL = resizeSB(m_iRL, n, 0);
		for (int i = o; i < n; i++)
		{
			m_iHS[i] = -1;
			m_iSS[i] = -1;
			m_iSE[i] = -1;
		}
		m_iaPutList = null;
	}

	// 読込直後: 欠けた配列を補い、派生データを捨てる
	public static void init_ary()
	{
		int n = size();
		if (m_typ == null) m_typ = new sbyte[0];
		if (m_spd == null || m_spd.Length != n) m_spd = resizeSB(m_spd, n, 0);
		if (m_iFZ == null || m_iFZ.Length != n) m_iFZ = resizeSW(m_iFZ, n);
		if (m_iFY == null || m_iFY.Length != n) m_iFY = resizeSDW(m_iFY, n);
		if (m_iFX == null || m_iFX.Length != n) m_iFX = resizeSDW(m_iFX, n);
		if (m_iTZ == null || m_iTZ.Length != n) m_iTZ = resizeSW(m_iTZ, n);
		if (m_iTY == null || m_iTY.Length != n) m_iTY = resizeSDW(m_iTY, n);
		if (m_iTX == null || m_iTX.Length != n) m_iTX = resizeSDW(m_iTX, n);
		if (m_iHS == null || m_iHS.Length != n) m_iHS = resizeSW(m_iHS, n);
		if (m_iSS == null || m_iSS.Length != n) m_iSS = resizeSW(m_iSS, n);
		if (m_iSE == null || m_iSE.Length != n) m_iSE = resizeSW(m_iSE, n);
		if (m_iRL == null || m_iRL.Length != n) m_iRL = resizeSB(m_iRL, n, 0);
		m_iaPutList = null;
	}

	public static byte isValid(int rn)
	{
		int i = rn & MASK;
		return (i >= 0 && i < size() && m_typ[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 高架か
	public static byte isElevated(int rn)
	{
		throw new NotImplementedException();
	}

	public static int getSpd(int rn)
	{
		return m_spd[rn & MASK];
	}
	public static void setSpd(int rn, int spd)
	{
		m_spd[rn & MASK] = (sbyte)spd;
		// 描画一覧は速度を持つので作り直し
		m_iaPutList = null;
	}

	// [線路単位] 向き rn の始点 y / x
	static int getStartRY(int rn)
	{
		int i = rn & MASK;
		return ((rn & DIR) == 0) ? m_iFY[i] : m_iTY[i];
	}
	static int getStartRX(int rn)
	{
		int i = rn & MASK;
		return ((rn & DIR) == 0) ? m_iFX[i] : m_iTX[i];
	}
	public static long getStartRYXq(int rn)
	{
		return TUJLib.toLong(getStartRY(rn), getStartRX(rn));
	}

	// 向き rn の進行ベクトル（始点から終点まで）
	public static int getVectorY(int rn)
	{
		int i = rn & MASK;
		int v = m_iTY[i] - m_iFY[i];
		return ((rn & DIR) == 0) ? v : -v;
	}
	public static int getVectorX(int rn)
	{
		int i = rn & MASK;
		int v = m_iTX[i] - m_iFX[i];
		return ((rn & DIR) == 0) ? v : -v;
	}

	// [度 0..360) 向き rn の角度。x 軸が 0、y 増加方向が 90
	public static float getAngle(int rn)
	{
		double a = Math.Atan2((double)getVectorY(rn), (double)getVectorX(rn)) * 180.0 / Math.PI;
		if (a < 0) a += 360.0;
		return (float)a;
	}

	// 向き rn の始点側にある信号。無ければ -1
	public static int getSignal(int rn)
	{
		int i = rn & MASK;
		return ((rn & DIR) == 0) ? m_iSS[i] : m_iSE[i];
	}

	// (y,x) が線路 rn の上（両端を含む）にあるか
	public static byte isOnRail(int rn, int y, int x)
	{
		int i = rn & MASK;
		return isOnSegment(m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i], y, x);
	}
	public static byte isOnSegment(int fy, int fx, int ty, int tx, int y, int x)
	{
		long dy = ty - fy, dx = tx - fx;
		long py = y - fy, px = x - fx;
		if (dy * px - dx * py != 0) return 0;
		if (y < Math.Min(fy, ty) || y > Math.Max(fy, ty)) return 0;
		if (x < Math.Min(fx, tx) || x > Math.Max(fx, tx)) return 0;
		return 1;
	}

	// 線路 rn 上の点 (y,x) での z。両端の z を長い方の軸で線形に割り振る
	public static int getZ(int rn, int y, int x)
	{
		int i = rn & MASK;
		return interpolateZ(m_iFZ[i], m_iFY[i], m_iFX[i], m_iTZ[i], m_iTY[i], m_iTX[i], y, x);
	}
	public static int interpolateZ(int fz, int fy, int fx, int tz, int ty, int tx, int y, int x)
	{
		int dy = ty - fy, dx = tx - fx;
		long len, pos;
		if (Math.Abs(dy) >= Math.Abs(dx))
		{
			len = dy;
			pos = y - fy;
		}
		else
		{
			len = dx;
			pos = x - fx;
		}
		if (len == 0) return fz;
		return (int)(fz + (tz - fz) * pos / len);
	}

	// (y,x) を通る（両端を含む）有効な線路の一覧
	public static int[] getAll_RYX(int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			if (isOnRail(i, y, x) != 0)
				r = TUJLib.agv(r, i);
		}
		return r;
	}

	// (z,y,x) を通る有効な線路の一覧
	public static int[] getAll_RZYX(int z, int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			if (isOnRail(i, y, x) != 0 && getZ(i, y, x) == z)
				r = TUJLib.agv(r, i);
		}
		return r;
	}

	// 始点か終点が (y,x) にある有効な線路の一覧
	public static int[] getAll_StartEnd(int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			if ((m_iFY[i] == y && m_iFX[i] == x) || (m_iTY[i] == y && m_iTX[i] == x))
				r = TUJLib.agv(r, i);
		}
		return r;
	}

	// [cm] 長さ
	public static int length_cm(int rn)
	{
		throw new NotImplementedException();
	}

	// 点 (z,y,x) の各線路へ進める向き (vy,vx) の組
	public static int[] getAllDVYX(int rn)
	{
		throw new NotImplementedException();
	}
	public static int[] getAllDVYX(int z, int y, int x)
	{
		throw new NotImplementedException();
	}

	// 向き (w,v) と線路 rn の角度の差
	public static int diffAngleYX360(int w, int v, int rn)
	{
		throw new NotImplementedException();
	}

	// マス (my,mx) を使う線路（z が lo..hi）
	public static int[] getAllM(int my, int mx, int lo, int hi)
	{
		throw new NotImplementedException();
	}
	public static int[] getAllM_main(int my, int mx, int lo, int hi)
	{
		throw new NotImplementedException();
	}
	public static int[] getAllM(int my, int mx, byte be)
	{
		throw new NotImplementedException();
	}

	// 線路 rn とマス (my,mx) で交差する線路
	public static int[] getCrossM(int rn, int my, int mx)
	{
		throw new NotImplementedException();
	}

	// 区間 (z1,y1,x1)-(z2,y2,x2) と交差する線路。無ければ null
	public static int[] getAll_CrossZYX(int z1, int y1, int x1, int z2, int y2, int x2)
	{
		throw new NotImplementedException();
	}

	public static int[] getAllR(int fy, int fx, int ty, int tx, byte be)
	{
		throw new NotImplementedException();
	}
	public static int[] getAllR(int y, int x, byte be)
	{
		throw new NotImplementedException();
	}

	// 点 (z,y,x) で終わる線路（[1],[2] に向き付き線路番号）
	public static int[] searchRailEnd(int z, int y, int x)
	{
		throw new NotImplementedException();
	}

	// 向き rn の先につながる線路（分岐 b）。無ければ負
	public static int getConnect(int rn, int b)
	{
		throw new NotImplementedException();
	}

	// 点 (z,y,x) で線路を分割する
	public static void division(int z, int y, int x)
	{
		throw new NotImplementedException();
	}

	// 読込後: ホームの線路位置を作り直す
	public static void renewFormRIRP()
	{
		throw new NotImplementedException();
	}

	// 表示範囲 Map.m_rfy..m_rty, m_rfx..m_rtx の描画一覧を作る
	public static void renewPutList()
	{
		throw new NotImplementedException();
	}

	//──────────────────────────────────────
	// 配列の伸縮（Rail 系のクラスが共用）。先頭 min(n, 旧長さ) を残し、増えた分は fill / 0

	internal static sbyte[] resizeSB(sbyte[] a, int n, int fill)
	{
		sbyte[] r = new sbyte[n];
		int j = 0;
		if (a != null)
		{
			j = (n < a.Length) ? n : a.Length;
			JSystem.arraycopy(a, 0, r, 0, j);
		}
		for (int i = j; i < n; i++)
			r[i] = (sbyte)fill;
		return r;
	}
	internal static short[] resizeSW(short[] a, int n)
	{
		short[] r = new short[n];
		if (a != null)
			JSystem.arraycopy(a, 0, r, 0, (n < a.Length) ? n : a.Length);
		return r;
	}
	internal static int[] resizeSDW(int[] a, int n)
	{
		int[] r = new int[n];
		if (a != null)
			JSystem.arraycopy(a, 0, r, 0, (n < a.Length) ? n : a.Length);
		return r;
	}
}
