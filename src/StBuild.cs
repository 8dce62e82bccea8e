//──────────────────────────────────────

// 駅舎（マス (m_my,m_mx) に建ち、駅 m_st に属する）
class StBuild : BaseBuild
{
	/// <summary>
	/// A slot counts as free if it is null, which is how resize grows the array, or if it holds an
	/// entry with negative m_st.
	/// </summary>
	public static StBuild[] obj = null;

	public short m_st;						// 駅 @see Station。負なら無効（空き）
	public short m_gym;						// 建設年月 @see MainCanvas.getYM

	public StBuild(int my, int mx, int st, int gym)
	{
		m_my = (short)my;
		m_mx = (short)mx;
		m_st = (short)st;
		m_gym = (short)gym;
	}
	public StBuild()
	{
	}

	public static int size()
	{
		return (obj == null) ? 0 : obj.Length;
	}

	public static void resize(int n)
	{
		// The first min(n, old size) references are copied. Growing leaves the new slots null.
		StBuild[] new_obj = new StBuild[n];
		if (n > 0 && obj != null)
			JSystem.arraycopy(obj, 0, new_obj, 0, (n < obj.Length) ? n : obj.Length);
		obj = new_obj;
	}

	public static byte isValid(int i)
	{
		// Combines the range check, the null check and the entry's own m_st check.
		return (i >= 0 && i < size() && obj[i] != null && obj[i].isValid() != 0) ? (byte)1 : (byte)0;
	}
	public byte isValid()
	{
		return (m_st < 0) ? (byte)0 : (byte)1;
	}

	// 有効な駅舎の数
	public static int count()
	{
		int cnt = 0;
		for (int i = size() - 1; i >= 0; i--)
			if (isValid(i) != 0)
				cnt++;
		return cnt;
	}

	// 駅舎1つの建設費
	public static long getCost()
	{
		return 100000L;
	}

	// ブロック (by,bx) から bs ブロック分の駅舎（3D 表示用）
	public static Vector getListBYX(int by, int bx, int bs, int[] exclusion)
	{
		Vector v = new Vector();
		// The block covers getRCY/getRCX values from ry0 to ry0+bs-1. For example, by 2 with bs 8
		// covers rows 16..23.
		int ry0 = by * bs;
		int rx0 = bx * bs;
		for (int i = 0; i < size(); i++)
		{
			if (isValid(i) == 0)
				continue;
			StBuild b = obj[i];
			int ry = b.getRCY();
			int rx = b.getRCX();
			if (ry < ry0 || ry >= ry0 + bs || rx < rx0 || rx >= rx0 + bs)
				continue;
			// Entries whose cell appears in exclusion are skipped even when inside the block.
			if (BaseBuildEx.isExclusion(exclusion, b.m_my, b.m_mx) != 0)
				continue;
			v.addElement(b);
		}
		return v;
	}

	// 駅舎は向きを持たない（模型は四方とも同じ壁）ので 0
	public override int getAngle()
	{
		return 0;
	}

	/// <summary>
	/// Loading order is setAry first, then the setAry_* calls. This gives every slot an object so
	/// those calls can write fields. Each src must not be longer than size.
	/// </summary>
	public static void setAry(int size)
	{
		resize(size);
		for (int i = 0; i < size; i++)
			obj[i] = new StBuild();
	}
	public static void setAry_st(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_st = src[i];
	}
	public static void setAry_my(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_my = src[i];
	}
	public static void setAry_mx(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_mx = src[i];
	}
	public static void setAry_gym(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_gym = src[i];
	}
	// 書き出し。空きスロット (null) は st -1 (無効)
	public static short[] getAry_st()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (short)-1 : obj[i].m_st;
		return r;
	}
	public static short[] getAry_my()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (short)0 : obj[i].m_my;
		return r;
	}
	public static short[] getAry_mx()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (short)0 : obj[i].m_mx;
		return r;
	}
	public static short[] getAry_gym()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (short)0 : obj[i].m_gym;
		return r;
	}
}
