using System;

//──────────────────────────────────────

// 交差点 (3方向以上につながる道のセル)。
// m_aNI[i*4+d4] は方向 d4 (Sub.getVY4/getVX4) の先の交差点の番号 (-1 はなし)、m_aNT[i*4+d4] はその道の値。
internal class Crossing : JObject
{
	public static short[] m_my = new short[0];
	public static short[] m_mx = new short[0];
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
		short[] my = new short[n];
		short[] mx = new short[n];
		short[] ni = new short[n * 4];
		short[] nt = new short[n * 4];
		int l = (n < size()) ? n : size();
		int i;
		for (i = 0; i < n; i++)
		{
			my[i] = (i < l) ? m_my[i] : (short)-1;
			mx[i] = (i < l) ? m_mx[i] : (short)-1;
		}
		for (i = 0; i < n * 4; i++)
		{
			ni[i] = (i < l * 4) ? m_aNI[i] : (short)-1;
			nt[i] = (i < l * 4) ? m_aNT[i] : (short)0;
		}
		m_my = my;
		m_mx = mx;
		m_aNI = ni;
		m_aNT = nt;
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

	// 地図の道からすべての交差点とつながりを作り直す
	public static void setRoadCrossingAll()
	{
		throw new NotImplementedException();
	}

	// 交差点 (my,mx) から (ty,tx) の向きへ出る次の位置 (TUJLib.toLong(ry,rx))。出られなければ -1
	public static long getRoadNextRYX(int my, int mx, int ty, int tx)
	{
		throw new NotImplementedException();
	}

	// 道 (fy,fx) から道 (ty,tx) まで通る交差点。[1]..[Length-2] が交差点の番号、最後が最後の方向。なければ null
	public static int[] getViaList(int fy, int fx, int ty, int tx)
	{
		throw new NotImplementedException();
	}
}
