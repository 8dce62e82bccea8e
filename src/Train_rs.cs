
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
		int o = size();
		m_ac = TUJLib.arrayresize(m_ac, n * 2);
		m_ari = TUJLib.arrayresize(m_ari, n * 2);
		m_arp = TUJLib.arrayresize(m_arp, n * 2);
		m_gym = TUJLib.arrayresize(m_gym, n);
		m_az = TUJLib.arrayresize(m_az, n * 2);
		m_ay = TUJLib.arrayresize(m_ay, n * 2);
		m_ax = TUJLib.arrayresize(m_ax, n * 2);
		// つながりは「なし」、空き（m_gym が負）で始める
		for (int k = o; k < n; k++)
		{
			m_ac[k * 2] = -1;
			m_ac[k * 2 + 1] = -1;
			m_gym[k] = -1;
		}
	}

	public static int size()
	{
		return (m_gym == null) ? 0 : m_gym.Length;
	}
}
