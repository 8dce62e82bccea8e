
//──────────────────────────────────────

// 行き先（旅の計画）。出発セルと到着セル, 乗り継ぎ(Transfer)を8個まで
class Destination : JObject
{
	public static short[] m_swaP = null;	// [di*4] 出発 my, mx, 到着 my, mx。負なら空きスロット
	public static short[] m_swaC = null;	// [di*8] 乗り継ぎのインデックス, 負は終わり（セーブされる配列）
	// mergeMap が使う m_swaC の別名。resize が両方を同じ配列にする
	public static short[] m_swaT = null;

	// 追加。空きがあれば再利用。いっぱいなら -2
	public static int add(int fmy, int fmx, int tmy, int tmx, int[] transfers)
	{
		// The first slot with a negative departure my is reused. The array grows only when every
		// slot is taken.
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;

		// インデックスは short (Traveler.m_swDI) に入るまで
		if (i >= 32767)
			return -2;
		// More than 8 transfers returns -1. Unused transfer slots below are filled with -1, so
		// getTIEnd and del stop there.
		if (transfers.Length > 8)
			return -1;

		// Growing by one slot also points m_swaT at the new m_swaC.
		if (i == size())
			resize(i + 1);

		m_swaP[i * 4] = (short)fmy;
		m_swaP[i * 4 + 1] = (short)fmx;
		m_swaP[i * 4 + 2] = (short)tmy;
		m_swaP[i * 4 + 3] = (short)tmx;
		for (int k = 0; k < 8; k++)
			m_swaC[i * 8 + k] = (short)((k < transfers.Length) ? transfers[k] : -1);
		return i;
	}

	// 削除。乗り継ぎ（とその経路）も削除する
	public static void del(int di)
	{
		if (isValid(di) == 0)
			return;
		for (int k = 0; k < 8; k++)
		{
			// Only non-negative transfer indices are passed to Transfer.remove. After the loop,
			// all 4 position entries are -1, so isValid returns 0 and add can reuse the slot.
			if (m_swaC[di * 8 + k] >= 0)
				Transfer.remove(m_swaC[di * 8 + k]);
			m_swaC[di * 8 + k] = -1;
		}
		for (int k = 0; k < 4; k++)
			m_swaP[di * 4 + k] = -1;
	}

	// 経路の向き
	public static float getAngle(int di, int dti, int tri)
	{
		int ri = getRouteIndex(di, dti, tri);
		if (ri < 0)
			return 0;
		// The angle goes from the route start (m_sw[ri*5], [ri*5+1]) to its target ([ri*5+2],
		// [ri*5+3]), with dy before dx. Stations and ended slots give 0.
		return TUJLib.getAngle(Route.m_sw[ri * 5 + 2] - Route.m_sw[ri * 5], Route.m_sw[ri * 5 + 3] - Route.m_sw[ri * 5 + 1]);
	}

	// [bi] ブロックのインデックス。se=0 出発, 1 到着。無効なら -1
	public static int getBI(int di, int se)
	{
		if (isValid(di) == 0)
			return -1;
		// Cell coordinates are divided by the block size and combined as row * Sub.m_iBX + column.
		// For example, m_bms 16, m_iBX 10, my 35 and mx 50 give 2*10+3 = 23.
		return m_swaP[di * 4 + se * 2] / Map.m_bms * Sub.m_iBX + m_swaP[di * 4 + se * 2 + 1] / Map.m_bms;
	}

	// 出発地の文字列 (mx,my)
	public static void getSXY(ref J_String js, int di)
	{
		// x (index +1) is printed before y (index +0), the reverse of the storage order.
		js = new J_String("(" + m_swaP[di * 4 + 1] + "," + m_swaP[di * 4] + ")");
	}

	// 到着地の文字列 (mx,my)
	public static void getEXY(ref J_String js, int di)
	{
		js = new J_String("(" + m_swaP[di * 4 + 3] + "," + m_swaP[di * 4 + 2] + ")");
	}

	// 乗り継ぎ dti の到着地の文字列 (x,y)。乗り継ぎがなければ null
	public static string getTransferEXY(int di, int dti)
	{
		int ti = getTI(di, dti);
		if (ti < 0)
			return null;
		return "(" + Transfer.m_swaP[ti * 4 + 3] + "," + Transfer.m_swaP[ti * 4 + 2] + ")";
	}

	// 経路欄の値（Route インデックス, 駅+16384, 負は終わり）
	public static int getRoute(int di, int dti, int tri)
	{
		int ti = getTI(di, dti);
		if (ti < 0)
			return -1;
		return Transfer.getRI(ti, tri);
	}

	// 乗り継ぎ dti の最後の経路欄の値
	public static int getRouteEnd(int di, int dti)
	{
		int ti = getTI(di, dti);
		if (ti < 0)
			return -1;
		return Transfer.getRIEnd(ti);
	}

	// Route のインデックス。Route でなければ -1
	public static int getRouteIndex(int di, int dti, int tri)
	{
		int r = getRoute(di, dti, tri);
		// Values from 16384 upward are stations and negatives mark the end, so only 0..16383 is a
		// Route index.
		return (r >= 0 && r < 16384) ? r : -1;
	}

	// Route.m_sw 内の目標 (ty, tx) の位置。なければ -1
	public static int getRouteTYXAddress(int di, int dti, int tri)
	{
		int ri = getRouteIndex(di, dti, tri);
		return (ri < 0) ? -1 : ri * 5 + 2;
	}

	// 経路 tri を通るのにかかる時間 [カウント]。人は車 (Car.advance) と同じく1カウントに m_timesc*40 um 進む。
	// 経路 (Route) でなければ 0
	public static int getScheduledSpeedRoute(int di, int dti, int tri)
	{
		int ri = getRouteIndex(di, dti, tri);
		if (ri < 0)
			return 0;
		// The length in um is scaled by Map.m_ms and divided by the distance per count, rounding
		// down. For example, 12000 with m_timesc 10 (400 per count) gives 30, and very short
		// routes can give 0.
		long l = Sub.getLength_um(Route.m_sw[ri * 5], Route.m_sw[ri * 5 + 1], Route.m_sw[ri * 5 + 2], Route.m_sw[ri * 5 + 3]) * Map.m_ms;
		return (int)(l / (Traveler.m_timesc * 40L));
	}

	// [線路単位] 経路 tri を c カウント歩いた位置 (y, x)。経路のセルの角を結ぶ (駅の位置 Station.getRYX と同じ点)。
	// c は 0 から経路の時間までに収める。経路でなければ null
	public static float[] getRYXf(int di, int dti, int tri, int c)
	{
		int ri = getRouteIndex(di, dti, tri);
		if (ri < 0)
			return null;
		int sc = getScheduledSpeedRoute(di, dti, tri);
		// The fraction is clamped to 0..1. sc == 0 also pins it to the start, which avoids
		// dividing by zero. With sc = 30 and c = 15 it is 0.5.
		float f = (c <= 0 || sc == 0) ? 0f : (c >= sc) ? 1f : (float)c / sc;
		float[] r = new float[2];
		// Linear interpolation between the route's start and target cells, multiplied by Map.m_ms
		// to give rail units.
		r[0] = (Route.m_sw[ri * 5] + (Route.m_sw[ri * 5 + 2] - Route.m_sw[ri * 5]) * f) * Map.m_ms;
		r[1] = (Route.m_sw[ri * 5 + 1] + (Route.m_sw[ri * 5 + 3] - Route.m_sw[ri * 5 + 1]) * f) * Map.m_ms;
		return r;
	}

	public static int[] getRYX(int di, int dti, int tri, int c)
	{
		float[] f = getRYXf(di, dti, tri, c);
		if (f == null)
			return null;
		int[] r = new int[2];
		// The casts truncate toward zero.
		r[0] = (int)f[0];
		r[1] = (int)f[1];
		return r;
	}

	// getRYX を TUJLib.toLong にしたもの。経路でなければ -1
	public static long getRYXq(int di, int dti, int tri, int c)
	{
		int[] r = getRYX(di, dti, tri, c);
		return (r == null) ? -1L : TUJLib.toLong(r[0], r[1]);
	}

	// 経路欄の駅。駅でなければ -1
	public static int getStationIndex(int di, int dti, int tri)
	{
		int r = getRoute(di, dti, tri);
		return (r >= 16384) ? r - 16384 : -1;
	}

	// 乗り継ぎ dti のインデックス。なければ -1
	public static int getTI(int di, int dti)
	{
		if (isValid(di) == 0 || dti < 0 || dti >= 8)
			return -1;
		// The slot value itself can be -1 when the slot is past the last transfer.
		return m_swaC[di * 8 + dti];
	}

	// 最後の乗り継ぎのインデックス
	public static int getTIEnd(int di)
	{
		if (isValid(di) == 0)
			return -1;
		int r = -1;
		// The scan stops at the first negative slot, so it returns -1 when the first slot is
		// already empty.
		for (int k = 0; k < 8; k++)
		{
			if (m_swaC[di * 8 + k] < 0)
				break;
			r = m_swaC[di * 8 + k];
		}
		return r;
	}

	// 乗り継ぎの種類 @see Transfer.m_typ。なければ -1
	public static int getTransferTyp(int di, int dti)
	{
		int ti = getTI(di, dti);
		return (Transfer.isValid(ti) == 0) ? -1 : Transfer.m_typ[ti];
	}

	// 出発地・到着地のマップの種類
	public static int getTypeStart(int di)
	{
		return Map.getTyp(m_swaP[di * 4], m_swaP[di * 4 + 1]);
	}
	public static int getTypeEnd(int di)
	{
		return Map.getTyp(m_swaP[di * 4 + 2], m_swaP[di * 4 + 3]);
	}

	// 経路欄が終わったか
	public static byte isEndRoute(int di, int dti, int tri)
	{
		return (getRoute(di, dti, tri) < 0) ? (byte)1 : (byte)0;
	}

	// 乗り継ぎが終わったか
	public static byte isEndTransfer(int di, int dti)
	{
		return (getTI(di, dti) < 0) ? (byte)1 : (byte)0;
	}

	// 乗り継ぎ dti が列車か
	public static byte isTrain(int di, int dti)
	{
		return (getTransferTyp(di, dti) == 6) ? (byte)1 : (byte)0;
	}

	// 列車を使う行き先か
	public static byte isTrain(int di)
	{
		for (int k = 0; k < 8; k++)
			if (isTrain(di, k) != 0)
				return 1;
		return 0;
	}

	public static byte isValid(int di)
	{
		// A slot is free when its departure my is negative.
		return (di >= 0 && di < size() && m_swaP[di * 4] >= 0) ? (byte)1 : (byte)0;
	}

	// 読み込み後, ブロックの行き先の枠を作り直す (枠は保存しない)。行き先は出発地のブロックの,
	// 出発地が家なら Block.m_swaDH, でなければ m_swaDO の空いた最初の枠へ。空きがなければ入れない
	public static void renewBlockDestination()
	{
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
				continue;
			short[] a = (Map.isHouse(getTypeStart(i)) != 0) ? Block.m_swaDH : Block.m_swaDO;
			// Each block owns 8 slots starting at getBI * 8. Only slots holding -1 are filled, and
			// lower destination indices take earlier slots.
			int b = getBI(i, 0) * 8;
			for (int k = b; k < b + 8; k++)
			{
				if (a[k] == -1)
				{
					a[k] = (short)i;
					break;
				}
			}
		}
	}

	// まだ行き先に入っていない乗り継ぎを削除する
	public static void removeTransfer(int ti)
	{
		Transfer.remove(ti);
	}

	// 乗り継ぎの一覧のどれかを使う行き先を削除し, そのインデックスの一覧を返す
	public static int[] remove_Transfer(int[] ta)
	{
		int[] r = new int[0];
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
				continue;
			for (int k = 0; k < 8; k++)
			{
				int ti = m_swaC[i * 8 + k];
				if (ti < 0)
					break;
				int j;
				for (j = 0; j < ta.Length; j++)
					if (ta[j] == ti)
						break;
				// Once a destination matches, del also removes all of its transfers, and the break
				// leaves its remaining slots unchecked. Indices are collected in ascending order.
				if (j < ta.Length)
				{
					r = TUJLib.arrayadd(r, i);
					del(i);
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
		m_swaP = TUJLib.arrayresize(m_swaP, n * 4);
		m_swaC = TUJLib.arrayresize(m_swaC, n * 8);
		for (int k = o * 4; k < n * 4; k++)
			m_swaP[k] = -1;
		for (int k = o * 8; k < n * 8; k++)
			m_swaC[k] = -1;
		// m_swaT is assigned again so that it names the same array as m_swaC after the resize.
		m_swaT = m_swaC;
	}

	public static int size()
	{
		// The slot count comes from m_swaP alone, at 4 entries per slot.
		return (m_swaP == null) ? 0 : m_swaP.Length / 4;
	}
}
