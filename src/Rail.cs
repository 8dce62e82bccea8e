using System;

//──────────────────────────────────────

// 線路（区間）
// 1本ごとに from (m_iFZ,m_iFY,m_iFX) から to (m_iTZ,m_iTY,m_iTX) まで。座標は線路単位（1m、1マス = Map.m_ms）。
// 線路番号 rn の bit 30 は向き: 0 なら from→to、1 なら to→from（putSignal2D が両端について呼ぶ）。
// 線路どうしは端の点 (z,y,x) が同じならつながる。途中で交わるだけのもの（高さの差が ELEV/2 未満）は交差。
class Rail : JObject
{
	public const int DIR = 0x40000000;		// 向きフラグ
	public const int MASK = 0x3fffffff;		// 線路番号
	public const int WIDTH = 19;			// 線路・ホームが使うマスを決める幅 @see Sub.getUseMeshRail
	public const int ELEV = 10;				// 高架の高さ。高さの差がこの半分未満なら同じ高さ

	public static sbyte[] m_typ = null;		// 種類 0 地上 / 1 高架 / 2 堀割 / 3 トンネル。負なら無効（空き）
	public static sbyte[] m_spd = null;		// 速度区分（10km/h 単位の制限速度） @see MainCanvas.getRailColor_spd
	public static short[] m_iFZ = null;		// from z
	public static int[] m_iFY = null;		// from y
	public static int[] m_iFX = null;		// from x
	public static short[] m_iTZ = null;		// to z
	public static int[] m_iTY = null;		// to y
	public static int[] m_iTX = null;		// to x
	public static short[] m_iHS = null;		// 閉塞 @see Heisoku
	public static short[] m_iSS = null;		// from 側の信号 @see Signal
	public static short[] m_iSE = null;		// to 側の信号 @see Signal
	public static sbyte[] m_iRL = null;		// 分岐器の開通方向 bit0 to 側の端 / bit1 from 側の端 @see Bunki.renewSignal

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
		m_typ = TUJLib.arrayresize(m_typ, n);
		m_spd = TUJLib.arrayresize(m_spd, n);
		m_iFZ = TUJLib.arrayresize(m_iFZ, n);
		m_iFY = TUJLib.arrayresize(m_iFY, n);
		m_iFX = TUJLib.arrayresize(m_iFX, n);
		m_iTZ = TUJLib.arrayresize(m_iTZ, n);
		m_iTY = TUJLib.arrayresize(m_iTY, n);
		m_iTX = TUJLib.arrayresize(m_iTX, n);
		m_iHS = TUJLib.arrayresize(m_iHS, n);
		m_iSS = TUJLib.arrayresize(m_iSS, n);
		m_iSE = TUJLib.arrayresize(m_iSE, n);
		m_iRL = TUJLib.arrayresize(m_iRL, n);
		for (int i = o; i < n; i++)
		{
			m_typ[i] = -1;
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
		if (m_spd == null || m_spd.Length != n) m_spd = TUJLib.arrayresize(m_spd, n);
		if (m_iFZ == null || m_iFZ.Length != n) m_iFZ = TUJLib.arrayresize(m_iFZ, n);
		if (m_iFY == null || m_iFY.Length != n) m_iFY = TUJLib.arrayresize(m_iFY, n);
		if (m_iFX == null || m_iFX.Length != n) m_iFX = TUJLib.arrayresize(m_iFX, n);
		if (m_iTZ == null || m_iTZ.Length != n) m_iTZ = TUJLib.arrayresize(m_iTZ, n);
		if (m_iTY == null || m_iTY.Length != n) m_iTY = TUJLib.arrayresize(m_iTY, n);
		if (m_iTX == null || m_iTX.Length != n) m_iTX = TUJLib.arrayresize(m_iTX, n);
		if (m_iHS == null || m_iHS.Length != n) m_iHS = TUJLib.arrayresize(m_iHS, n);
		if (m_iSS == null || m_iSS.Length != n) m_iSS = TUJLib.arrayresize(m_iSS, n);
		if (m_iSE == null || m_iSE.Length != n) m_iSE = TUJLib.arrayresize(m_iSE, n);
		if (m_iRL == null || m_iRL.Length != n) m_iRL = TUJLib.arrayresize(m_iRL, n);
		m_iaPutList = null;
	}

	public static byte isValid(int rn)
	{
		int i = rn & MASK;
		return (i >= 0 && i < size() && m_typ[i] >= 0) ? (byte)1 : (byte)0;
	}

	// 高架か（種類 1）
	public static byte isElevated(int rn)
	{
		return (m_typ[rn & MASK] == 1) ? (byte)1 : (byte)0;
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

	// [線路単位] 向き rn の始点 z / y / x
	static int getStartRZ(int rn)
	{
		int i = rn & MASK;
		return ((rn & DIR) == 0) ? m_iFZ[i] : m_iTZ[i];
	}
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
		double a = Math.Atan2(getVectorY(rn), getVectorX(rn)) * 180.0 / Math.PI;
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
				r = TUJLib.arrayadd(r, i);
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
				r = TUJLib.arrayadd(r, i);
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
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	// [cm] 長さ（線路単位は 1m）。列車の線路上の位置 Train_rs.m_arp もこの単位
	public static int length_cm(int rn)
	{
		int i = rn & MASK;
		double z = m_iTZ[i] - m_iFZ[i], y = m_iTY[i] - m_iFY[i], x = m_iTX[i] - m_iFX[i];
		return (int)(Math.Sqrt(z * z + y * y + x * x) * 100.0);
	}

	// 線路 i の端が点 (z,y,x) なら、そこから出ていく向きの線路番号。でなければ -1
	internal static int getLeave(int i, int z, int y, int x)
	{
		if (m_iFZ[i] == z && m_iFY[i] == y && m_iFX[i] == x)
			return i;
		if (m_iTZ[i] == z && m_iTY[i] == y && m_iTX[i] == x)
			return i | DIR;
		return -1;
	}

	// 線路 rn の2つの向き (vy,vx) の組（列車を置く向きの候補）
	public static int[] getAllDVYX(int rn)
	{
		int[] r = new int[4];
		r[0] = getVectorY(rn & MASK);
		r[1] = getVectorX(rn & MASK);
		r[2] = -r[0];
		r[3] = -r[1];
		return r;
	}
	// 点 (z,y,x) から出ていく各線路の向き (vy,vx) の組
	public static int[] getAllDVYX(int z, int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			int d = getLeave(i, z, y, x);
			if (d >= 0)
				r = TUJLib.arrayadd(r, getVectorY(d), getVectorX(d));
		}
		return r;
	}

	// [度 0..359] 向き (w,v) の角度から線路 rn の角度を引いたもの
	public static int diffAngleYX360(int w, int v, int rn)
	{
		return (TUJLib.getAngleYX360(w, v) - TUJLib.getAngleYX360(getVectorY(rn), getVectorX(rn)) + 360) % 360;
	}

	// マス (my,mx) を使う線路（z の範囲が lo..hi にかかるもの）。トンネルも含む
	public static int[] getAllM(int my, int mx, int lo, int hi)
	{
		return searchM(my, mx, lo, hi, -1, 1);
	}
	// マスを地上で使う線路（トンネルを除く）
	public static int[] getAllM_main(int my, int mx, int lo, int hi)
	{
		return searchM(my, mx, lo, hi, -1, 0);
	}
	// マスを使う線路のうち、高架か (be 1) そうでないか (be 0) が be のもの
	public static int[] getAllM(int my, int mx, byte be)
	{
		return searchM(my, mx, -32768, 32767, be, 1);
	}
	static int[] searchM(int my, int mx, int lo, int hi, int be, byte tunnel)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			if (tunnel == 0 && m_typ[i] == 3) continue;
			if (be >= 0 && isElevated(i) != be) continue;
			if (Math.Max(m_iFZ[i], m_iTZ[i]) < lo || Math.Min(m_iFZ[i], m_iTZ[i]) > hi) continue;
			if (isUseMesh(m_iFY[i], m_iFX[i], m_iTY[i], m_iTX[i], my, mx) != 0)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}
	// 区間 (fy,fx)-(ty,tx) が幅 WIDTH でマス (my,mx) を使うか
	internal static byte isUseMesh(int fy, int fx, int ty, int tx, int my, int mx)
	{
		if (my < Math.Min(fy, ty) / Map.m_ms - 1 || my > Math.Max(fy, ty) / Map.m_ms + 1) return 0;
		if (mx < Math.Min(fx, tx) / Map.m_ms - 1 || mx > Math.Max(fx, tx) / Map.m_ms + 1) return 0;
		return (TUJLib.searchIndex2(Sub.getUseMeshRail(fy, fx, ty, tx, WIDTH), my, mx) >= 0) ? (byte)1 : (byte)0;
	}

	// 区間 (z1,y1,x1)-(z2,y2,x2) の内側で線路 i と同じ高さで交わる点の、区間上の位置 (0..1)。無ければ -1
	static double getCrossT(int z1, int y1, int x1, int z2, int y2, int x2, int i)
	{
		long ay = y2 - y1, ax = x2 - x1;
		long by = m_iTY[i] - m_iFY[i], bx = m_iTX[i] - m_iFX[i];
		long d = ay * bx - ax * by;
		if (d == 0) return -1;
		long cy = m_iFY[i] - y1, cx = m_iFX[i] - x1;
		double t = (double)(cy * bx - cx * by) / d;
		double u = (double)(cy * ax - cx * ay) / d;
		if (t <= 0 || t >= 1 || u < 0 || u > 1) return -1;
		double dz = z1 + (z2 - z1) * t - (m_iFZ[i] + (m_iTZ[i] - m_iFZ[i]) * u);
		return (Math.Abs(dz) < ELEV / 2) ? t : -1;
	}

	// 線路 rn とマス (my,mx) の中で交差する線路
	public static int[] getCrossM(int rn, int my, int mx)
	{
		int i = rn & MASK;
		int[] r = new int[0];
		for (int j = 0; j < size(); j++)
		{
			if (m_typ[j] < 0 || j == i) continue;
			double t = getCrossT(m_iFZ[i], m_iFY[i], m_iFX[i], m_iTZ[i], m_iTY[i], m_iTX[i], j);
			if (t < 0) continue;
			if ((int)(m_iFY[i] + (m_iTY[i] - m_iFY[i]) * t) / Map.m_ms == my
					&& (int)(m_iFX[i] + (m_iTX[i] - m_iFX[i]) * t) / Map.m_ms == mx)
				r = TUJLib.arrayadd(r, j);
		}
		return r;
	}

	// 区間 (z1,y1,x1)-(z2,y2,x2) と交差する線路。無ければ null
	public static int[] getAll_CrossZYX(int z1, int y1, int x1, int z2, int y2, int x2)
	{
		int[] r = null;
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			if (getCrossT(z1, y1, x1, z2, y2, x2, i) > 0)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	// 両端とも区間 (fy,fx)-(ty,tx) の上にある線路（高架かが be のもの）
	public static int[] getAllR(int fy, int fx, int ty, int tx, byte be)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0 || isElevated(i) != be) continue;
			if (isOnSegment(fy, fx, ty, tx, m_iFY[i], m_iFX[i]) != 0 && isOnSegment(fy, fx, ty, tx, m_iTY[i], m_iTX[i]) != 0)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}
	// 点 (y,x) を通る線路（高架かが be のもの）
	public static int[] getAllR(int y, int x, byte be)
	{
		int[] a = getAll_RYX(y, x);
		int[] r = new int[0];
		for (int i = 0; i < a.Length; i++)
			if (isElevated(a[i]) == be)
				r = TUJLib.arrayadd(r, a[i]);
		return r;
	}

	// 点 (z,y,x) で終わる向きの線路番号の一覧（分岐器なら3本）
	public static int[] searchRailEnd(int z, int y, int x)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			int d = getLeave(i, z, y, x);
			if (d >= 0)
				r = TUJLib.arrayadd(r, d ^ DIR);
		}
		return r;
	}

	/// <summary>
	/// The rail a train on rn runs onto at rn's end: the b-th of the rails leaving that point
	/// forward (less than 90 degrees from rn), straightest first. Negative when there is none, so
	/// getConnect(rn, 1) >= 0 only where rn runs into the trunk side of a point.
	/// </summary>
	public static int getConnect(int rn, int b)
	{
		int e = rn ^ DIR;
		int z = getStartRZ(e), y = getStartRY(e), x = getStartRX(e);
		int[] c = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0 || i == (rn & MASK)) continue;
			int d = getLeave(i, z, y, x);
			if (d >= 0 && getCos(rn, d) > 0)
				c = TUJLib.arrayadd(c, d);
		}
		// 真っ直ぐな順で b 番目（同じなら番号順）
		for (int a = 0; a < c.Length; a++)
		{
			int k = 0;
			for (int o = 0; o < c.Length; o++)
				if (getCos(rn, c[o]) > getCos(rn, c[a]) || (getCos(rn, c[o]) == getCos(rn, c[a]) && o < a))
					k++;
			if (k == b)
				return c[a];
		}
		return -1;
	}
	// 向き rn と向き d のなす角の余弦
	static double getCos(int rn, int d)
	{
		double ay = getVectorY(rn), ax = getVectorX(rn), by = getVectorY(d), bx = getVectorX(d);
		return (ay * by + ax * bx) / Math.Sqrt((ay * ay + ax * ax) * (by * by + bx * bx));
	}
	// 開通方向 (m_iRL) どおりに進んだ先。その方向が無ければ一番真っ直ぐな先
	public static int getConnect(int rn)
	{
		int r = getConnect(rn, (m_iRL[rn & MASK] >> (((rn & DIR) == 0) ? 0 : 1)) & 1);
		return (r >= 0) ? r : getConnect(rn, 0);
	}

	// 空いている番号。無ければ増やす
	internal static int newIndex()
	{
		int n = size();
		for (int i = 0; i < n; i++)
			if (m_typ[i] < 0)
				return i;
		resize(n + 1);
		return n;
	}

	// 両端が (fz,fy,fx) と (tz,ty,tx)（向きは問わない）の線路。無ければ -1
	internal static int searchRail(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		for (int i = 0; i < size(); i++)
		{
			if (m_typ[i] < 0) continue;
			int d = getLeave(i, fz, fy, fx);
			if (d >= 0 && getLeave(i, tz, ty, tx) == (d ^ DIR))
				return i;
		}
		return -1;
	}

	/// <summary>
	/// Splits every rail that passes through (z,y,x) without ending there into two that meet at
	/// the point. The from part keeps the number; its platform, to-side signal, route bit and the
	/// bogies on the to part (Train_rs, position = distance from the start of the directed rail)
	/// follow the new piece.
	/// </summary>
	public static void division(int z, int y, int x)
	{
		int n = size();
		for (int i = 0; i < n; i++)
		{
			if (m_typ[i] < 0 || isOnRail(i, y, x) == 0 || getZ(i, y, x) != z) continue;
			if (getLeave(i, z, y, x) >= 0) continue;
			int j = newIndex();
			m_typ[j] = m_typ[i];
			m_spd[j] = m_spd[i];
			m_iHS[j] = m_iHS[i];
			m_iFZ[j] = (short)z;
			m_iFY[j] = y;
			m_iFX[j] = x;
			m_iTZ[j] = m_iTZ[i];
			m_iTY[j] = m_iTY[i];
			m_iTX[j] = m_iTX[i];
			m_iSS[j] = -1;
			m_iSE[j] = m_iSE[i];
			m_iRL[j] = (sbyte)(m_iRL[i] & 1);
			m_iSE[i] = -1;
			m_iRL[i] = (sbyte)(m_iRL[i] & 2);
			m_iTZ[i] = (short)z;
			m_iTY[i] = y;
			m_iTX[i] = x;
			int f = FoBuild.searchIndex_rail(i);
			if (f >= 0)
			{
				FoBuild.setRail(f, i);
				FoBuild.setRail(FoBuild.add(FoBuild.m_typ[f], FoBuild.m_fo[f], FoBuild.m_gym[f]), j);
			}
			for (int t = 0; t < Train_rs.size() * 2; t++)
			{
				if ((Train_rs.m_ari[t] & MASK) != i) continue;
				int d = Train_rs.m_ari[t] & DIR;
				if (isOnRail(j, Train_rs.m_ay[t], Train_rs.m_ax[t]) != 0 && (Train_rs.m_ay[t] != y || Train_rs.m_ax[t] != x))
				{
					Train_rs.m_ari[t] = (Train_rs.m_ari[t] & ~MASK) | j;
					if (d == 0)
						Train_rs.m_arp[t] -= length_cm(i);
				}
				else if (d != 0)
					Train_rs.m_arp[t] -= length_cm(j);
			}
		}
		m_iaPutList = null;
	}

	/// <summary>
	/// After loading: every platform is set again on the rail that runs exactly between its ends,
	/// splitting rails at platform ends where needed.
	/// </summary>
	public static void renewFormRIRP()
	{
		int f;
		for (f = 0; f < FoBuild.size(); f++)
			FoBuild.m_ri[f] = -1;
		for (f = 0; f < FoBuild.size(); f++)
		{
			if (FoBuild.isValid(f) == 0) continue;
			division(FoBuild.m_fz[f], FoBuild.m_fy[f], FoBuild.m_fx[f]);
			division(FoBuild.m_tz[f], FoBuild.m_ty[f], FoBuild.m_tx[f]);
		}
		for (f = 0; f < FoBuild.size(); f++)
			if (FoBuild.isValid(f) != 0)
				FoBuild.m_ri[f] = searchRail(FoBuild.m_fz[f], FoBuild.m_fy[f], FoBuild.m_fx[f], FoBuild.m_tz[f], FoBuild.m_ty[f], FoBuild.m_tx[f]);
	}

	/// <summary>
	/// Lists the rails whose extent meets the draw range Map.m_rfy..m_rty, m_rfx..m_rtx, 12 ints
	/// each: el, spd, hs, fz, fy, fx, tz, ty, tx, rail number, type, 0. Rails not elevated come
	/// first, so the painter can stop at the first record with el 1.
	/// </summary>
	public static void renewPutList()
	{
		int n = 0, e, i;
		for (e = 0; e < 2; e++)
			for (i = 0; i < size(); i++)
				n += isPut(i, e);
		int[] a = new int[n * 12];
		n = 0;
		for (e = 0; e < 2; e++)
		{
			for (i = 0; i < size(); i++)
			{
				if (isPut(i, e) == 0) continue;
				a[n] = e;
				a[n + 1] = m_spd[i];
				a[n + 2] = m_iHS[i];
				a[n + 3] = m_iFZ[i];
				a[n + 4] = m_iFY[i];
				a[n + 5] = m_iFX[i];
				a[n + 6] = m_iTZ[i];
				a[n + 7] = m_iTY[i];
				a[n + 8] = m_iTX[i];
				a[n + 9] = i;
				a[n + 10] = m_typ[i];
				n += 12;
			}
		}
		m_iaPutList = a;
	}
	static byte isPut(int i, int e)
	{
		if (m_typ[i] < 0 || isElevated(i) != e) return 0;
		if (Math.Max(m_iFY[i], m_iTY[i]) < Map.m_rfy || Math.Min(m_iFY[i], m_iTY[i]) > Map.m_rty) return 0;
		if (Math.Max(m_iFX[i], m_iTX[i]) < Map.m_rfx || Math.Min(m_iFX[i], m_iTX[i]) > Map.m_rtx) return 0;
		return 1;
	}
}
