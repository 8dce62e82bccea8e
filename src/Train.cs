
//──────────────────────────────────────

// 列車
// 車両のつながり(m_rc, m_rs)はインスタンス obj[]、他は列車ごとの静的配列
class Train : JObject
{
	public static Train[] obj = null;
	public static int m_max = 0;			// 最大数（列車番号は 0〜m_max-1）
	public static int m_diamax = 0;			// 1列車あたりのダイヤの数

	public sbyte m_rc;						// 両数。0 なら空きスロット
	public short m_rs;						// 先頭車両 @see Train_rs。-1 なら未配置

	public static short[] m_n = null;		// 列車番号
	public static short[] m_re = null;		// 最後の車両 @see Train_rs
	public static short[] m_NF = null;		// いまの編成(Form)。負なら編成にいない
	public static int[] m_NP = null;
	public static short[] m_di = null;
	public static int[] m_SP = null;		// 速度。負は停車の残りカウント
	public static sbyte[] m_ac = null;		// 加速の段階。4 定速, 5 減速
	public static long[] m_lLastMS = null;
	public static sbyte[] m_Typ = null;		// 種類 @see TrainSpec
	public static int[] m_Clr = null;		// 色
	public static sbyte[] m_Signal = null;
	public static long[] m_IncomeD = null;	// 収入 日
	public static long[] m_IncomeM = null;	// 収入 月
	public static long[] m_IncomeY = null;	// 収入 年
	public static short[] m_DiaIdx = null;	// いまのダイヤ
	public static short[] m_aDiaFo = null;	// [ti*m_diamax] ダイヤの編成
	public static int[] m_aDiaAr = null;	// [ti*m_diamax] ダイヤの到着
	public static int[] m_aDiaLe = null;	// [ti*m_diamax] ダイヤの出発
	public static sbyte[] m_sName = null;	// [ti*18] 名前

	public static int[] m_iPassenger = null;	// 乗っている人数（セーブしない）
	public static int[] m_iNextCount = null;	// 次の出来事までのカウント（セーブしない）
	public static int[][] m_ia2AS4 = null;		// 車両ごとの画面上の多角形 @see Train_rs

	public Train()
	{
		m_rc = 0;
		m_rs = -1;
	}

	// 列車を買う
	public static int add(int num, int typ, int com, int ym)
	{
		throw new System.NotImplementedException();
	}

	// 乗客を n 人増やす（負なら降りる）。乗れた人数を返す。満員なら 0
	public static int addPassenger(int ti, int n)
	{
		if (n <= 0)
		{
			m_iPassenger[ti] += n;
			return n;
		}
		int p = TrainSpec.s_o[m_Typ[ti]].m_capacity * obj[ti].m_rc - m_iPassenger[ti];
		if (p < 0)
			p = 0;
		if (p > n)
			p = n;
		m_iPassenger[ti] += p;
		return p;
	}

	// 距離 len だけ進める。停車などの出来事があれば 0 以外
	public static byte advance(int ti, int len)
	{
		throw new System.NotImplementedException();
	}

	public static void clearPassenger()
	{
		if (m_iPassenger == null || m_iPassenger.Length != size())
			m_iPassenger = new int[size()];
		for (int i = 0; i < m_iPassenger.Length; i++)
			m_iPassenger[i] = 0;
	}

	// 車両 a の画面上の多角形を消す
	public static void eraseAS4(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		if (t >= 0 && m_ia2AS4 != null && t < m_ia2AS4.Length)
			m_ia2AS4[t] = null;
	}

	// 車両 a の画面上の多角形を覚える
	public static void setAS4(int ti, int a, int[] pia)
	{
		int t = getRSIndex(ti, a);
		if (t < 0)
			return;
		if (m_ia2AS4 == null || t >= m_ia2AS4.Length)
		{
			int[][] n = new int[Train_rs.size()][];
			if (m_ia2AS4 != null)
				JSystem.arraycopy(m_ia2AS4, 0, n, 0, (m_ia2AS4.Length < n.Length) ? m_ia2AS4.Length : n.Length);
			m_ia2AS4 = n;
		}
		m_ia2AS4[t] = pia;
	}

	public static int getAcceleration(int ti)
	{
		return TrainSpec.s_o[m_Typ[ti]].m_accel;
	}

	public static int getBreaking(int ti)
	{
		return TrainSpec.s_o[m_Typ[ti]].m_brake;
	}

	// いちばん大きい列車番号。列車がなければ -1
	public static int getMaxNo()
	{
		int r = -1;
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && m_n[i] > r)
				r = m_n[i];
		return r;
	}

	// 種類の最高速度 [km/h]
	public static int getMaxSP_km(int ti)
	{
		return TrainSpec.s_o[m_Typ[ti]].m_speed;
	}

	// いまの制限速度（m_SP の単位）
	public static int getMaxSP_um(int ti)
	{
		throw new System.NotImplementedException();
	}

	// 列車番号 no の名前（len 文字まで）。なければ空
	public static string getNameFromNo(int no, int len)
	{
		int i = toIndex(no);
		if (i < 0)
			return "";
		int n;
		for (n = 0; n < 18; n++)
			if (m_sName[i * 18 + n] == 0)
				break;
		string s = new J_String(m_sName, i * 18, n)._toString();
		if (s.Length > len)
			s = s.Substring(0, len);
		return s;
	}

	// 車両 a のインデックス @see Train_rs。なければ -1
	public static int getRSIndex(int ti, int a)
	{
		if (isValid(ti) == 0)
			return -1;
		int t = obj[ti].m_rs;
		for (int k = 0; k < a && t >= 0; k++)
			t = Train_rs.m_ac[t * 2 + 1];
		return t;
	}

	// 車両 a の中心
	public static int getRCY(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		return (Train_rs.m_ay[t * 2] + Train_rs.m_ay[t * 2 + 1]) / 2;
	}
	public static int getRCX(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		return (Train_rs.m_ax[t * 2] + Train_rs.m_ax[t * 2 + 1]) / 2;
	}
	public static int[] getRCYX(int ti, int a)
	{
		int[] r = new int[2];
		r[0] = getRCY(ti, a);
		r[1] = getRCX(ti, a);
		return r;
	}
	public static long getRCYXq(int ti, int a)
	{
		return TUJLib.toLong(getRCY(ti, a), getRCX(ti, a));
	}
	public static float[] getRCYXf(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		float[] r = new float[2];
		r[0] = (Train_rs.m_ay[t * 2] + Train_rs.m_ay[t * 2 + 1]) / 2.0f;
		r[1] = (Train_rs.m_ax[t * 2] + Train_rs.m_ax[t * 2 + 1]) / 2.0f;
		return r;
	}

	// 車両 a の前の台車の位置
	public static int getRY(int ti, int a) { return Train_rs.m_ay[getRSIndex(ti, a) * 2]; }
	public static int getRX(int ti, int a) { return Train_rs.m_ax[getRSIndex(ti, a) * 2]; }
	public static int getRZ(int ti, int a) { return Train_rs.m_az[getRSIndex(ti, a) * 2]; }

	// 車両 a の向き（後ろの台車から前の台車へ）
	public static int getVY(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		return Train_rs.m_ay[t * 2] - Train_rs.m_ay[t * 2 + 1];
	}
	public static int getVX(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		return Train_rs.m_ax[t * 2] - Train_rs.m_ax[t * 2 + 1];
	}

	// 1両の長さ
	public static int getSpecLength(int ti)
	{
		return TrainSpec.s_o[m_Typ[ti]].m_length;
	}

	// 乗っている人数
	public static int getTakeP(int ti)
	{
		return m_iPassenger[ti];
	}

	// 混み具合 0〜255
	public static int getTakeRate(int ti)
	{
		throw new System.NotImplementedException();
	}

	// 売ったときの値段
	public static long getValue(int ti, int ym)
	{
		throw new System.NotImplementedException();
	}

	// 初期化
	public static void init()
	{
		resize(0);
	}

	// 読み込み後, セーブしない配列を作る
	public static void init_ary()
	{
		m_iPassenger = new int[size()];
		m_iNextCount = new int[size()];
		m_ia2AS4 = null;
	}

	// レールに置かれているか
	public static byte isArrange(int ti)
	{
		return (isValid(ti) != 0 && obj[ti].m_rs >= 0) ? (byte)1 : (byte)0;
	}

	// 先頭車両が高架にいるか
	public static byte isElevated(int ti)
	{
		return Rail.isElevated(Train_rs.m_ari[obj[ti].m_rs * 2] & 0x3fff);
	}

	// 列車番号 no の列車はレールに置かれていないか
	public static byte isNonPlacementFromNo(int no)
	{
		int i = toIndex(no);
		return (i < 0 || obj[i].m_rs < 0) ? (byte)1 : (byte)0;
	}

	// 列車番号 no の列車は買われていないか
	public static byte isNonPurchaseFromNo(int no)
	{
		return (toIndex(no) < 0) ? (byte)1 : (byte)0;
	}

	// 試運転か
	public static byte isTestRun(int ti)
	{
		throw new System.NotImplementedException();
	}

	// 車庫にいるか
	public static byte isYard(int ti)
	{
		throw new System.NotImplementedException();
	}

	public static byte isValid(int ti)
	{
		return (ti >= 0 && ti < size() && obj[ti] != null && obj[ti].isValid() != 0) ? (byte)1 : (byte)0;
	}
	// 有効かどうか
	public byte isValid()
	{
		return (m_rc > 0) ? (byte)1 : (byte)0;
	}

	// 発車する
	public static void leave(int ti, int t)
	{
		throw new System.NotImplementedException();
	}

	// レール rb の上で列車を動かす
	public static void moveRail(int ti, int rb)
	{
		throw new System.NotImplementedException();
	}

	// レールの変更で置けなくなった列車を1つ返す。なければ負
	public static int renewRZYX()
	{
		throw new System.NotImplementedException();
	}

	// 次の出来事までのカウント（cnt まで）
	public static int researchNextCount(int cnt)
	{
		throw new System.NotImplementedException();
	}

	// 先頭 min(n, 旧サイズ) を残す。増えた obj は null
	public static void resize(int n)
	{
		int j = size();
		if (j > n)
			j = n;

		Train[] nobj = new Train[n];
		if (j > 0)
			JSystem.arraycopy(obj, 0, nobj, 0, j);
		obj = nobj;

		short[] sw;
		int[] sdw;
		sbyte[] sb;
		long[] l;

		sw = new short[n]; if (j > 0) JSystem.arraycopy(m_n, 0, sw, 0, j); m_n = sw;
		sw = new short[n]; if (j > 0) JSystem.arraycopy(m_re, 0, sw, 0, j); m_re = sw;
		sw = new short[n]; if (j > 0) JSystem.arraycopy(m_NF, 0, sw, 0, j); m_NF = sw;
		sdw = new int[n]; if (j > 0) JSystem.arraycopy(m_NP, 0, sdw, 0, j); m_NP = sdw;
		sw = new short[n]; if (j > 0) JSystem.arraycopy(m_di, 0, sw, 0, j); m_di = sw;
		sdw = new int[n]; if (j > 0) JSystem.arraycopy(m_SP, 0, sdw, 0, j); m_SP = sdw;
		sb = new sbyte[n]; if (j > 0) JSystem.arraycopy(m_ac, 0, sb, 0, j); m_ac = sb;
		l = new long[n]; if (j > 0) JSystem.arraycopy(m_lLastMS, 0, l, 0, j); m_lLastMS = l;
		sb = new sbyte[n]; if (j > 0) JSystem.arraycopy(m_Typ, 0, sb, 0, j); m_Typ = sb;
		sdw = new int[n]; if (j > 0) JSystem.arraycopy(m_Clr, 0, sdw, 0, j); m_Clr = sdw;
		sb = new sbyte[n]; if (j > 0) JSystem.arraycopy(m_Signal, 0, sb, 0, j); m_Signal = sb;
		l = new long[n]; if (j > 0) JSystem.arraycopy(m_IncomeD, 0, l, 0, j); m_IncomeD = l;
		l = new long[n]; if (j > 0) JSystem.arraycopy(m_IncomeM, 0, l, 0, j); m_IncomeM = l;
		l = new long[n]; if (j > 0) JSystem.arraycopy(m_IncomeY, 0, l, 0, j); m_IncomeY = l;
		sw = new short[n]; if (j > 0) JSystem.arraycopy(m_DiaIdx, 0, sw, 0, j); m_DiaIdx = sw;
		sb = new sbyte[n * 18]; if (j > 0) JSystem.arraycopy(m_sName, 0, sb, 0, j * 18); m_sName = sb;
		sdw = new int[n]; if (j > 0 && m_iPassenger != null && m_iPassenger.Length >= j) JSystem.arraycopy(m_iPassenger, 0, sdw, 0, j); m_iPassenger = sdw;
		sdw = new int[n]; if (j > 0 && m_iNextCount != null && m_iNextCount.Length >= j) JSystem.arraycopy(m_iNextCount, 0, sdw, 0, j); m_iNextCount = sdw;

		sw = new short[n * m_diamax]; if (j > 0) JSystem.arraycopy(m_aDiaFo, 0, sw, 0, j * m_diamax); m_aDiaFo = sw;
		sdw = new int[n * m_diamax]; if (j > 0) JSystem.arraycopy(m_aDiaAr, 0, sdw, 0, j * m_diamax); m_aDiaAr = sdw;
		sdw = new int[n * m_diamax]; if (j > 0) JSystem.arraycopy(m_aDiaLe, 0, sdw, 0, j * m_diamax); m_aDiaLe = sdw;
	}

	// ダイヤの配列を 1列車 m_diamax 個に合わせる（読み込んだ配列の1列車分が違うとき）
	public static void resizeDia()
	{
		int n = size();
		if (m_aDiaFo != null && m_aDiaFo.Length == n * m_diamax
			&& m_aDiaAr != null && m_aDiaAr.Length == n * m_diamax
			&& m_aDiaLe != null && m_aDiaLe.Length == n * m_diamax)
			return;

		short[] fo = new short[n * m_diamax];
		int[] ar = new int[n * m_diamax];
		int[] le = new int[n * m_diamax];
		// 読み込んだ1列車分の長さ
		int per = (n > 0 && m_aDiaFo != null) ? m_aDiaFo.Length / n : 0;
		int c = (per < m_diamax) ? per : m_diamax;
		for (int i = 0; i < n; i++)
		{
			if (c > 0)
			{
				JSystem.arraycopy(m_aDiaFo, i * per, fo, i * m_diamax, c);
				JSystem.arraycopy(m_aDiaAr, i * per, ar, i * m_diamax, c);
				JSystem.arraycopy(m_aDiaLe, i * per, le, i * m_diamax, c);
			}
		}
		m_aDiaFo = fo;
		m_aDiaAr = ar;
		m_aDiaLe = le;
	}

	// 編成 nf の位置を調べる
	public static void searchForm_checkBD(int ti, int x)
	{
		throw new System.NotImplementedException();
	}

	public static void searchForm_setNP(int ti, int nf)
	{
		throw new System.NotImplementedException();
	}

	// 駅 l から駅 ls へ最初に着く列車。なければ -1
	public static int searchFirstArrive(int l, int ls)
	{
		throw new System.NotImplementedException();
	}

	// 駅 fs から駅 ts へ行く列車の経路（Transfer の経路欄: 駅+16384, 終わり -1）。なければ null
	public static int[] searchRoute(int fs, int ts)
	{
		throw new System.NotImplementedException();
	}

	// 売る
	public static void sell(int ti)
	{
		if (isArrange(ti) != 0)
			setNonPlacement(ti);
		obj[ti].m_rc = 0;
	}

	// 読み込み。setAry_* の前に呼ぶ
	public static void setAry(int size)
	{
		resize(size);
		for (int i = 0; i < size; i++)
			obj[i] = new Train();
	}
	public static void setAry_rc(sbyte[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_rc = src[i];
	}
	public static void setAry_rs(short[] src)
	{
		for (int i = 0; i < src.Length; i++)
			obj[i].m_rs = src[i];
	}

	// レールから外す
	public static void setNonPlacement(int ti)
	{
		throw new System.NotImplementedException();
	}

	// レールの一覧（1つ5個, 先頭がレール番号）のどれかに乗っている列車をレールから外す
	public static void setNonPlacement_Rail(int[] rn)
	{
		for (int i = 0; i < size(); i++)
		{
			if (isArrange(i) == 0)
				continue;
			for (int tsi = obj[i].m_rs; tsi != -1 && isArrange(i) != 0; tsi = Train_rs.m_ac[tsi * 2 + 1])
			{
				int k;
				for (k = 0; k < rn.Length; k += 5)
					if ((Train_rs.m_ari[tsi * 2] & 0x3fff) == rn[k]
						|| (Train_rs.m_ari[tsi * 2 + 1] & 0x3fff) == rn[k])
						break;
				if (k < rn.Length)
				{
					setNonPlacement(i);
					break;
				}
			}
		}
	}

	// レール (ry, rx) に向き (vy, vx) で置く
	public static void setRail(int ti, int ry, int rx, int vy, int vx)
	{
		throw new System.NotImplementedException();
	}

	public static int size()
	{
		return (obj == null) ? 0 : obj.Length;
	}

	// 列車番号 no のインデックス。なければ -1
	public static int toIndex(int no)
	{
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && m_n[i] == no)
				return i;
		return -1;
	}
}
