/*
 * Keeps a pool of traveler groups in the static array obj. Each slot holds a destination, a
 * transfer step, a route leg, a counter and a head count, and a negative destination marks a free
 * slot. The counter m_sdwC encodes the state: zero or more is progress on a non-train leg,
 * Int32.MinValue is waiting at a station, -1-ti is aboard train ti, and other negatives count up
 * to a delayed start. advance moves groups each tick and queues those reaching train legs, while
 * takeTrain and trainGetOff move groups on and off a train at its current station. Station waiting
 * lists and train passenger counts mirror this pool and are rebuilt by the renew methods; the
 * setAry methods restore the pool column by column, with setAry called first.
 */
using System;

class Traveler: JObject {

	/// <summary>
	/// Slot indices are handed to Station.addWaitingRide and stored in merge markers, so freed
	/// slots are reused in place rather than compacted.
	/// </summary>
	public static Traveler[] obj;
	/// <summary>
	/// Upper bound on the pool length; getNewIndex stops growing the array once it is reached.
	/// </summary>
	public static int m_max;
	/// <summary>
	/// Divisor in trainGetOff's staggered start delay, so it must be nonzero.
	/// </summary>
	public static int m_timesc;

	/// <summary>
	/// -1 marks a free slot. Other negatives come from integrateWaitingRide and keep the
	/// merged-into slot index in the low 15 bits.
	/// </summary>
	public short m_swDI;
	public sbyte m_sbDTI;
	public sbyte m_sbTRI;
	/// <summary>
	/// State and progress counter; see the overview for how its value ranges map to states.
	/// </summary>
	public int m_sdwC;
	public short m_swNP;

	/// <summary>
	/// Copies the whole position and state of tr, so the copy waits or rides exactly where tr does,
	/// but carries p people.
	/// </summary>
	public Traveler(Traveler tr, int p) {
		m_swDI = tr.m_swDI;
		m_sbDTI = tr.m_sbDTI;
		m_sbTRI = tr.m_sbTRI;
		m_sdwC = tr.m_sdwC;
		m_swNP = (short)p;
	}

	public Traveler(int di, int c, int np) {
		m_swDI = (short)di;
		m_sdwC = c;
		m_swNP = (short)np;
	}

	public Traveler() {
	}

	/// <summary>
	/// Returns the new slot, -1 for a negative destination, or -2 when the pool is at m_max; ft
	/// becomes the starting counter, so a negative ft delays the start.
	/// </summary>
	public static int add(int di, int ft, int np) {
		if (di < 0)
			return -1;
		int t = getNewIndex();
		if (t < 0)
			return -2;
		obj[t] = new Traveler(di, ft, np);
		return t;
	}

	public static int count() {
		int n = 0;
		for (int i = size() - 1; i >= 0; i--)
			if (obj[i].isValid() != 0)
				n++;
		return n;
	}

	public static int getMerge(int i) {
		int r = obj[i].getMerge();
		return r;
	}

	/// <summary>
	/// For example, after merging into slot 5, m_swDI is -32763, and -32763 &amp; 0x7fff gives 5
	/// back.
	/// </summary>
	public int getMerge() {
		if (m_swDI >= 0)
			return -1;
		return m_swDI & 0x7fff;
	}

	/// <summary>
	/// Reuses the first free slot, otherwise appends one slot. The appended slot is null until the
	/// caller assigns it.
	/// </summary>
	public static int getNewIndex() {
		int i;
		for (i = 0;
				i < size();
				i++)
			if (obj[i].isValid() == 0)
				return i;
		if (i >= m_max)
			return -1;
		resize(i + 1);
		return i;
	}

	public static void advance(int ac) {
		for (int i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0)
				continue;
			// Train legs are not advanced by time. A group that has just reached one (counter
			// still >= 0) either joins a matching waiting group or is queued at its station.
			if (Destination.isTrain(obj[i].m_swDI, obj[i].m_sbDTI) != 0) {
				if (obj[i].m_sdwC >=  0) {
					if (obj[i].integrateWaitingRide() != 0)
						continue;
					int s = obj[i].getRouteStation();
					Station.addWaitingRide(s, i);
					// Once waiting, the counter stays at MinValue until takeTrain sets the aboard
					// value.
					obj[i].m_sdwC = Int32.MinValue;
				}
				continue;
			}
			// Legs are consumed while enough counter remains, e.g. counter 5 plus ac 10 is 15; a
			// leg of 12 leaves 3 and the next leg of 8 stops the loop.
			obj[i].m_sdwC += ac;
			while (obj[i].isLeave() != 0) {
				int sc = Destination.getScheduledSpeedRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI);
				if (obj[i].m_sdwC < sc)
					break;
				obj[i].m_sdwC -= sc;
				sbyte s = obj[i].m_sbTRI;
				s++;
				obj[i].m_sbTRI = s;
				if (Destination.isEndRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI) == 0)
					continue;
				// At the end of a route the leg index resets and the transfer index advances. Past
				// the last transfer the group is marked invalid; before it, the same group is taken
				// again at once (i++ against the loop's i--), so a train transfer queues it now.
				obj[i].m_sbTRI = 0;
				s = obj[i].m_sbDTI;
				s++;
				obj[i].m_sbDTI = s;
				if (Destination.isEndTransfer(obj[i].m_swDI, obj[i].m_sbDTI) == 0) {
					i++;
					break;
				}
				obj[i].m_swDI = -1;
				break;
			}
		}
	}

	/// <summary>
	/// Returns -1 without a copy when no slot is free.
	/// </summary>
	public int createClone(int p) {
		int i = getNewIndex();
		if (i < 0)
			return -1;
		obj[i] = new Traveler(this, p);
		return i;
	}

	public float getAngle() {
		float r = Destination.getAngle(m_swDI, m_sbDTI, m_sbTRI);
		return r;
	}

	public int getAngleZ() {
		int r = 0;
		return r;
	}

	public static int[] getTakeTrainList(int ti) {
		int[] r = null;
		r = new int[0];
		for (int i = 0; i < size(); i++) {
			if (Destination.isTrain(obj[i].m_swDI, obj[i].m_sbDTI) == 0)
				continue;
			// Picks out train-leg groups aboard train ti.
			if (obj[i].m_sdwC == -1 - ti)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	public static int getRouteStation(int i) {
		// The low 14 bits of a route entry give the station. This static form reads the current
		// leg, while the instance form below reads leg 0.
		int r = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;
		return r;
	}

	public int getRouteStation() {
		int r = getRoute(0) & 0x3fff;
		return r;
	}

	public int getStationIndex(int tri) {
		// Transfer route entries are offset by 16384, just above the 0x3fff mask, and the offset
		// is removed here.
		int r = Transfer.getRI(getTransferIndex(), tri) - 16384;
		return r;
	}

	public int getStationIndexEnd() {
		int r = Transfer.getRIEnd(getTransferIndex()) - 16384;
		return r;
	}

	public J_String getStationName(int tri) {
		J_String r = Station.getName(getStationIndex(tri));
		return r;
	}

	public J_String getStationNameEnd() {
		J_String r = Station.getName(getStationIndexEnd());
		return r;
	}

	public int getTypeStart() {
		int r = Destination.getTypeStart(m_swDI);
		return r;
	}

	public int getTypeEnd() {
		int r = Destination.getTypeEnd(m_swDI);
		return r;
	}

	/// <summary>
	/// True only for a valid group that is waiting and whose current leg is at station si.
	/// </summary>
	public static byte isStation(int i, int si) {
		byte r;
		if (isValid(i) != 0
				&& isWait(i) != 0
				&& si == getRouteStation(i))
			r = 1;
		else
			r = 0;
		return r;
	}

	/// <summary>
	/// Head counts are summed per final station, e.g. groups of 3 and 4 bound for station 5 yield
	/// the pair (5, 7); stations with no one are skipped.
	/// </summary>
	public static int[] getStationWaitingList(int si) {
		int[] s = null;
		int[] i = null;
		int[] r = null;
		s = new int[Station.size()];
		for (int j = size() - 1; j >= 0; j--)
			if (isStation(j, si) != 0)
				s[obj[j].getRouteEnd() & 0x3fff] += obj[j].m_swNP;
		// Twice the station count is enough room for one pair per station.
		i = new int[Station.size() * 2];
		int p = 0;
		for (int j = 0;
				j < Station.size(); j++)
			if (s[j] > 0) {
				i[p] = j;
				p++;
				i[p] = s[j];
				p++;
			}
		r = TUJLib.arrayresize(i, p);
		// The trimmed pair list is then ordered by TUJLib.sortAry.
		r = TUJLib.sortAry(r, 2, 1, 1);
		return r;
	}

	/// <summary>
	/// Clears the mirrored station and train data along with the pool, so neither keeps stale slot
	/// indices.
	/// </summary>
	public static void init() {
		resize(0);
		Station.clearWaitingRide();
		Train.clearPassenger();
	}

	/// <summary>
	/// Adds this group's people to a valid group waiting at the same destination, transfer step and
	/// leg. This group is then invalidated by a negative m_swDI that still names the target slot.
	/// </summary>
	public byte integrateWaitingRide() {
		for (int i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0)
				continue;
			if (obj[i] == this)
				continue;
			if (obj[i].m_sdwC != Int32.MinValue)
				continue;
			if (obj[i].m_swDI != m_swDI)
				continue;
			if (obj[i].m_sbDTI != m_sbDTI)
				continue;
			if (obj[i].m_sbTRI != m_sbTRI)
				continue;
			obj[i].m_swNP = (short)(obj[i].m_swNP + m_swNP);
			// For example, i = 5 gives -32763: negative, so the slot reads as invalid, while
			// getMerge recovers 5.
			m_swDI = (short)(i | -32768);
			return 1;
		}
		return 0;
	}

	public static byte isMax() {
		byte r;
		if (size() == m_max)
			r = 1;
		else
			r = 0;
		return r;
	}

	/// <summary>
	/// Same test as isStart: a valid group whose counter has run up to zero or more.
	/// </summary>
	public byte isLeave() {
		byte r;
		if (m_swDI >= 0
				&& m_sdwC >= 0)
			r = 1;
		else
			r = 0;
		return r;
	}

	/// <summary>
	/// A valid group still counting up a negative delay. The waiting and aboard values also pass
	/// this test.
	/// </summary>
	public byte isPrepare() {
		byte r;
		if (m_swDI >= 0
				&& m_sdwC < 0)
			r = 1;
		else
			r = 0;
		return r;
	}

	public byte isTrain() {
		byte r = Destination.isTrain(m_swDI, m_sbDTI);
		return r;
	}

	/// <summary>
	/// Re-registers every waiting group at the station of its current leg.
	/// </summary>
	public static void renewStationWaitingRide() {
		Station.clearWaitingRide();
		for (int i = size() - 1; i >= 0; i--)
			if (obj[i].isValid() != 0
					&& obj[i].m_sdwC == Int32.MinValue)
				Station.addWaitingRide(obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff, i);
	}

	public static void renewTrainPassenger() {
		Train.clearPassenger();
		for (int i = size() - 1; i >= 0; i--) {
			// Moving groups give a negative ti. For waiting groups, negating MinValue wraps in an
			// unchecked context, so ti is Int32.MaxValue and fails the range test.
			int ti = -obj[i].m_sdwC - 1;
			if (obj[i].isValid() != 0
					&& ti >= 0
					&& ti < Train.size())
				Train.addPassenger(ti, obj[i].m_swNP);
		}
	}

	public static int[] takeTrain(int ti) {
		int[] r = null;
		r = new int[3];
		// The station where train ti currently stands.
		int s = Form.m_st[Train.m_NF[ti]];
		for (int i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0)
				continue;
			if (obj[i].m_sdwC != Int32.MinValue)
				continue;
			int l = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;
			if (l != s)
				continue;
			int ls = obj[i].getRoute(obj[i].m_sbTRI + 1) & 0x3fff;
			// Boards only groups for which ti is the first train found from this stop to the next
			// one on their route.
			if (Train.searchFirstArrive(l, ls) != ti)
				continue;
			// p is the number of people the train takes; 0 ends the loop.
			int p = Train.addPassenger(ti, obj[i].m_swNP);
			int ci;
			if (p == 0)
				break;
			// A partial fit splits the group: e.g. 10 waiting and 6 taken leaves a clone of 4
			// waiting at l. If no slot is free for the clone, the 6 are taken back off the train.
			if (p != obj[i].m_swNP) {
				ci = obj[i].createClone(obj[i].m_swNP - p);
				if (ci < 0) {
					Train.m_iPassenger[ti] = Train.m_iPassenger[ti] - p;
					break;
				}
				obj[i].m_swNP = (short)p;
				Station.addWaitingRide(l, ci);
			}
			Station.delWaitingRide(l, i);
			r[0] += obj[i].m_swNP;
			// Leg 0 marks a trip's first boarding, counted by whether the start is a house.
			if (obj[i].m_sbTRI == 0) {
				if (Map.isHouse(obj[i].getTypeStart()) != 0)
					r[1] += obj[i].m_swNP;
				else
					r[2] += obj[i].m_swNP;
			}
			// TRI now points at the stop where the group gets off.
			obj[i].m_sdwC = -1 - ti;
			sbyte tri = obj[i].m_sbTRI;
			tri++;
			obj[i].m_sbTRI = tri;
		}
		return r;
	}

	/// <summary>
	/// Returns people alighting, then house-end and other-end counts for those whose route ends
	/// here.
	/// </summary>
	public static int[] trainGetOff(int ti) {
		int[] r = null;
		r = new int[3];
		int s = Form.m_st[Train.m_NF[ti]];
		int t = 0;
		for (int i = 0; i < size(); i++) {
			if (obj[i].isValid() == 0)
				continue;
			if (obj[i].m_sdwC != -1 - ti)
				continue;
			int l = obj[i].getRoute(obj[i].m_sbTRI) & 0x3fff;
			if (l != s)
				continue;
			r[0] += obj[i].m_swNP;
			Train.addPassenger(ti, -obj[i].m_swNP);
			// If the route goes on past this stop, the group waits here for its next train and
			// keeps its leg index.
			if (Destination.isEndRoute(obj[i].m_swDI, obj[i].m_sbDTI, obj[i].m_sbTRI + 1) == 0) {
				Station.addWaitingRide(l, i);
				obj[i].m_sdwC = Int32.MinValue;
				continue;
			}
			if (Map.isHouse(obj[i].getTypeEnd()) != 0)
				r[1] += obj[i].m_swNP;
			else
				r[2] += obj[i].m_swNP;
			obj[i].m_sbTRI = 0;
			sbyte dti = obj[i].m_sbDTI;
			dti++;
			obj[i].m_sbDTI = dti;
			// Groups that end a route start one after another: the t-th gets a delay of
			// -t*115200/m_timesc, so the first leaves at once.
			obj[i].m_sdwC = -t * 60 * 60 * 32 / m_timesc;
			t++;
		}
		return r;
	}

	public static int[] getPassengerList(int ti) {
		int[] r = null;
		r = new int[0];
		for (int i = size() - 1; i >= 0; i--)
			if (obj[i].isValid() != 0
					&& ti == -1 - obj[i].m_sdwC)
				r = TUJLib.arrayadd(r, i);
		return r;
	}

	/// <summary>
	/// Aggregates the people aboard by final station into (station, count) pairs before sorting.
	/// </summary>
	public static int[] getPassengerListSort(int ti) {
		int[] r = null;
		int i, j, k;
		int s;
		int[] ar = null;
		ar = getPassengerList(ti);
		r = new int[0];
		for (i = ar.Length - 1; i >= 0; i--) {
			k = ar[i];
			s = obj[k].getStationIndexEnd();
			j = TUJLib.searchIndexColumn(r, 2, 0, s);
			if (j < 0)
				r = TUJLib.arrayadd(r, s, obj[k].m_swNP);
			else
				r[j * 2 + 1] += obj[k].m_swNP;
		}
		r = TUJLib.sortAry(r, 2, 1, 1);
		return r;
	} 

	public int getRoute(int tri) {
		int r = Destination.getRoute(m_swDI, m_sbDTI, tri);
		return r;
	}

	public int getRouteEnd() {
		int r = Destination.getRouteEnd(m_swDI, m_sbDTI);
		return r;
	}

	public int getTransferIndex() {
		int r = Destination.getTI(m_swDI, m_sbDTI);
		return r;
	}

	public int getTransferEnd() {
		int r = Destination.getTIEnd(m_swDI);
		return r;
	} 

	public static int[] getRYX(int i) {
		int[] r;
		if (isValid(i) != 0)
			r = obj[i].getRYX();
		else
			r = null;
		return r;
	}

	public int[] getRYX() {
		int[] r;
		int[] rr = null;
		// Null for invalid groups. Groups aboard a train take the train's position; others take
		// the leg position, falling back to the station for train legs.
		if (m_swDI < 0)
			r = null;
		else if (m_sdwC < 0
				&& m_sdwC != Int32.MinValue
				&& Destination.isTrain(m_swDI, m_sbDTI) != 0)
			r = Train.getRCYX(-m_sdwC - 1, 0);
		else {
			rr = Destination.getRYX(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
			if (rr != null)
				r = rr;
			else if (Destination.isTrain(m_swDI, m_sbDTI) != 0)
				r = Station.getRYX(this.getRouteStation());
			else
				r = null;
		}
		return r;
	}

	/// <summary>
	/// Same choice as getRYX, with -1 standing for no position.
	/// </summary>
	public long getRYXq() {
		long r;
		if (m_swDI < 0)
			r = -1L;
		else if (m_sdwC < 0 && m_sdwC != Int32.MinValue && Destination.isTrain(m_swDI, m_sbDTI) != 0)
			r = Train.getRCYXq(-m_sdwC - 1, 0);
		else {
			long rr = Destination.getRYXq(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
			if (rr >= 0L)
				r = rr;
			else if (Destination.isTrain(m_swDI, m_sbDTI) != 0)
				r = Station.getRYXq(this.getRouteStation());
			else
				r = -1L;
		}
		return r;
	}

	/// <summary>
	/// Unlike the two methods above, this does not check for an invalid group first.
	/// </summary>
	public float[] getRYXf() {
		float[] r;
		if (m_sdwC < 0
				&& m_sdwC != Int32.MinValue
				&& Destination.isTrain(m_swDI, m_sbDTI) != 0)
			r = Train.getRCYXf(-m_sdwC - 1, 0);
		else
			r = Destination.getRYXf(m_swDI, m_sbDTI, m_sbTRI, m_sdwC);
		return r;
	}

	public byte isStart() {
		byte r;
		if (m_swDI >= 0
				&& m_sdwC >= 0)
			r = 1;
		else
			r = 0;
		return r;
	}

	public byte isUseDestination(int[] da) {
		for (int i = da.Length - 1; i >= 0; i--)
			if (m_swDI == da[i])
				return 1;
		return 0;
	}

	public static byte isUseDestination(int di) {
		for (int i = size() - 1; i >= 0; i--)
			if (obj[i].isValid() != 0
					&& obj[i].m_swDI == di)
				return 1;
		return 0;
	}

	/// <summary>
	/// Bounds-checked, so any index is accepted.
	/// </summary>
	public static byte isValid(int i) {
		byte r;
		if (i >= 0
				&& i < size()
				&& obj[i].m_swDI >= 0)
			r = 1;
		else
			r = 0;
		return r;
	}

	public byte isValid() {
		byte r;
		if (m_swDI >= 0)
			r = 1;
		else
			r = 0;
		return r;
	}

	/// <summary>
	/// No bounds check here, unlike isValid.
	/// </summary>
	public static byte isWait(int i) {
		byte r;
		if (obj[i].m_sdwC == Int32.MinValue)
			r = 1;
		else
			r = 0;
		return r;
	}

	/// <summary>
	/// The slot becomes free for getNewIndex; station and train mirrors are not updated here.
	/// </summary>
	public void remove() {
		m_swDI = -1;
	}

	public static void remove_Destination(int[] da) {
		for (int i = size() - 1; i >= 0; i--)
			if (obj[i].isUseDestination(da) != 0)
				obj[i].remove();
	}

	/// <summary>
	/// Removing a station cascades to transfers, destinations and the groups using them. The
	/// mirrors are rebuilt afterwards so that they hold no removed groups.
	/// </summary>
	public static void remove_Station(int si) {
		remove_Destination(Destination.remove_Transfer(Transfer.remove_Station(si)));
		renewTrainPassenger();
		renewStationWaitingRide();
	}

	/// <summary>
	/// Keeps the first min(n, old length) slots. Added slots are null, so they must be filled
	/// before isValid is called on them.
	/// </summary>
	public static void resize(int n) {
		Traveler[] no = null;
		no = new Traveler[n];
		if (n > 0
				&& obj != null) {
			int l;
			if (n < obj.Length)
				l = n;
			else
				l = obj.Length;
			JSystem.arraycopy(obj, 0, no, 0, l);
		}
		obj = no;
	}

	/// <summary>
	/// Returns moving groups inside the square of half-width s, e.g. y=10, x=20, s=2 covers rows
	/// 8..12 and columns 18..22.
	/// </summary>
	public static int[] searchIndex(int y, int x, int s) {
		int[] r = null;
		int[] xy = null;
		r = new int[0];
		for (int i = size() - 1; i >= 0; i--) {
			if (obj[i].isValid() == 0)
				continue;
			if (obj[i].isStart() == 0)
				continue;
			xy = obj[i].getRYX();
			if (xy == null)
				continue;
			if (xy[0] >= y - s
					&& xy[0] <= y + s
					&& xy[1] >= x - s
					&& xy[1] <= x + s)
				r = TUJLib.arrayadd(r, i);
		}
		return r;
	}

	/// <summary>
	/// Returns the highest-indexed group waiting at si bound for station di, or -1.
	/// </summary>
	public static int searchIndex_st(int si, int di) {
		for (int i = size() - 1; i >= 0; i--)
			if (isStation(i, si) != 0
					&& (obj[i].getRouteEnd() & 0x3fff) == di)
				return i;
		return -1;
	}

	/// <summary>
	/// Drops everyone aboard train ti before Train.setNonPlacement is told.
	/// </summary>
	public static void setTrainNonPlacement(int ti) {
		for (int i = 0; i < size(); i++) {
			if (obj[i].isValid() == 0)
				continue;
			if (obj[i].m_sdwC != -1 - ti)
				continue;
			obj[i].m_swDI = -1;
		}
		Train.setNonPlacement(ti);
	}

	public static void setTrainNonPlacement_RZYX(int rz, int ry, int rx) {
		setTrainNonPlacement_Rail(Rail.getAll_RZYX(rz, ry, rx));
	}

	public static void setTrainNonPlacement_Rail(int rn) {
		for (int i = 0; i < Train.size(); i++) {
			if (Train.obj[i].isValid() == 0)
				continue;
			// Walks train i's linked list through Train_rs.m_ac until -1, matching either of the
			// entry's two rail indices.
			for (int tsi = Train.obj[i].m_rs; tsi != -1; tsi = Train_rs.m_ac[tsi * 2 + 1])
				if ((Train_rs.m_ari[tsi * 2] & 0x3fff) == rn
						|| (Train_rs.m_ari[tsi * 2 + 1] & 0x3fff) == rn)
					setTrainNonPlacement(i);
		}
	}

	public static void setTrainNonPlacement_Rail(int[] rn) {
		// Entries come in records of five ints, with the rail index first.
		for (int i = 0; i < rn.Length; i += 5)
			setTrainNonPlacement_Rail(rn[i]);
	}

	public static int size() {
		int r = obj.Length;
		return r;
	}

	public static short[] getAry_DI() {
		int i;
		short[] r = null;
		r = new short[obj.Length];
		for (i = 0;
				i < obj.Length;
				i++)
			r[i] = obj[i].m_swDI;
		return r;
	}

	public static sbyte[] getAry_DTI() {
		int i;
		sbyte[] r = null;
		r = new sbyte[obj.Length];
		for (i = 0;
				i < obj.Length;
				i++)
			r[i] = obj[i].m_sbDTI;
		return r;
	}

	public static sbyte[] getAry_TRI() {
		int i;
		sbyte[] r = null;
		r = new sbyte[obj.Length];
		for (i = 0;
				i < obj.Length;
				i++)
			r[i] = obj[i].m_sbTRI;
		return r;
	}

	public static int[] getAry_FT() {
		int i;
		int[] r = null;
		r = new int[obj.Length];
		for (i = 0;
				i < obj.Length;
				i++)
			r[i] = obj[i].m_sdwC;
		return r;
	}

	public static short[] getAry_NP() {
		int i;
		short[] r = null;
		r = new short[obj.Length];
		for (i = 0;
				i < obj.Length;
				i++)
			r[i] = obj[i].m_swNP;
		return r;
	}

	/// <summary>
	/// Must precede the setAry_ column setters, which write into existing objects. A source longer
	/// than the pool raises IndexOutOfRangeException.
	/// </summary>
	public static void setAry(int size) {
		resize(size);
		for (int i = 0;
				i < size;
				i++)
			obj[i] = new Traveler();
	}

	public static void setAry_DI(short[] src) {
		for (int i = 0;
				i < src.Length;
				i++)
			obj[i].m_swDI = src[i];
	}

	public static void setAry_DTI(sbyte[] src) {
		for (int i = 0;
				i < src.Length;
				i++)
			obj[i].m_sbDTI = src[i];
	}

	public static void setAry_TRI(sbyte[] src) {
		for (int i = 0;
				i < src.Length;
				i++)
			obj[i].m_sbTRI = src[i];
	}

	public static void setAry_FT(int[] src) {
		for (int i = 0;
				i < src.Length;
				i++)
			obj[i].m_sdwC = src[i];
	}

	public static void setAry_NP(short[] src) {
		for (int i = 0;
				i < src.Length;
				i++)
			obj[i].m_swNP = src[i];
	}

}
