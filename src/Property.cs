//──────────────────────────────────────

// 持ち物 (自社の建物)。m_bi は Building の番号、空きは -1。
internal class Property : JObject
{
	public static short[] m_bi = new short[0];

	public static int size()
	{
		return m_bi.Length;
	}

	// 増えたところは -1
	public static void resize(int n)
	{
		// Slots from the old length up are new, so only they are set to -1.
		int o = (m_bi == null) ? 0 : m_bi.Length;
		m_bi = TUJLib.arrayresize(m_bi, n);
		for (int i = o; i < n; i++)
			m_bi[i] = -1;
	}

	// 建物 bi を加える。空きを使い、なければ1つ増やす。
	public static int add(int bi)
	{
		int i;
		// The first free slot is reused. If none is free, i equals size(), so the array grows by
		// one at the end.
		for (i = 0; i < size(); i++)
			if (m_bi[i] < 0)
				break;
		if (i == size())
			resize(i + 1);
		m_bi[i] = (short)bi;
		return i;
	}

	// 建物 bi を外す
	public static void remove(int bi)
	{
		// Every slot holding bi is cleared, duplicates too, and the array never shrinks.
		for (int i = size() - 1; i >= 0; i--)
			if (m_bi[i] == bi)
				m_bi[i] = -1;
	}
}
