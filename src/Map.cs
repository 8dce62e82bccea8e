//──────────────────────────────────────

// 地図
// セル (my,mx) は m_my × m_mx 個。1セルは m_ms 細単位 (ry,rx)。ブロックは m_bms × m_bms セル。
// 種類 m_aTyp[my*m_mx+mx]、高さ(セルの角) m_aSLv[y*(m_mx+1)+x] (y 0..m_my, x 0..m_mx)。
// 高さの単位は細単位 (1 細単位 = 1m)。平地は 80 (createMapMain は 80 より下げず、createScenarioMap は 80 の所に駅を置く)。
//
// 種類の値
//   0,1 水  2 自社の土地  3 空き地  4 草むら(傾斜・田の跡)  5 田 (2×2 でひとまとまり)  6 林
//   7 線路  8 ホーム  9 ヤード  10 堀割
//   11..26 道路 (11 + 隣の道のビット: 1 +x, 2 +y, 4 -x, 8 -y)
//   27 駅舎  28..39 家  40..51 会社  52 トンネルの口
internal class Map : JObject
{
	public static int m_my = 0;				// セル数 y
	public static int m_mx = 0;				// セル数 x
	public static int m_ms = 100;			// 1セルの細単位数 (m_swa[6])
	public static int m_bms = 8;			// 1ブロックのセル数 (縦横とも)
	public static int m_pux = 0;			// 8セル単位の区画の x 方向の数 (地面 ID 用)

	// 3D 表示範囲 (細単位)
	public static int m_rfy;
	public static int m_rfx;
	public static int m_rty;
	public static int m_rtx;

	public static sbyte[] m_aTyp = new sbyte[0];	// セルの種類
	public static short[] m_aSLv = new short[1];	// 角の高さ

	// 保存用 (名前 Map-m_aTyC.bin / Map-m_aSLC.bin)。並びは m_aTyp / m_aSLv と同じ。
	// 書き出しの際に TUJLib.compressSB / compressSW を通り、mergeMap は decompressSB / decompressSW で戻す。
	public static sbyte[] m_aTyC;
	public static short[] m_aSLC;

	// 初期化。高さはすべて平地 80。s は m_swa[7] (カーソルの刻み)。地図そのものには使わない。
	public static void init(int my, int mx, int ms, int s)
	{
		m_my = my;
		m_mx = mx;
		m_ms = ms;
		m_pux = (mx + 7) / 8;
		m_aTyp = new sbyte[my * mx];
		m_aSLv = new short[(my + 1) * (mx + 1)];
		for (int i = m_aSLv.Length - 1; i >= 0; i--)
			m_aSLv[i] = 80;
	}

	// 地図を y に w セル、x に v セル広げる。元の内容は左下 (0,0) 側に残る。新しいところは 0。
	public static void extend(int w, int v)
	{
		int ny = m_my + w;
		int nx = m_mx + v;
		sbyte[] typ = new sbyte[ny * nx];
		short[] slv = new short[(ny + 1) * (nx + 1)];
		int y, x;
		for (y = 0; y < m_my; y++)
			for (x = 0; x < m_mx; x++)
				typ[y * nx + x] = m_aTyp[y * m_mx + x];
		for (y = 0; y <= m_my; y++)
			for (x = 0; x <= m_mx; x++)
				slv[y * (nx + 1) + x] = m_aSLv[y * (m_mx + 1) + x];
		m_my = ny;
		m_mx = nx;
		m_pux = (nx + 7) / 8;
		m_aTyp = typ;
		m_aSLv = slv;
	}

	// セルが地図の中か
	public static byte isMYX(int my, int mx)
	{
		return (my >= 0 && my < m_my && mx >= 0 && mx < m_mx) ? (byte)1 : (byte)0;
	}

	// 角が地図の中か (高さの添字は両端を含む)
	public static byte isSYX(int y, int x)
	{
		return (y >= 0 && y <= m_my && x >= 0 && x <= m_mx) ? (byte)1 : (byte)0;
	}

	// [ry] 細単位の最大
	public static int getRYMax()
	{
		return m_my * m_ms;
	}
	public static int getRXMax()
	{
		return m_mx * m_ms;
	}

	// 種類。地図の外は -1
	public static int getTyp(int my, int mx)
	{
		if (isMYX(my, mx) == 0)
			return -1;
		return m_aTyp[my * m_mx + mx];
	}
	// 地図の外は何もしない
	public static void setTyp(int my, int mx, int t)
	{
		if (isMYX(my, mx) == 0)
			return;
		m_aTyp[my * m_mx + mx] = (sbyte)t;
	}

	// 角の高さ。地図の外は一番近い縁の角
	public static int getSLv(int y, int x)
	{
		if (y < 0) y = 0;
		if (y > m_my) y = m_my;
		if (x < 0) x = 0;
		if (x > m_mx) x = m_mx;
		return m_aSLv[y * (m_mx + 1) + x];
	}
	public static void setSLv(int y, int x, short z)
	{
		if (isSYX(y, x) == 0)
			return;
		m_aSLv[y * (m_mx + 1) + x] = z;
	}

	// 角 (y,x) の高さ
	public static int getZ(int y, int x)
	{
		return getSLv(y, x);
	}

	// 細単位の位置の高さ。セルの4つの角から線形補間。
	public static float getZ_RYX(int ry, int rx)
	{
		int my = ry / m_ms;
		int mx = rx / m_ms;
		float fy = (ry - my * m_ms) / (float)m_ms;
		float fx = (rx - mx * m_ms) / (float)m_ms;
		float z0 = getSLv(my, mx) * (1f - fx) + getSLv(my, mx + 1) * fx;
		float z1 = getSLv(my + 1, mx) * (1f - fx) + getSLv(my + 1, mx + 1) * fx;
		return z0 * (1f - fy) + z1 * fy;
	}

	// 上下左右の4つの角のうち一番高いもの (地図の外の角は見ない)
	public static int getNeighborHigh(int y, int x)
	{
		int h = int.MinValue;
		for (int dy = -1; dy <= 1; dy++)
		{
			for (int dx = -1; dx <= 1; dx++)
			{
				if (dy == dx || dy == -dx)
					continue;
				if (isSYX(y + dy, x + dx) == 0)
					continue;
				int z = getSLv(y + dy, x + dx);
				if (z > h)
					h = z;
			}
		}
		return h;
	}

	// セルの4つの角が同じ高さか
	public static byte isHorizontal(int my, int mx)
	{
		int z = getSLv(my, mx);
		if (getSLv(my, mx + 1) != z) return 0;
		if (getSLv(my + 1, mx) != z) return 0;
		if (getSLv(my + 1, mx + 1) != z) return 0;
		return 1;
	}

	// 線路・ホーム・ヤード
	public static byte isTrain(int t)
	{
		return (t >= 7 && t <= 9) ? (byte)1 : (byte)0;
	}

	// 道路。ホーム(8)も道として扱われる
	public static byte isRoad(int t)
	{
		return ((t >= 11 && t <= 26) || t == 8) ? (byte)1 : (byte)0;
	}
	public static byte isRoad(int my, int mx)
	{
		return isRoad(getTyp(my, mx));
	}

	// 道路の隣のビット。道路 (11..26) でなければ -1
	public static int getRoadBit(int my, int mx)
	{
		int t = getTyp(my, mx);
		if (t < 11 || t > 26)
			return -1;
		return t - 11;
	}

	// 3方向以上につながる道 (十字路・T字路)
	public static byte isRoadCross(int my, int mx)
	{
		int b = getRoadBit(my, mx);
		if (b < 0)
			return 0;
		int n = (b & 1) + ((b >> 1) & 1) + ((b >> 2) & 1) + ((b >> 3) & 1);
		return (n >= 3) ? (byte)1 : (byte)0;
	}

	// 曲がり角 (となりあう2方向につながる道)
	public static byte isRoadCurve(int my, int mx)
	{
		int b = getRoadBit(my, mx);
		return (b == 3 || b == 6 || b == 9 || b == 12) ? (byte)1 : (byte)0;
	}

	public static byte isHouse(int t)
	{
		return (t >= 28 && t <= 39) ? (byte)1 : (byte)0;
	}
	public static byte isHouse(int my, int mx)
	{
		return isHouse(getTyp(my, mx));
	}
	public static byte isOffice(int my, int mx)
	{
		int t = getTyp(my, mx);
		return (t >= 40 && t <= 51) ? (byte)1 : (byte)0;
	}

	// d4 から順に前後左右を見て、道路 (11..26、ホームは含まない) のある最初の方向
	// (Sub.getVY4/getVX4 の番号)。なければ -1
	public static int searchRoadNei4(int my, int mx, int d4)
	{
		for (; d4 < 4; d4++)
		{
			if (getRoadBit(my + Sub.getVY4(d4), mx + Sub.getVX4(d4)) >= 0)
				return d4;
		}
		return -1;
	}

	// セル (my,mx) の辺 d4 の中点 (TUJLib.toLong(ry,rx))
	public static long getEdgeRYX(int my, int mx, int d4)
	{
		int h = m_ms / 2;
		return TUJLib.toLong(my * m_ms + h + Sub.getVY4(d4) * h, mx * m_ms + h + Sub.getVX4(d4) * h);
	}

	// 隣のビット b の道に向き d4 で入ったときに出る向き: まっすぐ、だめなら戻る向き以外のつながり。
	// どちらもなければ -1 (行き止まり)
	public static int getRoadTurn(int b, int d4)
	{
		if ((b >> d4 & 1) != 0)
			return d4;
		for (int d = 0; d < 4; d++)
			if ((b >> d & 1) != 0 && d != ((d4 + 2) & 3))
				return d;
		return -1;
	}

	// 道路セル (my,mx) に向き d4 (Car.getD4) で入ったときの次の位置 (出る辺の中点)。
	// 行き止まりは入ってきた辺、種類にビットのない道 (ホーム) はまっすぐ。
	public static long getRoadNextRYX(int my, int mx, int d4)
	{
		int b = getRoadBit(my, mx);
		if (b >= 0)
		{
			int d = getRoadTurn(b, d4);
			d4 = (d >= 0) ? d : ((d4 + 2) & 3);
		}
		return getEdgeRYX(my, mx, d4);
	}

	// 道路セル (my,mx) から隣の目標セル (ty,tx) へ向かう次の位置 (2つのセルの間の辺の中点)
	public static long getRoadRTYX(int my, int mx, int ty, int tx)
	{
		int d4;
		if (ty != my)
			d4 = (ty > my) ? 1 : 3;
		else
			d4 = (tx > mx) ? 0 : 2;
		return getEdgeRYX(my, mx, d4);
	}
}
