
//──────────────────────────────────────

// 経路（直線区間）。5個のshortで1つ: from y, from x, to y, to x（マップセル）と 5番目の値
class Route : JObject
{
	// [ri*5+0] fy, [ri*5+1] fx, [ri*5+2] ty, [ri*5+3] tx, [ri*5+4] 5番目の値
	// fy が負なら空きスロット
	public static short[] m_sw = null;

	// 経路を追加。空きがあれば再利用。いっぱいなら -1
	public static int add(int fy, int fx, int ty, int tx)
	{
		int i;
		for (i = 0; i < size(); i++)
			if (isValid(i) == 0)
				break;

		// Transfer の経路欄では 16384 以上が駅を表すので, 経路インデックスはそれより小さい
		if (i >= 16384)
			return -1;

		if (i == size())
			resize(i + 1);

		m_sw[i * 5] = (short)fy;
		m_sw[i * 5 + 1] = (short)fx;
		m_sw[i * 5 + 2] = (short)ty;
		m_sw[i * 5 + 3] = (short)tx;
		m_sw[i * 5 + 4] = 0;
		return i;
	}

	public static int getFY(int ri) { return m_sw[ri * 5]; }
	public static int getFX(int ri) { return m_sw[ri * 5 + 1]; }
	// 進行方向の符号 (-1, 0, 1)
	public static int getVYS(int ri) { return TUJLib.getSign(m_sw[ri * 5 + 2] - m_sw[ri * 5]); }
	public static int getVXS(int ri) { return TUJLib.getSign(m_sw[ri * 5 + 3] - m_sw[ri * 5 + 1]); }

	public static byte isValid(int ri)
	{
		return (ri >= 0 && ri < size() && m_sw[ri * 5] >= 0) ? (byte)1 : (byte)0;
	}

	// 削除。スロットは add で再利用される
	public static void remove(int ri)
	{
		if (isValid(ri) == 0)
			return;
		for (int k = 0; k < 5; k++)
			m_sw[ri * 5 + k] = -1;
	}

	// 先頭 min(n, 旧サイズ) を残す。増えた分は空き(-1)
	public static void resize(int n)
	{
		int o = size();
		m_sw = TUJLib.arrayresize(m_sw, n * 5);
		for (int j = o * 5; j < n * 5; j++)
			m_sw[j] = -1;
	}

	public static int size()
	{
		return (m_sw == null) ? 0 : m_sw.Length / 5;
	}
}
