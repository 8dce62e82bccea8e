using System;

//──────────────────────────────────────

// 共通の値と計算
internal class Sub : JObject
{
	// MainCanvas の配列 (Sub.create で渡される。同じ配列を指す)
	public static sbyte[] s_sba;
	public static short[] s_swa;
	public static int[] s_sdwa;
	public static long[] s_la;			// s_la[0] は経過カウント (60 で1秒)

	public static int s_iMY;			// 地図のセル数 y
	public static int s_iMX;			// 地図のセル数 x
	public static int m_iBY;			// ブロック数 y
	public static int m_iBX;			// ブロック数 x

	public static sbyte s_sbDiaUnit;	// ダイヤ1マスの分
	public static sbyte s_sbDiaLines;	// ダイヤの行数

	private static Random s_rnd = new Random();

	public static void create(sbyte[] sba, short[] swa, int[] sdwa, long[] la)
	{
		s_sba = sba;
		s_swa = swa;
		s_sdwa = sdwa;
		s_la = la;
	}

	// 地図の大きさ my × mx セル (ms は m_swa[6]、lv は m_sba[17])。ブロック数は端数を切り上げる。
	public static void init(int my, int mx, int ms, int lv)
	{
		s_iMY = my;
		s_iMX = mx;
		m_iBY = (my + Map.m_bms - 1) / Map.m_bms;
		m_iBX = (mx + Map.m_bms - 1) / Map.m_bms;
	}

	// 方向 d4: 0 +x, 1 +y, 2 -x, 3 -y (道路の種類のビット 1,2,4,8 と同じ順)
	public static int getVY4(int d4)
	{
		switch (d4 & 3)
		{
			case 1: return 1;
			case 3: return -1;
		}
		return 0;
	}
	public static int getVX4(int d4)
	{
		switch (d4 & 3)
		{
			case 0: return 1;
			case 2: return -1;
		}
		return 0;
	}

	// 2 の n 乗 (n は負でもよい)
	public static float pow_2f(int n)
	{
		return (float)Math.Pow(2.0, n);
	}

	// 0..n-1 を並べ替えた配列
	public static int[] RND_getAry(int n)
	{
		int[] a = new int[n];
		int i;
		for (i = 0; i < n; i++)
			a[i] = i;
		for (i = n - 1; i > 0; i--)
		{
			int j = s_rnd.Next(i + 1);
			int t = a[i];
			a[i] = a[j];
			a[j] = t;
		}
		return a;
	}

	// 細単位 (ry,rx) のセル {my, mx}
	public static int[] RtoM(int ry, int rx)
	{
		int[] r = new int[2];
		r[0] = ry / Map.m_ms;
		r[1] = rx / Map.m_ms;
		return r;
	}

	//──────────────── ダイヤ
	// 1日のマス数
	public static int getDiaCount()
	{
		return 24 * 60 / s_sbDiaUnit;
	}
	// 1行のマス数 (行数 s_sbDiaLines で1日を割る。端数は切り上げ)
	public static int getDiaColumn()
	{
		int l = s_sbDiaLines;
		if (l < 1)
			return getDiaCount();
		return (getDiaCount() + l - 1) / l;
	}
	// 今のマス。s_la[0] は 60 カウントで1秒 (1分 3600、1日 5184000)
	public static int getDiaIndex()
	{
		long m = (s_la[0] / 3600L) % (24L * 60L);
		return (int)(m / s_sbDiaUnit);
	}
	// マス i の始まりの時・分
	public static int getDiaHour(int i)
	{
		return i * s_sbDiaUnit / 60;
	}
	public static int getDiaMinutes(int i)
	{
		return i * s_sbDiaUnit % 60;
	}

	//──────────────── 長さ・メッシュ
	// [um] (fy,fx) から (ty,tx) までの長さ。細単位は 1m なので 1000000 倍
	public static long getLength_um(int fy, int fx, int ty, int tx)
	{
		double y = ty - fy;
		double x = tx - fx;
		return (long)(Math.Sqrt(y * y + x * x) * 1000000.0);
	}

	// (fz,fy,fx)-(tz,ty,tx) を1メッシュ (Map.m_ms) 以下の等しい長さに分けた点 z,y,x の並び (両端を含む)
	public static int[] divisionMesh(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int l = Math.Max(Math.Abs(ty - fy), Math.Abs(tx - fx));
		int n = (l + Map.m_ms - 1) / Map.m_ms;
		if (n < 1)
			n = 1;
		int[] r = new int[(n + 1) * 3];
		for (int i = 0; i <= n; i++)
		{
			r[i * 3] = fz + (tz - fz) * i / n;
			r[i * 3 + 1] = fy + (ty - fy) * i / n;
			r[i * 3 + 2] = fx + (tx - fx) * i / n;
		}
		return r;
	}

	// 線路 (fy,fx)-(ty,tx) (細単位) から w 以内にかかるメッシュの my,mx の並び (重なりなし)
	public static int[] getUseMeshRail(int fy, int fx, int ty, int tx, int w)
	{
		int[] r = new int[0];
		int l = Math.Max(Math.Abs(ty - fy), Math.Abs(tx - fx));
		int n = l / (w + 1) + 1;
		for (int i = 0; i <= n; i++)
		{
			int ry = fy + (ty - fy) * i / n;
			int rx = fx + (tx - fx) * i / n;
			for (int my = (ry - w) / Map.m_ms; my <= (ry + w) / Map.m_ms; my++)
				for (int mx = (rx - w) / Map.m_ms; mx <= (rx + w) / Map.m_ms; mx++)
					if (Map.isMYX(my, mx) != 0 && TUJLib.searchIndex2(r, my, mx) < 0)
						r = TUJLib.arrayadd(r, my, mx);
		}
		return r;
	}

	// セル (y,x) から (w,v) へ引いた線が通るセルの my,mx の並び。前後左右につながる (道がつながるように)
	public static int[] getUseMeshLine_m(int y, int x, int w, int v)
	{
		int ly = Math.Abs(w - y);
		int lx = Math.Abs(v - x);
		int[] r = new int[(ly + lx + 1) * 2];
		int a = 0, b = 0;
		for (int i = 0; ; i++)
		{
			r[i * 2] = y + (w - y < 0 ? -a : a);
			r[i * 2 + 1] = x + (v - x < 0 ? -b : b);
			if (a == ly && b == lx)
				break;
			// 理想の線に近いほうへ1つ進む
			if (b == lx || (a < ly && (2 * a + 1) * lx < (2 * b + 1) * ly))
				a++;
			else
				b++;
		}
		return r;
	}
}
