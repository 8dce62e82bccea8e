//──────────────────────────────────────

// ブロック (Map.m_bms × Map.m_bms セル)。添字 bi = by*Sub.m_iBX+bx。
internal class Block : JObject
{
	// 保存するもの (Block-m_sbC / m_swC / m_swLVC)
	public static sbyte[] m_sbC = new sbyte[0];	// 今の行き先の枠: 家から bit0-2、会社から bit3-5
	public static short[] m_swC = new short[0];
	public static short[] m_swLVC = new short[0];	// 地価の値 (MainCanvas.setMapVal_byx の v、ビットは orLandValue)

	// 行き先 (Destination の番号)。1ブロック8つ、bi*8+i。空きは -1、-2 以下は作りそこねた後の待ち。
	// 枠 i の種類 (departH/departO): 0 公園, 1 店, 3 家どうし (会社からは会社どうし), 2・4..7 通勤。
	// 読み込み後は Destination.renewBlockDestination で作る
	public static short[] m_swaDH = new short[0];	// 家から
	public static short[] m_swaDO = new short[0];	// 会社から

	// 家・会社の点 (建物の段階の和)。保存しない (読み込み後 addBlockP で作る)
	public static short[] m_swaHP = new short[0];
	public static short[] m_swaOP = new short[0];

	/// <summary>
	/// The block count is the length of m_swLVC; all the per-block arrays are given the same length
	/// n in init.
	/// </summary>
	public static int size()
	{
		return m_swLVC.Length;
	}

	// n ブロックで作り直す
	public static void init(int n)
	{
		m_sbC = new sbyte[n];
		m_swC = new short[n];
		m_swLVC = new short[n];
		m_swaDH = new short[n * 8];
		m_swaDO = new short[n * 8];
		// Every destination slot starts free (-1). 0 would be a real Destination number.
		for (int i = n * 8 - 1; i >= 0; i--)
		{
			m_swaDH[i] = -1;
			m_swaDO[i] = -1;
		}
		m_swaHP = new short[n];
		m_swaOP = new short[n];
	}

	private static int toBI(int by, int bx)
	{
		// Cells outside the Sub.m_iBY × Sub.m_iBX grid, and block numbers past the arrays, give
		// -1, so addHP and addOP then do nothing.
		if (by < 0 || by >= Sub.m_iBY || bx < 0 || bx >= Sub.m_iBX)
			return -1;
		int bi = by * Sub.m_iBX + bx;
		return (bi < m_swaHP.Length) ? bi : -1;
	}

	public static void addHP(int by, int bx, int v)
	{
		int bi = toBI(by, bx);
		if (bi >= 0)
			m_swaHP[bi] = (short)(m_swaHP[bi] + v);
	}
	public static void addOP(int by, int bx, int v)
	{
		int bi = toBI(by, bx);
		if (bi >= 0)
			m_swaOP[bi] = (short)(m_swaOP[bi] + v);
	}

	public static void setLandValue(int bi, int v)
	{
		m_swLVC[bi] = (short)v;
	}
	public static void orLandValue(int bi, int v)
	{
		m_swLVC[bi] = (short)(m_swLVC[bi] | v);
	}

	// 行き先 di をすべてのブロックから外す
	public static void delDestination(int di)
	{
		for (int i = m_swaDH.Length - 1; i >= 0; i--)
			if (m_swaDH[i] == di)
				m_swaDH[i] = -1;
		for (int i = m_swaDO.Length - 1; i >= 0; i--)
			if (m_swaDO[i] == di)
				m_swaDO[i] = -1;
	}
	// 行き先 di をブロック bi から外す
	public static void delDestination(int bi, int di)
	{
		for (int i = 0; i < 8; i++)
		{
			if (m_swaDH[bi * 8 + i] == di)
				m_swaDH[bi * 8 + i] = -1;
			if (m_swaDO[bi * 8 + i] == di)
				m_swaDO[bi * 8 + i] = -1;
		}
	}

	// ブロック bi の今の枠の行き先 (k 0:家から 1:会社から)
	public static int getDestination(int bi, int k)
	{
		if (k == 0)
			return m_swaDH[bi * 8 + getDestinationIdxH(bi)];
		return m_swaDO[bi * 8 + getDestinationIdxO(bi)];
	}

	// 家から出るとき: 次の枠へ進み、その行き先を返す。-1 はなし、-2 以下は待ち
	public static int getDestinationH(int bi)
	{
		// Only bits 0-2 are stepped, wrapping 7 to 0, and bits 3-5 are kept. For example, 0x0F
		// (home slot 7, office slot 1) becomes 0x08 (home slot 0, office slot 1).
		m_sbC[bi] = (sbyte)((m_sbC[bi] & 0x38) | ((m_sbC[bi] + 1) & 7));
		return m_swaDH[bi * 8 + getDestinationIdxH(bi)];
	}
	// 今の枠に入れる
	public static void setDestinationH(int bi, int v)
	{
		m_swaDH[bi * 8 + getDestinationIdxH(bi)] = (short)v;
	}
	// 今の枠の番号
	public static int getDestinationIdxH(int bi)
	{
		return m_sbC[bi] & 7;
	}
	public static int getDestinationO(int bi)
	{
		// Only bits 3-5 are stepped, and the low bits are kept. For example, 0x3A (office slot 7,
		// home slot 2) plus 8 is 0x42; masked with 0x38 that is 0, so the result is 0x02.
		m_sbC[bi] = (sbyte)((m_sbC[bi] & 7) | ((m_sbC[bi] + 8) & 0x38));
		return m_swaDO[bi * 8 + getDestinationIdxO(bi)];
	}
	public static void setDestinationO(int bi, int v)
	{
		m_swaDO[bi * 8 + getDestinationIdxO(bi)] = (short)v;
	}
	public static int getDestinationIdxO(int bi)
	{
		return (m_sbC[bi] >> 3) & 7;
	}

	// 家のブロックか (家の点が会社の点より多い)
	public static byte isHouse(int bi)
	{
		return (m_swaHP[bi] > m_swaOP[bi]) ? (byte)1 : (byte)0;
	}

	// 家・会社から出る人の行き先の過不足: 行き先のある枠 +1、作りそこねて待ちの枠 -1。
	// 負なら出かけられない人が多い (renewPassenger がその建物を空き地に戻す)
	public static int getHIn(int by, int bx)
	{
		return countIn(m_swaDH, by * Sub.m_iBX + bx);
	}
	public static int getOIn(int by, int bx)
	{
		return countIn(m_swaDO, by * Sub.m_iBX + bx);
	}
	private static int countIn(short[] a, int bi)
	{
		int n = 0;
		// The 8 slots of block bi are counted. For example, slots {5, -1, -3, 0, -1, -1, -1, -1}
		// give +1 -1 +1 = 1. A free slot (-1) adds nothing.
		for (int i = bi * 8 + 7; i >= bi * 8; i--)
		{
			if (a[i] >= 0)
				n++;
			else if (a[i] < -1)
				n--;
		}
		return n;
	}

	// 毎回の戻し (renewPassenger の最初): なくなった行き先、別のブロックから出る行き先に変わった枠を空きに戻す
	public static void restore()
	{
		for (int i = m_swaDH.Length - 1; i >= 0; i--)
		{
			// A slot is freed when Destination.getBI for its destination is not the slot's own
			// block (i / 8).
			if (m_swaDH[i] >= 0 && Destination.getBI(m_swaDH[i], 0) != i / 8)
				m_swaDH[i] = -1;
			if (m_swaDO[i] >= 0 && Destination.getBI(m_swaDO[i], 0) != i / 8)
				m_swaDO[i] = -1;
		}
	}
}
