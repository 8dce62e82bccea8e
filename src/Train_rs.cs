
//──────────────────────────────────────

// 車両1両ごとのレール上の位置。配列は1両につき前後2個ずつ（m_gym だけ1個）。[tsi*2] が前、[tsi*2+1] が後ろの台車
class Train_rs : JObject
{
	public static short[] m_ac = null;		// [tsi*2] 前の車両, [tsi*2+1] 次の車両。-1 はなし
	public static int[] m_ari = null;		// [tsi*2] 前後の台車がいるレール（進む向き。Rail.MASK が番号, Rail.DIR が向き）。未配置は -1
	public static int[] m_arp = null;		// [tsi*2] レール上の位置（向きの始点から [cm]）
	public static short[] m_gym = null;		// 買った年月 @see MainCanvas.getYM。負なら空き
	public static int[] m_az = null;		// [tsi*2] 前後の台車の座標（線路単位 1m）
	public static int[] m_ay = null;
	public static int[] m_ax = null;

	// 先頭 min(n, 旧サイズ) を残す
	public static void resize(int n)
	{
		int j = 0;
		if (m_gym != null)
			j = (n < m_gym.Length) ? n : m_gym.Length;

		short[] nac = new short[n * 2];
		int[] nari = new int[n * 2];
		int[] narp = new int[n * 2];
		short[] ngym = new short[n];
		int[] naz = new int[n * 2];
		int[] nay = new int[n * 2];
		int[] nax = new int[n * 2];
		if (j > 0)
		{
			JSystem.arraycopy(m_ac, 0, nac, 0, j * 2);
			JSystem.arraycopy(m_ari, 0, nari, 0, j * 2);
			JSystem.arraycopy(m_arp, 0, narp, 0, j * 2);
			JSystem.arraycopy(m_gym, 0, ngym, 0, j);
			JSystem.arraycopy(m_az, 0, naz, 0, j * 2);
			JSystem.arraycopy(m_ay, 0, nay, 0, j * 2);
			JSystem.arraycopy(m_ax, 0, nax, 0, j * 2);
		}
		// つながりは「なし」、空き（m_gym が負）で始める
		for (int k = j; k < n; k++)
		{
			nac[k * 2] = -1;
			nac[k * 2 + 1] = -1;
			ngym[k] = -1;
		}
		m_ac = nac;
		m_ari = nari;
		m_arp = narp;
		m_gym = ngym;
		m_az = naz;
		m_ay = nay;
		m_ax = nax;
	}

	public static int size()
	{
		return (m_gym == null) ? 0 : m_gym.Length;
	}
}
