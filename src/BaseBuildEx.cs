//──────────────────────────────────────

// 種類だけで決まる地図の物 (田んぼ 5、林 6 など)。セルごとに作る。
internal class BaseBuildEx : BaseBuild
{

	public BaseBuildEx(int my, int mx)
	{
		m_my = (short)my;
		m_mx = (short)mx;
	}

	// セルの中心
	// 向きは持たない
	public override int getAngle()
	{
		return 0;
	}

	// 3Dブロック (by,bx) (1辺 bs 細単位) に中心があるセルのうち、種類 typ のもの。
	// ex は除くセル (my,mx の並び)。null なら除かない。
	public static Vector getListBYX(int by, int bx, int bs, int[] ex, int typ)
	{
		Vector v = new Vector();
		int ry0 = by * bs;
		int rx0 = bx * bs;
		for (int my = ry0 / Map.m_ms; my * Map.m_ms < ry0 + bs; my++)
		{
			int ry = my * Map.m_ms + Map.m_ms / 2;
			if (ry < ry0 || ry >= ry0 + bs)
				continue;
			for (int mx = rx0 / Map.m_ms; mx * Map.m_ms < rx0 + bs; mx++)
			{
				int rx = mx * Map.m_ms + Map.m_ms / 2;
				if (rx < rx0 || rx >= rx0 + bs)
					continue;
				if (Map.getTyp(my, mx) != typ)
					continue;
				if (isExclusion(ex, my, mx) != 0)
					continue;
				v.addElement(new BaseBuildEx(my, mx));
			}
		}
		return v;
	}

	// (my,mx) が ex (my,mx の並び) にあるか
	public static byte isExclusion(int[] ex, int my, int mx)
	{
		if (ex == null)
			return 0;
		for (int i = ex.Length - 2; i >= 0; i -= 2)
		{
			if (ex[i] == my && ex[i + 1] == mx)
				return 1;
		}
		return 0;
	}
}
