/*
 * Runs the trains: each train slot ti owns a linked chain of cars in Train_rs, and its speed,
 * stopping distance, block ownership and recorded timetable live in parallel static arrays indexed
 * by ti. add builds an unplaced chain and setRail puts it on track and departs. advance then moves
 * every bogie along the rails, re-marks blocks and counts the stopping distance down; arrive and
 * leave handle stops, fares and the timetable record. getNextCount tells the main loop how many
 * counts it may skip before the next event, and searchFirstArrive and searchRoute read the
 * recorded laps. m_diamax must be set before resize, because the timetable arrays are sized
 * n*m_diamax.
 */
using System;

//──────────────────────────────────────

// 列車
// 車両のつながり(m_rc, m_rs)はインスタンス obj[]、他は列車ごとの静的配列。
// 単位: 速さ m_SP は [um/カウント]（60 カウントで1秒）、加速度・減速度は [um/カウント] を1カウントごと。
// 車両の位置は Train_rs の台車ごとに向きつきの線路（Rail の bit 30）とその始点からの [cm]、端数 [um] は m_di。
// 止まる所（ホームの端・赤信号の手前・行き止まり）までの残りが m_NP [cm]。
// ダイヤの記録 m_aDiaFo/Ar/Le: 停まったホームの番線・着いた時刻・出た時刻（getDiaRecordTime、1日の中のカウント）。
// 1周（最初に記録した番線にまた着く）まで記録するあいだは試運転で、客を乗せない。
class Train : JObject
{
	const int NONE = int.MaxValue;			// m_NP: 止まる所が見つかっていない
	const int STOP = 1800;					// 停車時間 [カウント]（30秒）
	const int FARE = 150;					// 運賃（1人）
	const int LIFE = 240;					// 耐用年数 [月]。値段はこれで 0 まで定額に減る
	/// <summary>
	/// 60 counts per second times 86400 seconds gives 5184000; timetable times wrap modulo this
	/// value.
	/// </summary>
	const int DAY = 5184000;				// 1日のカウント

	/// <summary>
	/// A slot whose obj entry is null or has m_rc 0 is free, and every static array below uses the
	/// same index ti.
	/// </summary>
	public static Train[] obj = null;
	public static int m_max = 0;			// 最大数（列車番号は 0〜m_max-1）
	public static int m_diamax = 0;			// 1列車あたりのダイヤの数

	public sbyte m_rc;						// 両数。0 なら空きスロット
	public short m_rs;						// 先頭車両 @see Train_rs（未配置でも車両はある）

	public static short[] m_n = null;		// 列車番号
	public static short[] m_re = null;		// 最後の車両 @see Train_rs。折り返すと m_rs と入れ替わる
	public static short[] m_NF = null;		// 停まっている・最後に停まった番線(Form)。-1 まだ停まっていない, -2 未配置
	public static int[] m_NP = null;		// 止まる所までの残り [cm]。NONE なら無し
	public static short[] m_di = null;		// 先頭の位置の 1cm 未満の端数 [um]
	public static int[] m_SP = null;		// 速度 [um/カウント]。負は停車の残りカウント
	public static sbyte[] m_ac = null;		// 加速の段階。0 停車, 1/2 (再)加速中/制限速度, 3 発車して加速中, 4 定速, 5 減速・停止待ち
	public static long[] m_lLastMS = null;
	public static sbyte[] m_Typ = null;		// 種類 @see TrainSpec
	public static int[] m_Clr = null;		// 色
	public static sbyte[] m_Signal = null;	// 1 なら止まる所は赤信号の手前
	public static long[] m_IncomeD = null;	// 収入 日
	public static long[] m_IncomeM = null;	// 収入 月
	public static long[] m_IncomeY = null;	// 収入 年
	public static short[] m_DiaIdx = null;	// いまのダイヤ（停まっている・次に停まる記録）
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

	// 列車番号 num の列車を種類 typ, com 両で買う（年月 ym）。置かれていない。番号が使われていれば -1
	public static int add(int num, int typ, int com, int ym)
	{
		// Train numbers stay unique among valid slots, so a number already held by a valid train
		// is refused.
		if (num < 0 || num >= m_max || toIndex(num) >= 0)
			return -1;
		// The first invalid slot is reused; otherwise the arrays grow by one, and the new obj
		// entry is null until assigned.
		int ti;
		for (ti = 0; ti < size(); ti++)
			if (isValid(ti) == 0)
				break;
		if (ti == size())
			resize(ti + 1);
		obj[ti] = new Train();
		// 車両は Train_rs の空き（m_gym が負）を使う
		int p = -1;
		// Each car takes the first Train_rs slot whose m_gym is negative; writing ym marks it used
		// so the next search moves on. For example, with free slots 4, 7 and 9 and com=3 the chain
		// is 4→7→9, m_rs=4 and m_re=9, where m_ac[t*2] is the previous car and m_ac[t*2+1] the
		// next.
		for (int k = 0; k < com; k++)
		{
			int t;
			for (t = 0; t < Train_rs.size(); t++)
				if (Train_rs.m_gym[t] < 0)
					break;
			if (t == Train_rs.size())
				Train_rs.resize(t + 1);
			Train_rs.m_gym[t] = (short)ym;
			Train_rs.m_ac[t * 2] = (short)p;
			Train_rs.m_ac[t * 2 + 1] = -1;
			if (p < 0)
				obj[ti].m_rs = (short)t;
			else
				Train_rs.m_ac[p * 2 + 1] = (short)t;
			p = t;
		}
		m_re[ti] = (short)p;
		obj[ti].m_rc = (sbyte)com;
		m_n[ti] = (short)num;
		m_Typ[ti] = (sbyte)typ;
		m_Clr[ti] = TrainSpec.getColor(typ);
		m_IncomeD[ti] = 0;
		m_IncomeM[ti] = 0;
		m_IncomeY[ti] = 0;
		m_iPassenger[ti] = 0;
		sbyte[] b = new J_String(TrainSpec.s_o[typ].m_sName).getBytes();
		// At most 17 bytes are copied so a 0 always ends the 18-byte field, which getNameFromNo
		// scans for.
		for (int k = 0; k < 18; k++)
			m_sName[ti * 18 + k] = (k < b.Length && k < 17) ? b[k] : (sbyte)0;
		setNonPlacement(ti);
		return ti;
	}

	// 乗客を n 人増やす（負なら降りる）。乗れた人数を返す。満員なら 0
	public static int addPassenger(int ti, int n)
	{
		// Getting off (n ≤ 0) is applied without a limit and n is returned unchanged.
		if (n <= 0)
		{
			m_iPassenger[ti] += n;
			return n;
		}
		// Free seats are capacity per car times cars minus riders, clamped to [0, n]; with
		// capacity 100, 3 cars, 280 aboard and n=50, 20 board.
		int p = TrainSpec.s_o[m_Typ[ti]].m_capacity * obj[ti].m_rc - m_iPassenger[ti];
		if (p < 0)
			p = 0;
		if (p > n)
			p = n;
		m_iPassenger[ti] += p;
		return p;
	}

	// 距離 len [um] だけ進める。止まる所に着いた・発車したなら 1
	public static byte advance(int ti, int len)
	{
		// Speed 0 in phase 5 means braking has ended, either at a red signal or short of the
		// stopping point.
		if (m_SP[ti] == 0 && m_ac[ti] == 5)
		{
			// 減速し終えた。信号待ちなら信号を見直し、止まる所が近ければそこへ寄せる
			if (m_Signal[ti] != 0)
			{
				searchForm_setNP(ti, m_NF[ti]);
				if (m_Signal[ti] != 0 && m_NP[ti] == 0)
					return 0;
				depart(ti);
				return 1;
			}
			// More than 1000 cm (10 m) left means it would stall, so it departs again; otherwise
			// len is set to land exactly on the stopping point, e.g. m_NP 300 and m_di 2500 give
			// len 2997500 um, d 3000000, cm 300.
			if (m_NP[ti] > 1000)
			{
				depart(ti);
				return 1;
			}
			len = m_NP[ti] * 10000 - m_di[ti];
		}
		// d is in um; whole centimetres move the bogies and the remainder stays in m_di, e.g. 7000
		// + 8000 gives cm 1 and m_di 5000.
		int d = m_di[ti] + len;
		int cm = d / 10000;
		m_di[ti] = (short)(d - cm * 10000);
		byte a = 0;
		// Reaching the stopping point clamps the move to it, drops the fraction and flags an
		// arrival.
		if (m_NP[ti] != NONE && cm >= m_NP[ti])
		{
			cm = m_NP[ti];
			m_di[ti] = 0;
			a = 1;
		}
		if (cm > 0)
		{
			// 先頭から順に、台車は前の台車の通った方へ進む。先頭が行き止まりに当たればそこで止まる
			int h = obj[ti].m_rs * 2;
			int r = Train_rs.m_ari[h];
			int o = moveRS(h, cm, -1);
			if (o > 0)
			{
				cm -= o;
				m_di[ti] = 0;
				a = 1;
			}
			// Every later bogie is passed the bogie ahead as f, so the whole train takes the
			// branch the lead took even if a switch changes under it.
			int f = h;
			for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
			{
				for (int k = t * 2; k <= t * 2 + 1; k++)
				{
					if (k != h)
						moveRS(k, cm, f);
					f = k;
				}
			}
			// Blocks are re-marked and the stopping distance is reduced by the distance moved
			// (which may start braking) before the canvas is told about a new lead rail.
			renewHeisoku(ti);
			searchForm_checkBD(ti, cm);
			if (Train_rs.m_ari[h] != r)
				MainCanvas.s_o.moveRail(ti, Train_rs.m_ari[h]);
		}
		if (a == 0)
			return 0;
		arrive(ti);
		return 1;
	}

	// 台車 t を cm だけ進める。線路の終わりでは、前の台車 f（なければ -1）のいる線路が続きならそちら、
	// でなければ分岐器の開通方向へ。行き止まりで進めなかった長さを返す
	static int moveRS(int t, int cm, int f)
	{
		// The position may run past several short rails, so the loop subtracts each rail's length
		// until the bogie fits.
		Train_rs.m_arp[t] += cm;
		int o = 0;
		for (;;)
		{
			int r = Train_rs.m_ari[t];
			int l = Rail.length_cm(r);
			if (Train_rs.m_arp[t] <= l)
				break;
			int n = Rail.getConnect(r);
			// When the bogie ahead is on either connection of r, that rail wins over the default
			// connection.
			if (f >= 0 && (Rail.getConnect(r, 0) == Train_rs.m_ari[f] || Rail.getConnect(r, 1) == Train_rs.m_ari[f]))
				n = Train_rs.m_ari[f];
			// With no next rail the bogie stops at the end and the excess is returned, e.g. length
			// 500 and position 530 give o=30.
			if (n < 0)
			{
				o = Train_rs.m_arp[t] - l;
				Train_rs.m_arp[t] = l;
				break;
			}
			Train_rs.m_arp[t] -= l;
			Train_rs.m_ari[t] = n;
		}
		// Coordinates are refreshed on every call, including when the bogie stayed on the same
		// rail.
		setRZYX(t);
		return o;
	}

	// 台車 t の座標を線路と位置から求める
	static void setRZYX(int t)
	{
		int r = Train_rs.m_ari[t];
		int i = r & Rail.MASK;
		long l = Rail.length_cm(r);
		// A zero-length rail gives p=0 and l=1, placing the bogie at the start point and avoiding
		// a division by zero.
		long p = (l == 0) ? 0 : Train_rs.m_arp[t];
		if (l == 0)
			l = 1;
		// Position counts from the start of the travel direction, so a clear DIR bit interpolates
		// From→To and a set bit To→From; e.g. p=250 of l=1000 with FX 0 and TX 400 gives X 100.
		if ((r & Rail.DIR) == 0)
		{
			Train_rs.m_az[t] = (int)(Rail.m_iFZ[i] + (Rail.m_iTZ[i] - Rail.m_iFZ[i]) * p / l);
			Train_rs.m_ay[t] = (int)(Rail.m_iFY[i] + (Rail.m_iTY[i] - Rail.m_iFY[i]) * p / l);
			Train_rs.m_ax[t] = (int)(Rail.m_iFX[i] + (Rail.m_iTX[i] - Rail.m_iFX[i]) * p / l);
		}
		else
		{
			Train_rs.m_az[t] = (int)(Rail.m_iTZ[i] + (Rail.m_iFZ[i] - Rail.m_iTZ[i]) * p / l);
			Train_rs.m_ay[t] = (int)(Rail.m_iTY[i] + (Rail.m_iFY[i] - Rail.m_iTY[i]) * p / l);
			Train_rs.m_ax[t] = (int)(Rail.m_iTX[i] + (Rail.m_iFX[i] - Rail.m_iTX[i]) * p / l);
		}
	}

	// 列車 ti のいる閉塞を付け直す
	static void renewHeisoku(int ti)
	{
		// Every block held by ti is released first, so an unplaced train, whose bogie rails are
		// -1, ends up owning none.
		for (int h = 0; h < Heisoku.size(); h++)
			if (Heisoku.m_ti[h] == ti)
				Heisoku.m_ti[h] = -1;
		if (isArrange(ti) == 0)
			return;
		for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
			for (int k = t * 2; k <= t * 2 + 1; k++)
				Heisoku.m_ti[Rail.m_iHS[Train_rs.m_ari[k] & Rail.MASK]] = (short)ti;
	}

	// 止まる所に着いた。赤信号なら待ち、ホームなら停車（客が降りる）、行き止まりなら折り返して発車
	static void arrive(int ti)
	{
		// A red signal leaves phase 5 at speed 0, so the next advance looks at the signal again.
		m_NP[ti] = NONE;
		m_SP[ti] = 0;
		m_iNextCount[ti] = 0;
		if (m_Signal[ti] != 0)
		{
			m_ac[ti] = 5;
			return;
		}
		int f = FoBuild.searchIndex_rail(Train_rs.m_ari[obj[ti].m_rs * 2]);
		// If the lead bogie is on no platform rail, the stop was a dead end, so the train turns
		// back at once.
		if (f < 0)
		{
			reverse(ti);
			depart(ti);
			return;
		}
		int fo = FoBuild.m_fo[f];
		m_NF[ti] = (short)fo;
		// A negative speed is the remaining stop time, so getNextCount returns 1800 counts here.
		m_SP[ti] = -STOP;
		m_ac[ti] = 0;
		// ダイヤの記録。試運転中は書き足し、最初の番線に戻れば1周。記録と違う番線なら記録し直し
		int b = ti * m_diamax, k = m_DiaIdx[ti];
		if (m_aDiaAr[b + k] < 0)
		{
			if (k > 0 && m_aDiaFo[b] == fo)
				k = 0;
			else
			{
				m_aDiaFo[b + k] = (short)fo;
				m_aDiaLe[b + k] = -1;
			}
		}
		else if (m_aDiaFo[b + k] != fo)
		{
			k = 0;
			m_aDiaFo[b] = (short)fo;
			m_aDiaLe[b] = -1;
		}
		m_aDiaAr[b + k] = MainCanvas.s_o.getDiaRecordTime();
		m_DiaIdx[ti] = (short)k;
		// Riders get off before the canvas's m_iaTrainPassenger is set to null.
		Traveler.trainGetOff(ti);
		MainCanvas.s_o.m_iaTrainPassenger = null;
	}

	// 向きを変える: 車両の順、台車の前後、線路の向きを入れ替える
	static void reverse(int ti)
	{
		// The links are swapped inside the body, so m_ac[t*2] then holds the former next car and
		// the walk still runs from the old front to the old back.
		for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2])
		{
			short n = Train_rs.m_ac[t * 2 + 1];
			Train_rs.m_ac[t * 2 + 1] = Train_rs.m_ac[t * 2];
			Train_rs.m_ac[t * 2] = n;
			int r = Train_rs.m_ari[t * 2];
			int p = Train_rs.m_arp[t * 2];
			// The front bogie takes the old rear's rail in the opposite direction at the mirrored
			// position; on a 1000 cm rail a rear at 300 becomes a front at 700.
			Train_rs.m_ari[t * 2] = Train_rs.m_ari[t * 2 + 1] ^ Rail.DIR;
			Train_rs.m_arp[t * 2] = Rail.length_cm(Train_rs.m_ari[t * 2]) - Train_rs.m_arp[t * 2 + 1];
			Train_rs.m_ari[t * 2 + 1] = r ^ Rail.DIR;
			Train_rs.m_arp[t * 2 + 1] = Rail.length_cm(r) - p;
			setRZYX(t * 2);
			setRZYX(t * 2 + 1);
		}
		short s = obj[ti].m_rs;
		obj[ti].m_rs = m_re[ti];
		m_re[ti] = s;
		// The fraction belonged to the old direction, so it is dropped.
		m_di[ti] = 0;
	}

	// 発車する（加速を始め、次に止まる所を探す）
	static void depart(int ti)
	{
		m_ac[ti] = 3;
		m_iNextCount[ti] = 0;
		// The platform just left is passed as nf so the search does not stop on it again.
		searchForm_setNP(ti, m_NF[ti]);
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
		// The cache grows to Train_rs.size(), keeping the old entries.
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

	public static int getBraking(int ti)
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

	// いまの制限速度（m_SP の単位）: 種類の最高速度と先頭の線路の制限速度の小さい方
	public static int getMaxSP_um(int ti)
	{
		int km = getMaxSP_km(ti);
		// A rail limit of 0 or less means none; a positive limit times 10 is in km/h.
		int s = Rail.getSpd(Train_rs.m_ari[obj[ti].m_rs * 2]) * 10;
		if (s > 0 && s < km)
			km = s;
		// km/h becomes um per count by multiplying by 1e9 um per km and dividing by 216000 counts
		// per hour; 120 km/h gives 555555.
		return (int)(km * 1000000000L / 216000L);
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
		string s = new J_String(m_sName, i * 18, n).ToString();
		if (s.Length > len)
			s = s.Substring(0, len);
		return s;
	}

	// 車両 a のインデックス @see Train_rs。なければ -1
	public static int getRSIndex(int ti, int a)
	{
		if (isValid(ti) == 0)
			return -1;
		// Follows a next-links from the head car; the result is -1 if the chain is shorter.
		int t = obj[ti].m_rs;
		for (int k = 0; k < a && t >= 0; k++)
			t = Train_rs.m_ac[t * 2 + 1];
		return t;
	}

	// 車両 a の中心
	public static int getRCY(int ti, int a)
	{
		int t = getRSIndex(ti, a);
		// a must name an existing car, because -1 from getRSIndex is not checked in these helpers.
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
		// The vector runs from the rear bogie to the front one and is not normalized.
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

	// 混み具合 0〜255（定員で 255）
	public static int getTakeRate(int ti)
	{
		// With 150 riders and capacity 100 in 2 cars, r is 191.
		int r = m_iPassenger[ti] * 255 / (TrainSpec.s_o[m_Typ[ti]].m_capacity * obj[ti].m_rc);
		return (r > 255) ? 255 : r;
	}

	// 年月 ym での値段: 1両ごとに買った値段を LIFE か月で定額に減らしたものの和
	public static long getValue(int ti, int ym)
	{
		long v = 0;
		for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
		{
			// Age in months is clamped to [0, LIFE]; a price of 1000000 at age 60 gives 750000 per
			// car.
			int a = ym - Train_rs.m_gym[t];
			if (a < 0)
				a = 0;
			if (a > LIFE)
				a = LIFE;
			v += (long)TrainSpec.getPrice(m_Typ[ti]) * (LIFE - a) / LIFE;
		}
		return v;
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
		return (isValid(ti) != 0 && m_NF[ti] != -2) ? (byte)1 : (byte)0;
	}

	// 先頭車両が高架にいるか
	public static byte isElevated(int ti)
	{
		return Rail.isElevated(Train_rs.m_ari[obj[ti].m_rs * 2]);
	}

	// 列車番号 no の列車はレールに置かれていないか
	public static byte isNonPlacementFromNo(int no)
	{
		int i = toIndex(no);
		return (i < 0 || isArrange(i) == 0) ? (byte)1 : (byte)0;
	}

	// 列車番号 no の列車は買われていないか
	public static byte isNonPurchaseFromNo(int no)
	{
		return (toIndex(no) < 0) ? (byte)1 : (byte)0;
	}

	// 試運転か（ダイヤの記録がまだ1周していない）
	public static byte isTestRun(int ti)
	{
		// The current slot lacks an arrival or a departure while the lap is still being recorded.
		int k = ti * m_diamax + m_DiaIdx[ti];
		return (m_aDiaAr[k] < 0 || m_aDiaLe[k] < 0) ? (byte)1 : (byte)0;
	}

	// 車庫にいるか（先頭が車庫の線路の上）
	public static byte isYard(int ti)
	{
		int f = FoBuild.searchIndex_rail(Train_rs.m_ari[obj[ti].m_rs * 2]);
		return (f >= 0 && FoBuild.isYard(f) != 0) ? (byte)1 : (byte)0;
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

	// 停車を終えて時刻 t に発車する: 客が乗って運賃が入り、出た時刻を記録し、
	// 番線の設定が折り返し（3 行先, 6 着発, 7 入換）か先が行き止まりなら向きを変える
	public static void leave(int ti, int t)
	{
		// The fare is charged on the rise in riders across takeTrain, e.g. 20 boarding add 3000 to
		// each income counter and the fund.
		int p = m_iPassenger[ti];
		if (Form.m_st[m_NF[ti]] >= 0)		// 停車中にホームが外されていなければ
			MainCanvas.s_o.takeTrain(ti);
		p = (m_iPassenger[ti] - p) * FARE;
		if (p > 0)
		{
			m_IncomeD[ti] += p;
			m_IncomeM[ti] += p;
			m_IncomeY[ti] += p;
			MainCanvas.s_o.addFund(p);
		}
		int b = ti * m_diamax, k = m_DiaIdx[ti];
		// isTestRun is read before the departure is written, since writing m_aDiaLe changes its
		// answer.
		byte test = isTestRun(ti);
		m_aDiaLe[b + k] = t;
		k++;
		// In a test run the next slot, wrapping at m_diamax, is marked unrecorded so arrive writes
		// there; a recorded lap wraps to 0 at its first unrecorded slot, e.g. 3 slots and k=2 go
		// to 0.
		if (test != 0)
		{
			if (k == m_diamax)
				k = 0;
			m_aDiaAr[b + k] = -1;
		}
		else if (k == m_diamax || m_aDiaAr[b + k] < 0)
			k = 0;
		m_DiaIdx[ti] = (short)k;
		// The platform's setting for the current diagram index, in its low 5 bits, decides whether
		// the train turns back.
		int c = Form.m_DD[m_NF[ti] * Sub.getDiaCount() + Sub.getDiaIndex()] & 0x1f;
		int h = obj[ti].m_rs * 2;
		// The train also turns back when the lead bogie sits exactly at the end of a rail with no
		// connection.
		if (c == 3 || c == 6 || c == 7
			|| (Train_rs.m_arp[h] == Rail.length_cm(Train_rs.m_ari[h]) && Rail.getConnect(Train_rs.m_ari[h]) < 0))
			reverse(ti);
		depart(ti);
	}

	// 先頭が線路に入った（rb はその線路を逆向きにしたもの @see MainCanvas.moveRail）。
	// 制限速度が上がったなら定速をやめてまた加速し、止まる所を探し直す
	public static void moveRail(int ti, int rb)
	{
		// Cruising below a raised limit returns to phase 2; while braking (phase 5) nothing is
		// searched again.
		if (m_ac[ti] == 4 && getMaxSP_um(ti) > m_SP[ti])
			m_ac[ti] = 2;
		if (m_ac[ti] != 5)
		{
			searchForm_setNP(ti, m_NF[ti]);
			searchForm_checkBD(ti, 0);
		}
	}

	// 台車の座標を線路の上の位置から求め直す。線路が無くなって置けなくなった列車を1つ返す。なければ負
	public static int renewRZYX()
	{
		// Returns at the first train whose bogie is on a missing rail or past a rail's end, so
		// trains after it are not recomputed in that call.
		for (int ti = 0; ti < size(); ti++)
		{
			if (isArrange(ti) == 0)
				continue;
			for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
			{
				for (int k = t * 2; k <= t * 2 + 1; k++)
				{
					if (Rail.isValid(Train_rs.m_ari[k]) == 0 || Train_rs.m_arp[k] > Rail.length_cm(Train_rs.m_ari[k]))
						return ti;
					setRZYX(k);
				}
			}
		}
		return -1;
	}

	// 次の出来事（発車、加速の終わり、減速の始め・終わり、先頭が線路の終わりに着く）までのカウント。cnt まで。
	// 列車ごとの値は m_iNextCount に残り、0 以下になったら求め直す
	public static int researchNextCount(int cnt)
	{
		// cnt is an upper bound; cached values are computed again only after something sets them
		// to 0 or less, as arrive, depart and the stop search do.
		for (int ti = 0; ti < size(); ti++)
		{
			if (isArrange(ti) == 0)
				continue;
			if (m_iNextCount[ti] <= 0)
				m_iNextCount[ti] = getNextCount(ti);
			if (m_iNextCount[ti] < cnt)
				cnt = m_iNextCount[ti];
		}
		return cnt;
	}
	static int getNextCount(int ti)
	{
		// While stopped, the event is departure after the remaining stop counts.
		long v = m_SP[ti];
		if (v < 0)
			return (int)-v;
		long c = 600;		// 10秒ごとには見直す
		long a = getAcceleration(ti), b = getBraking(ti);
		int lim = getMaxSP_um(ti);
		// When braking, v=0 rechecks after one second; otherwise ceil(v/b) counts until the train
		// stops, e.g. v 5000 and b 77 give 65.
		if (m_ac[ti] == 5)
		{
			if (v == 0)
				return 60;
			c = Math.Min(c, (v + b - 1) / b);
		}
		else if (v < lim && m_ac[ti] != 4)
			c = Math.Min(60, (lim - v + a - 1) / a);
		else if (v == 0)
			return 60;
		else if (m_NP[ti] != NONE)
			c = Math.Min(c, ((long)m_NP[ti] * 10000 - v * v / (2 * b) - v) / v);
		if (v > 0)
		{
			int h = obj[ti].m_rs * 2;
			// The count is also limited by when the lead reaches its rail's end; 2000 cm left at v
			// 555555 gives 37.
			c = Math.Min(c, ((long)(Rail.length_cm(Train_rs.m_ari[h]) - Train_rs.m_arp[h]) * 10000 - m_di[ti] + v - 1) / v);
		}
		// A formula that comes out at or below zero still yields one count.
		return (int)Math.Max(1, c);
	}

	// 先頭 min(n, 旧サイズ) を残す。増えた obj は null
	public static void resize(int n)
	{
		// All parallel arrays must be resized together, and the timetable arrays use the current
		// m_diamax.
		int j = size();
		if (j > n)
			j = n;

		Train[] nobj = new Train[n];
		if (j > 0)
			JSystem.arraycopy(obj, 0, nobj, 0, j);
		obj = nobj;

		m_n = TUJLib.arrayresize(m_n, n);
		m_re = TUJLib.arrayresize(m_re, n);
		m_NF = TUJLib.arrayresize(m_NF, n);
		m_NP = TUJLib.arrayresize(m_NP, n);
		m_di = TUJLib.arrayresize(m_di, n);
		m_SP = TUJLib.arrayresize(m_SP, n);
		m_ac = TUJLib.arrayresize(m_ac, n);
		m_lLastMS = TUJLib.arrayresize(m_lLastMS, n);
		m_Typ = TUJLib.arrayresize(m_Typ, n);
		m_Clr = TUJLib.arrayresize(m_Clr, n);
		m_Signal = TUJLib.arrayresize(m_Signal, n);
		m_IncomeD = TUJLib.arrayresize(m_IncomeD, n);
		m_IncomeM = TUJLib.arrayresize(m_IncomeM, n);
		m_IncomeY = TUJLib.arrayresize(m_IncomeY, n);
		m_DiaIdx = TUJLib.arrayresize(m_DiaIdx, n);
		m_sName = TUJLib.arrayresize(m_sName, n * 18);
		m_iPassenger = TUJLib.arrayresize(m_iPassenger, n);
		m_iNextCount = TUJLib.arrayresize(m_iNextCount, n);

		m_aDiaFo = TUJLib.arrayresize(m_aDiaFo, n * m_diamax);
		m_aDiaAr = TUJLib.arrayresize(m_aDiaAr, n * m_diamax);
		m_aDiaLe = TUJLib.arrayresize(m_aDiaLe, n * m_diamax);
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

	// 止まる所までの残りを x [cm] 減らし、減速の距離に入っていれば減速を始める
	public static void searchForm_checkBD(int ti, int x)
	{
		if (m_NP[ti] == NONE)
			return;
		m_NP[ti] -= x;
		long v = m_SP[ti];
		// The braking distance v²/(2b) um plus one count of travel; at v 555555 and b 77 that is
		// about 200,000 cm, so braking starts about 2 km before the stop.
		if (m_ac[ti] != 5 && v >= 0 && (long)m_NP[ti] * 10000 <= v * v / (2 * getBraking(ti)) + v)
		{
			m_ac[ti] = 5;
			m_iNextCount[ti] = 0;
		}
	}

	// 先頭から先の線路をたどり、止まる所までの残りを m_NP に置く。止まる所は
	// いまのダイヤの枠で通過(1)でないホームの端（いまの線路の番線 nf は除く）、赤信号の手前、行き止まり
	public static void searchForm_setNP(int ti, int nf)
	{
		int h = obj[ti].m_rs * 2;
		int r = Train_rs.m_ari[h];
		// Distance starts with the rest of the lead bogie's rail, and each following rail adds its
		// full length, so a platform stop lies at the far end of its rail.
		int d = Rail.length_cm(r) - Train_rs.m_arp[h];
		int dc = Sub.getDiaCount(), di = Sub.getDiaIndex();
		m_Signal[ti] = 0;
		m_NP[ti] = NONE;
		m_iNextCount[ti] = 0;
		for (int k = 0; k < 256; k++)
		{
			int f = FoBuild.searchIndex_rail(r);
			// The first rail is skipped as a stop when it belongs to nf, the platform being left.
			if (f >= 0 && (k > 0 || FoBuild.m_fo[f] != nf) && (Form.m_DD[FoBuild.m_fo[f] * dc + di] & 0x1f) != 1)
				break;
			int n = Rail.getConnect(r);
			if (n < 0)
				break;
			int s = Rail.getSignal(n);
			// A red signal on the next rail stops the train unless that rail's block is already
			// held by this train.
			if (s >= 0 && Signal.m_st[s] == 0 && Heisoku.m_ti[Rail.m_iHS[n & Rail.MASK]] != ti)
			{
				m_Signal[ti] = 1;
				break;
			}
			r = n;
			d += Rail.length_cm(r);
			// After 256 rails without a stop, m_NP stays NONE.
			if (k == 255)
				return;
		}
		m_NP[ti] = d;
	}

	// 駅 l から駅 ls へ最初に着く列車。なければ -1。
	// 試運転でない列車のダイヤの記録を、いまの記録から（l に停まってから ls に着くまで）たどって比べる
	public static int searchFirstArrive(int l, int ls)
	{
		int r = -1;
		long m = long.MaxValue;
		for (int t = 0; t < size(); t++)
		{
			if (isArrange(t) == 0 || isTestRun(t) != 0)
				continue;
			// For each train it walks up to two laps from its current record, summing arrival gaps
			// modulo DAY; once the train has called at l (or is there now), the first later call
			// at ls gives d, and the smallest d wins.
			int n = getDiaLength(t), b = t * m_diamax, k = m_DiaIdx[t];
			byte a = (getDiaStation(b + k) == l) ? (byte)1 : (byte)0;
			long d = 0;
			for (int i = 1; i < n * 2; i++)
			{
				int j = b + (k + i) % n;
				// d is measured from the current record's arrival, e.g. 1000 then l at 1500 then
				// ls at 2200 gives 1200; 5183000 followed by 400 adds 1400.
				d += (m_aDiaAr[j] - m_aDiaAr[b + (k + i - 1) % n] + DAY) % DAY;
				int s = getDiaStation(j);
				if (a != 0 && s == ls)
				{
					if (d < m)
					{
						m = d;
						r = t;
					}
					break;
				}
				if (s == l)
					a = 1;
			}
		}
		return r;
	}

	// ダイヤの記録の数
	static int getDiaLength(int ti)
	{
		int k = 0;
		// Counts recorded slots up to the first negative arrival.
		while (k < m_diamax && m_aDiaAr[ti * m_diamax + k] >= 0)
			k++;
		return k;
	}
	// 記録 j（m_aDia* の添字）の駅。無ければ -1
	static int getDiaStation(int j)
	{
		int fo = m_aDiaFo[j];
		return (fo >= 0 && fo < Form.size()) ? Form.m_st[fo] : -1;
	}

	// 駅 fs から駅 ts へ行く列車の経路（Transfer の経路欄: 駅+16384）。乗り換えの駅を含めて 8 駅まで。なければ null。
	// 試運転でない列車のダイヤの1周に停まる駅どうしは乗ったまま行けるとして、乗り換えの少ない順に探す
	public static int[] searchRoute(int fs, int ts)
	{
		if (fs == ts)
			return null;
		// A breadth-first search over stations where one lap of a train links all its stops to
		// each other, so fewer trains come first; each station is queued at most once, so
		// Station.size() slots suffice.
		int[] pre = new int[Station.size()];		// 前の駅 + 1。0 ならまだ
		int[] q = new int[Station.size()];
		int qn = 1;
		q[0] = fs;
		pre[fs] = fs + 1;
		for (int qi = 0; qi < qn && pre[ts] == 0; qi++)
		{
			for (int t = 0; t < size(); t++)
			{
				if (isArrange(t) == 0 || isTestRun(t) != 0)
					continue;
				int n = getDiaLength(t), b = t * m_diamax, k;
				for (k = 0; k < n; k++)
					if (getDiaStation(b + k) == q[qi])
						break;
				if (k == n)
					continue;
				for (k = 0; k < n; k++)
				{
					int s = getDiaStation(b + k);
					if (s >= 0 && pre[s] == 0)
					{
						pre[s] = q[qi] + 1;
						q[qn++] = s;
					}
				}
			}
		}
		if (pre[ts] == 0)
			return null;
		// c counts the stations on the path including both ends and must fit the 8 route entries;
		// the path 3→5→9 becomes {16387, 16389, 16393}.
		int c = 1;
		for (int s = ts; s != fs; s = pre[s] - 1)
			c++;
		if (c > 8)
			return null;
		int[] r = new int[c];
		for (int s = ts; ; s = pre[s] - 1)
		{
			r[--c] = s + 16384;
			if (s == fs)
				break;
		}
		return r;
	}

	// 売る。車両の Train_rs は空きになる
	public static void sell(int ti)
	{
		// The train is unplaced while its chain is intact, and each next link is read before it is
		// cleared; a negative m_gym lets add reuse the car.
		setNonPlacement(ti);
		for (int t = obj[ti].m_rs; t >= 0; )
		{
			int n = Train_rs.m_ac[t * 2 + 1];
			Train_rs.m_gym[t] = -1;
			Train_rs.m_ac[t * 2] = -1;
			Train_rs.m_ac[t * 2 + 1] = -1;
			t = n;
		}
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
	// 書き出し。空きスロット (null) は両数 0, 先頭車両 -1
	public static sbyte[] getAry_rc()
	{
		sbyte[] r = new sbyte[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (sbyte)0 : obj[i].m_rc;
		return r;
	}
	public static short[] getAry_rs()
	{
		short[] r = new short[size()];
		for (int i = 0; i < r.Length; i++)
			r[i] = (obj[i] == null) ? (short)-1 : obj[i].m_rs;
		return r;
	}

	// レールから外す（閉塞を空け、台車の線路は -1）
	public static void setNonPlacement(int ti)
	{
		m_NF[ti] = -2;
		m_NP[ti] = NONE;
		m_SP[ti] = 0;
		m_ac[ti] = 0;
		m_di[ti] = 0;
		m_Signal[ti] = 0;
		m_iNextCount[ti] = 0;
		for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
		{
			Train_rs.m_ari[t * 2] = -1;
			Train_rs.m_ari[t * 2 + 1] = -1;
		}
		// Blocks are released after m_NF is -2, so renewHeisoku marks none again.
		renewHeisoku(ti);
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
				// Only the first value of each group of 5 is compared, against the rail number
				// without its direction bit.
				for (k = 0; k < rn.Length; k += 5)
					if ((Train_rs.m_ari[tsi * 2] & Rail.MASK) == rn[k]
						|| (Train_rs.m_ari[tsi * 2 + 1] & Rail.MASK) == rn[k])
						break;
				if (k < rn.Length)
				{
					setNonPlacement(i);
					break;
				}
			}
		}
	}

	// 線路の上の点 (ry, rx) から向き (vy, vx) へ置く（最後の車両の後ろの台車がその点）。置けなければ未配置のまま。
	// 置くとすぐ発車する（先頭のいるホームでは止まらない）。ダイヤの記録は試運転から
	public static void setRail(int ti, int ry, int rx, int vy, int vx)
	{
		setNonPlacement(ti);
		int[] ra = Rail.getAll_RYX(ry, rx);
		int L = getSpecLength(ti) * 100;
		// Each rail through the point is tried, oriented with the dot product against (vy, vx),
		// until one holds the whole train.
		for (int i = 0; i < ra.Length && m_NF[ti] == -2; i++)
		{
			int r = ra[i];
			if ((long)Rail.getVectorY(r) * vy + (long)Rail.getVectorX(r) * vx < 0)
				r |= Rail.DIR;
			long q = Rail.getStartRYXq(r);
			int l = Rail.length_cm(r);
			// The offset is proportional to the Manhattan distance from the rail's start; vector
			// (0, 40), length 4000 cm and 10 from the start give p=1000.
			int p = (int)((long)l * (Math.Abs(ry - TUJLib.toInt(q, 0)) + Math.Abs(rx - TUJLib.toInt(q, 1)))
				/ (Math.Abs(Rail.getVectorY(r)) + Math.Abs(Rail.getVectorX(r))));
			if (p >= l)
				continue;
			int k = 0, o = 0;
			for (int t = obj[ti].m_rs; t >= 0; t = Train_rs.m_ac[t * 2 + 1])
			{
				for (int j = t * 2; j <= t * 2 + 1; j++, k++)
				{
					Train_rs.m_ari[j] = r;
					Train_rs.m_arp[j] = p;
					// Bogie k moves (rc - (k+1)/2)*L ahead; with rc=2 the bogies move 2L, L, L and
					// 0, so the last bogie stays on the point and coupled bogies coincide. Any
					// dead-end shortfall rejects the rail.
					o += moveRS(j, (obj[ti].m_rc - (k + 1) / 2) * L, -1);
				}
			}
			if (o == 0)
				m_NF[ti] = -1;
		}
		if (m_NF[ti] == -2)
		{
			// If nothing fit, the call clears the bogie rails left by the last attempt.
			setNonPlacement(ti);
			return;
		}
		m_DiaIdx[ti] = 0;
		// Index 0 with arrival -1 starts a test run.
		m_aDiaAr[ti * m_diamax] = -1;
		renewHeisoku(ti);
		int f = FoBuild.searchIndex_rail(Train_rs.m_ari[obj[ti].m_rs * 2]);
		if (f >= 0)
			m_NF[ti] = FoBuild.m_fo[f];
		depart(ti);
	}

	public static int size()
	{
		return (obj == null) ? 0 : obj.Length;
	}

	// 列車番号 no のインデックス。なければ -1
	public static int toIndex(int no)
	{
		// A linear search that looks only at valid slots.
		for (int i = 0; i < size(); i++)
			if (isValid(i) != 0 && m_n[i] == no)
				return i;
		return -1;
	}
}
