//──────────────────────────────────────

// 閉塞（信号で区切られた区間）。線路は Rail.m_iHS で所属する閉塞を指す。
// 端でつながる線路は同じ閉塞。ただし地上子（信号）・分岐器・ホームの端の点では分かれる。
// 線路を変えるたびに renew で番号を振り直し、m_ti は列車のいる所から作り直す。
class Heisoku : JObject
{
	public static short[] m_ti = null;		// 在線している列車。いなければ -1

	public static int size()
	{
		return (m_ti == null) ? 0 : m_ti.Length;
	}

	/// <summary>
	/// Keeps the first min(n, old size) entries; new blocks hold no train (-1).
	/// </summary>
	public static void resize(int n)
	{
		int o = size();
		m_ti = TUJLib.arrayresize(m_ti, n);
		for (int i = o; i < n; i++)
			m_ti[i] = -1;
	}

	// 点 (z,y,x) が閉塞の境目か
	static byte isBorder(int z, int y, int x)
	{
		if (searchAntenna(z, y, x) >= 0 || Bunki.searchIndex(z, y, x) >= 0)
			return 1;
		for (int f = 0; f < FoBuild.size(); f++)
		{
			if (FoBuild.isValid(f) == 0) continue;
			if ((FoBuild.m_fz[f] == z && FoBuild.m_fy[f] == y && FoBuild.m_fx[f] == x)
					|| (FoBuild.m_tz[f] == z && FoBuild.m_ty[f] == y && FoBuild.m_tx[f] == x))
				return 1;
		}
		return 0;
	}

	// 点 (z,y,x) の地上子。無ければ -1
	static int searchAntenna(int z, int y, int x)
	{
		for (int a = 0; a < Antenna.size(); a++)
			if (Antenna.isValid(a) != 0 && Antenna.m_z[a] == z && Antenna.m_y[a] == y && Antenna.m_x[a] == x)
				return a;
		return -1;
	}

	// 閉塞を振り直す
	public static void renew()
	{
		renew(0, -1, -1);
	}
	// 閉塞を振り直す。点 (z,y,x) も境目とする
	static void renew(int z, int y, int x)
	{
		int n = Rail.size();
		int i, k = 0;
		short[] hs = new short[n];
		int[] stack = new int[n];
		for (i = 0; i < n; i++)
			hs[i] = -1;
		for (i = 0; i < n; i++)
		{
			if (Rail.m_typ[i] < 0 || hs[i] >= 0) continue;
			int sp = 0;
			hs[i] = (short)k;
			stack[sp++] = i;
			while (sp > 0)
			{
				int r = stack[--sp];
				for (int e = 0; e < 2; e++)
				{
					// e 0 で from 側、1 で to 側の端
					int pz = (e == 0) ? Rail.m_iFZ[r] : Rail.m_iTZ[r];
					int py = (e == 0) ? Rail.m_iFY[r] : Rail.m_iTY[r];
					int px = (e == 0) ? Rail.m_iFX[r] : Rail.m_iTX[r];
					if ((pz == z && py == y && px == x) || isBorder(pz, py, px) != 0) continue;
					for (int j = 0; j < n; j++)
					{
						if (Rail.m_typ[j] < 0 || hs[j] >= 0 || Rail.getLeave(j, pz, py, px) < 0) continue;
						hs[j] = (short)k;
						stack[sp++] = j;
					}
				}
			}
			k++;
		}
		Rail.m_iHS = hs;
		m_ti = null;
		resize(k);
		// 車両の台車がいる閉塞に列車をおく
		for (int t = 0; t < Train.size(); t++)
		{
			if (Train.isArrange(t) == 0) continue;
			for (int s = Train.obj[t].m_rs; s >= 0; s = Train_rs.m_ac[s * 2 + 1])
			{
				for (int b = 0; b < 2; b++)
				{
					int r = Train_rs.m_ari[s * 2 + b] & Rail.MASK;
					if (Rail.isValid(r) != 0)
						m_ti[Rail.m_iHS[r]] = (short)t;
				}
			}
		}
		Rail.m_iaPutList = null;
	}

	// 点 (z,y,x) で閉塞を分ける（このあと分岐器が置かれ、以後も境目になる）
	public static void division(int z, int y, int x)
	{
		renew(z, y, x);
	}

	// 空いている信号（どの線路からも指されていないもの）。無ければ増やす
	static short newSignal()
	{
		int s;
		for (s = 0; s < Signal.size(); s++)
		{
			int i;
			for (i = 0; i < Rail.size(); i++)
				if (Rail.m_typ[i] >= 0 && (Rail.m_iSS[i] == s || Rail.m_iSE[i] == s))
					break;
			if (i == Rail.size())
				break;
		}
		if (s == Signal.size())
			Signal.resize(s + 1);
		Signal.m_st[s] = 0;
		return (short)s;
	}

	/// <summary>
	/// Puts an antenna of type typ at (z,y,x) on a rail, splitting the rail there, gives every
	/// rail leaving the point a signal at that end (both directions are guarded) and splits the
	/// block. 0 when there is no rail at the point or an antenna is already there.
	/// </summary>
	public static byte addSignalAntennaHeisoku(int z, int y, int x, int typ)
	{
		if (Rail.getAll_RZYX(z, y, x).Length == 0 || searchAntenna(z, y, x) >= 0)
			return 0;
		Rail.division(z, y, x);
		int a;
		for (a = 0; a < Antenna.size(); a++)
			if (Antenna.isValid(a) == 0)
				break;
		if (a == Antenna.size())
			Antenna.resize(a + 1);
		Antenna.m_t[a] = (sbyte)typ;
		Antenna.m_z[a] = (short)z;
		Antenna.m_y[a] = y;
		Antenna.m_x[a] = x;
		for (int i = 0; i < Rail.size(); i++)
		{
			if (Rail.m_typ[i] < 0) continue;
			int d = Rail.getLeave(i, z, y, x);
			if (d < 0) continue;
			if ((d & Rail.DIR) == 0)
				Rail.m_iSS[i] = newSignal();
			else
				Rail.m_iSE[i] = newSignal();
		}
		renew();
		return 1;
	}

	// 点 (z,y,x) の地上子と信号を外し閉塞をつなぐ
	public static void eraseSignalAntennaHeisoku(int z, int y, int x)
	{
		int a = searchAntenna(z, y, x);
		if (a < 0)
			return;
		Antenna.m_t[a] = -1;
		for (int i = 0; i < Rail.size(); i++)
		{
			if (Rail.m_typ[i] < 0) continue;
			int d = Rail.getLeave(i, z, y, x);
			if (d < 0) continue;
			if ((d & Rail.DIR) == 0)
				Rail.m_iSS[i] = -1;
			else
				Rail.m_iSE[i] = -1;
		}
		renew();
	}

	/// <summary>
	/// Puts a platform (yard 1: a yard) on the free straight track between (fz,fy,fx) and
	/// (tz,ty,tx): both ends on one rail that has no platform, no point at either end and no
	/// crossing between. The rail is split at both ends and the platform takes the middle piece,
	/// which becomes a block of its own. The platform joins form fi, or a new form of station si,
	/// or (si negative) of a station next to it, or of a new station. The FoBuild number, or -1.
	/// </summary>
	public static int addFoBuild(byte yard, int fz, int fy, int fx, int tz, int ty, int tx, int si, int fi, int ym)
	{
		int[] a = Rail.getAll_RZYX(fz, fy, fx);
		int[] b = Rail.getAll_RZYX(tz, ty, tx);
		int r = -1;
		for (int i = 0; i < a.Length; i++)
			for (int j = 0; j < b.Length; j++)
				if (a[i] == b[j])
					r = a[i];
		if (r < 0 || (fy == ty && fx == tx) || FoBuild.searchIndex_rail(r) >= 0)
			return -1;
		if (Bunki.searchIndex(fz, fy, fx) >= 0 || Bunki.searchIndex(tz, ty, tx) >= 0)
			return -1;
		if (Rail.getAll_CrossZYX(fz, fy, fx, tz, ty, tx) != null)
			return -1;
		if (fi < 0)
		{
			if (si < 0)
			{
				int[] m = Sub.getUseMeshRail(fy, fx, ty, tx, Rail.WIDTH);
				for (int k = 0; k < m.Length && si < 0; k += 2)
				{
					int[] n = MainCanvas.s_o.searchStIndexNeighbor(m[k], m[k + 1]);
					if (n.Length > 0)
						si = n[0];
				}
			}
			if (si < 0)
				si = Station.add(yard, (fy + ty) / 2 / Map.m_ms, (fx + tx) / 2 / Map.m_ms);
			if (si < 0)
				return -1;
			fi = Form.add(si);
		}
		Rail.division(fz, fy, fx);
		Rail.division(tz, ty, tx);
		int f = FoBuild.add(yard, fi, ym);
		FoBuild.setRail(f, Rail.searchRail(fz, fy, fx, tz, ty, tx));
		renew();
		Station.m_ia2Mesh = null;
		return f;
	}

	// ホーム f を外す。番線にホームが無くなれば番線を、駅に何も無くなれば駅を外す
	static void remove(int f)
	{
		int fo = FoBuild.m_fo[f];
		FoBuild.m_typ[f] = -1;
		FoBuild.m_ri[f] = -1;
		for (int k = 0; k < FoBuild.size(); k++)
			if (FoBuild.isValid(k) != 0 && FoBuild.m_fo[k] == fo)
				return;
		int st = Form.m_st[fo];
		Form.m_st[fo] = -1;
		Station.checkRemove(st);
	}

	// 点 (fy,fx) と (ty,tx) を両方含むホームを外す。外した長さ（線路単位）の和
	public static int removeFoBuild(int fz, int fy, int fx, int tz, int ty, int tx)
	{
		int l = 0;
		for (int f = 0; f < FoBuild.size(); f++)
		{
			if (FoBuild.isValid(f) == 0) continue;
			if (Rail.isOnSegment(FoBuild.m_fy[f], FoBuild.m_fx[f], FoBuild.m_ty[f], FoBuild.m_tx[f], fy, fx) == 0
					|| Rail.isOnSegment(FoBuild.m_fy[f], FoBuild.m_fx[f], FoBuild.m_ty[f], FoBuild.m_tx[f], ty, tx) == 0) continue;
			l += TUJLib.getLength(FoBuild.m_fz[f], FoBuild.m_fy[f], FoBuild.m_fx[f], FoBuild.m_tz[f], FoBuild.m_ty[f], FoBuild.m_tx[f]);
			remove(f);
		}
		renew();
		Station.m_ia2Mesh = null;
		return l;
	}

	// 線路 rn のホームを外す。外したら 1
	public static byte removeFoBuild_rail(int rn)
	{
		int f = FoBuild.searchIndex_rail(rn);
		if (f < 0)
			return 0;
		remove(f);
		renew();
		Station.m_ia2Mesh = null;
		return 1;
	}

	/// <summary>
	/// Removes rail rn with its platform and signals. At each end, an antenna is removed when no
	/// rail is left there, and a point when fewer than three rails meet there.
	/// </summary>
	public static void removeRail(int rn)
	{
		int i = rn & Rail.MASK;
		removeFoBuild_rail(i);
		Rail.m_typ[i] = -1;
		Rail.m_iSS[i] = -1;
		Rail.m_iSE[i] = -1;
		for (int e = 0; e < 2; e++)
		{
			int z = (e == 0) ? Rail.m_iFZ[i] : Rail.m_iTZ[i];
			int y = (e == 0) ? Rail.m_iFY[i] : Rail.m_iTY[i];
			int x = (e == 0) ? Rail.m_iFX[i] : Rail.m_iTX[i];
			int n = Rail.getAllDVYX(z, y, x).Length / 2;
			int a = searchAntenna(z, y, x);
			if (n == 0 && a >= 0)
				Antenna.m_t[a] = -1;
			int p = Bunki.searchIndex(z, y, x);
			if (n < 3 && p >= 0)
				Bunki.m_my[p] = -1;
		}
		renew();
	}
}
