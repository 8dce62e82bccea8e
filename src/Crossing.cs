//──────────────────────────────────────

// 交差点 (3方向以上につながる道のセル)。
// m_aNI[i*4+d4] は方向 d4 (Sub.getVY4/getVX4) へ道をたどった先の交差点の番号 (-1 はなし)、
// m_aNT[i*4+d4] はその道の長さ (セル数)。
internal class Crossing : JObject
{
	public static short[] m_my = new short[0];
	public static short[] m_mx = new short[0];
	/// <summary>
	/// Each crossing has 4 entries in m_aNI and m_aNT, one per direction d4, at index i*4+d4.
	/// </summary>
	public static short[] m_aNI = new short[0];
	public static short[] m_aNT = new short[0];

	public static void init(int n)
	{
		m_my = new short[0];
		m_mx = new short[0];
		m_aNI = new short[0];
		m_aNT = new short[0];
		resize(n);
	}

	public static int size()
	{
		return m_my.Length;
	}

	// 増えたところは位置 -1、つながり -1
	public static void resize(int n)
	{
		int o = size();
		m_my = TUJLib.arrayresize(m_my, n);
		m_mx = TUJLib.arrayresize(m_mx, n);
		m_aNI = TUJLib.arrayresize(m_aNI, n * 4);
		m_aNT = TUJLib.arrayresize(m_aNT, n * 4);
		for (int i = o; i < n; i++)
		{
			m_my[i] = -1;
			m_mx[i] = -1;
		}
		// New crossings start with no neighbour (-1) in every direction, so setRoadCrossingAll
		// leaves -1 wherever the road ends without reaching a crossing.
		for (int i = o * 4; i < n * 4; i++)
			m_aNI[i] = -1;
	}

	// セル (my,mx) の交差点の番号。なければ -1
	private static int searchIndex(int my, int mx)
	{
		for (int i = size() - 1; i >= 0; i--)
			if (m_my[i] == my && m_mx[i] == mx)
				return i;
		return -1;
	}

	// セル (my,mx) を交差点に加える (もうあればその番号)。つながりは setRoadCrossingAll で作る
	public static int add(int my, int mx)
	{
		int i = searchIndex(my, mx);
		if (i >= 0)
			return i;
		i = size();
		resize(i + 1);
		m_my[i] = (short)my;
		m_mx[i] = (short)mx;
		return i;
	}

	// セル (my,mx) から辺 d4 へ出て道をたどる。交差点、(ty,tx)、行き止まりで止まる。
	// 返り値 {止まったセル my, mx, 進んだセル数, 最後に進んだ向き}。道がなければ null
	private static int[] trace(int my, int mx, int d4, int ty, int tx)
	{
		int y = my, x = mx;
		// The step limit is the number of cells on the map, so a road loop that never meets a
		// crossing or the target still ends, with null.
		for (int n = 1; n <= Map.m_my * Map.m_mx; n++)
		{
			y += Sub.getVY4(d4);
			x += Sub.getVX4(d4);
			int b = Map.getRoadBit(y, x);
			if (b < 0)
				return null;
			// The walk also stops on returning to its start cell, which happens on a ring road.
			if ((y == ty && x == tx) || Map.isRoadCross(y, x) != 0 || (y == my && x == mx))
				return new int[] { y, x, n, d4 };
			// Map.getRoadTurn picks the direction to continue in from the cell's road bits and the
			// current direction; a negative result is a dead end.
			int d = Map.getRoadTurn(b, d4);
			if (d < 0)
				return new int[] { y, x, n, d4 };
			d4 = d;
		}
		return null;
	}

	// 地図の道からすべての交差点とつながりを作り直す
	public static void setRoadCrossingAll()
	{
		// Everything is rebuilt from scratch: every road crossing cell on the map is added first,
		// and then its neighbours are traced.
		init(0);
		int my, mx, i, d;
		for (my = 0; my < Map.m_my; my++)
			for (mx = 0; mx < Map.m_mx; mx++)
				if (Map.isRoadCross(my, mx) != 0)
					add(my, mx);
		for (i = size() - 1; i >= 0; i--)
		{
			int b = Map.getRoadBit(m_my[i], m_mx[i]);
			for (d = 0; d < 4; d++)
			{
				// Bit d of the road bits means the road leaves this cell on side d; the other
				// sides are not traced.
				if ((b >> d & 1) == 0)
					continue;
				int[] e = trace(m_my[i], m_mx[i], d, -1, -1);
				// Roads ending in a dead end, or returning to a cell that is not a crossing, are
				// not recorded.
				if (e == null || Map.isRoadCross(e[0], e[1]) == 0)
					continue;
				m_aNI[i * 4 + d] = (short)searchIndex(e[0], e[1]);
				m_aNT[i * 4 + d] = (short)e[2];
			}
		}
	}

	// 道 (my,mx) から (ty,tx) へ道をたどって着く向きへ出る次の位置 (TUJLib.toLong(ry,rx))。
	// (ty,tx) は次の交差点か、交差点の隣。交差点を越えた先には着かない。(my,mx) が (ty,tx) なら -1
	public static long getRoadNextRYX(int my, int mx, int ty, int tx)
	{
		if (my == ty && mx == tx)
			return -1;
		for (int d = 0; d < 4; d++)
		{
			int[] e = trace(my, mx, d, ty, tx);
			// Each side is tried, and the first whose trace stops exactly on (ty,tx) gives the
			// edge point of (my,mx) on that side.
			if (e != null && e[0] == ty && e[1] == tx)
				return Map.getEdgeRYX(my, mx, d);
		}
		return -1;
	}

	// 道 (fy,fx) から道 (ty,tx) まで通る交差点 (道の長さが一番短いもの)。
	// [0] は (fy,fx) から最初の交差点へ出る向き、[1]..[Length-2] が交差点の番号、
	// 最後は最後の交差点から (ty,tx) へ出る向き。着けなければ null
	public static int[] getViaList(int fy, int fx, int ty, int tx)
	{
		int n = size();
		if (n == 0)
			return null;
		int[] len = new int[n];			// 最初からの長さ
		int[] prev = new int[n];		// 一つ前の交差点 (-1 は最初)
		int[] first = new int[n];		// (fy,fx) から出る向き
		byte[] done = new byte[n];
		int i, d;
		for (i = 0; i < n; i++)
		{
			len[i] = int.MaxValue;
			prev[i] = -1;
		}
		// 最初の交差点: (fy,fx) が交差点ならそこ、でなければ両方向にたどった先
		i = searchIndex(fy, fx);
		if (i >= 0)
		{
			len[i] = 0;
			first[i] = 0;
		}
		else
		{
			for (d = 0; d < 4; d++)
			{
				int[] e = trace(fy, fx, d, -1, -1);
				// If several sides reach the same crossing, the shortest one is kept, along with
				// the side it starts from.
				if (e == null || (i = searchIndex(e[0], e[1])) < 0 || e[2] >= len[i])
					continue;
				len[i] = e[2];
				first[i] = d;
			}
		}
		// 最後の交差点: (ty,tx) が交差点ならそこ、でなければ (ty,tx) から両方向にたどった先
		int[] lastDir = new int[n];
		int[] lastLen = new int[n];
		for (i = 0; i < n; i++)
			lastLen[i] = -1;
		i = searchIndex(ty, tx);
		if (i >= 0)
		{
			lastLen[i] = 0;
			int b = Map.getRoadBit(ty, tx);
			// The first road side among 0..2 is taken, or 3 if none of them has a road.
			for (d = 0; d < 3 && (b >> d & 1) == 0; d++)
				;
			lastDir[i] = d;
		}
		else
		{
			for (d = 0; d < 4; d++)
			{
				int[] e = trace(ty, tx, d, -1, -1);
				if (e == null || (i = searchIndex(e[0], e[1])) < 0)
					continue;
				if (lastLen[i] < 0 || e[2] < lastLen[i])
				{
					lastLen[i] = e[2];
					// The trace from the target reached the crossing going in direction e[3], so
					// the way back out to the target is the opposite side: (e[3] + 2) & 3. For
					// example, 1 becomes 3.
					lastDir[i] = (e[3] + 2) & 3;
				}
			}
		}
		// 交差点の間をダイクストラ法で
		int best = -1;
		for (;;)
		{
			// Each round takes the unfinished crossing with the smallest known length, checking
			// all n, so the search takes time in proportion to n².
			int c = -1;
			for (i = 0; i < n; i++)
				if (done[i] == 0 && len[i] != int.MaxValue && (c < 0 || len[i] < len[c]))
					c = i;
			if (c < 0)
				break;
			done[c] = 1;
			// best is the settled crossing with the smallest total length: distance from the start
			// plus length of the road to the target.
			if (lastLen[c] >= 0 && (best < 0 || len[c] + lastLen[c] < len[best] + lastLen[best]))
				best = c;
			for (d = 0; d < 4; d++)
			{
				int j = m_aNI[c * 4 + d];
				if (j < 0 || done[j] != 0 || len[c] + m_aNT[c * 4 + d] >= len[j])
					continue;
				len[j] = len[c] + m_aNT[c * 4 + d];
				prev[j] = c;
				// A crossing reached through c inherits c's starting side, so r[0] always
				// describes the first step from (fy,fx).
				first[j] = first[c];
			}
		}
		if (best < 0)
			return null;
		int m = 0;
		// The prev chain is counted first so that the result can be sized. For a chain 4 → 7 (best
		// = 7), m = 2 and r = {first, 4, 7, lastDir}.
		for (i = best; i >= 0; i = prev[i])
			m++;
		int[] r = new int[m + 2];
		r[0] = first[best];
		r[m + 1] = lastDir[best];
		for (i = best; i >= 0; i = prev[i])
			r[m--] = i;
		return r;
	}
}
