/*
 * Keeps the map view, the game clock and the per-frame drawing of the canvas. renewBlockSize sets
 * the zoom, and the screen-position helpers convert between map cells, fine units and pixels with
 * the view centre in m_sdwa[15], m_sdwa[16]. prePaint renews the put area before paint and
 * execPaint draw a frame. nextFrame advances simulation time and calls putDT, which rolls the
 * date, pays daily and monthly costs and closes the business year. It also sends people out of
 * blocks through departH and departO. The cursor methods preview regions, lines and rails and
 * total their cost in m_sqwCost, and most members share the m_swa, m_sba, m_sdwa and m_la arrays
 * and the m_bPaint and m_bRepaint flags.
 */
using System;

internal partial class MainCanvas
{
	/// <summary>
	/// Changes the zoom step m_swa[2] by a and recomputes m_iBlockSize, the pixels per map cell,
	/// and the dia cell sizes. Returns 1 when the size changed or the step is held at a limit, 0
	/// otherwise.
	/// </summary>
	public byte renewBlockSize(int a)//byte
	{
		byte result;
		// A zero m_swa[0] would divide by zero when minbs is computed, so it ends here with every
		// size left as it was.
		if (this.m_swa[0] == 0)
		{
			result = 0;
		}
		else
		{
			// Dia cell height: the height below the dia window's y position, less one small font
			// line, shared over m_sba[25] rows and at least 7 pixels.
			int dh = this.getHeight() - TUWnd.m_iaY[this.m_iWndDiaM] - this.getFontSizeSmall();
			if (7 > dh / this.m_sba[25])
			{
				this.m_iDiaSizeY = 7;
			}
			else
			{
				this.m_iDiaSizeY = dh / this.m_sba[25];
			}
			// Dia cell width: the width less three small font sizes, shared over
			// Sub.getDiaColumn() columns and at least 2 pixels.
			int dw = this.getWidth() - this.getFontSizeSmall() * 3;
			if (2 > dw / Sub.getDiaColumn())
			{
				this.m_iDiaSizeX = 2;
			}
			else
			{
				this.m_iDiaSizeX = dw / Sub.getDiaColumn();
			}
			int minside;
			if (this.getHeight() < this.getWidth())
			{
				minside = this.getHeight();
			}
			else
			{
				minside = this.getWidth();
			}
			// A canvas with a zero side returns 0 without touching the zoom step.
			if (minside == 0)
			{
				result = 0;
			}
			else
			{
				int iBlockSize = this.m_iBlockSize;
				// The step never drops below 1, and it is held at 116 only when m_sba[5] is above
				// 1.
				this.m_swa[2] += (short)a;
				if (this.m_swa[2] <= 1)
				{
					this.m_swa[2] = 1;
				}
				if (this.m_swa[2] > 116 && this.m_sba[5] > 1)
				{
					this.m_swa[2] = 116;
				}
				int minbs;
				// minbs is the cell size at which m_swa[0] cells span the shorter side, never
				// under 1 pixel.
				if (1 > minside / this.m_swa[0])
				{
					minbs = 1;
				}
				else
				{
					minbs = minside / this.m_swa[0];
				}
				// The rail cursor's screen point is taken before the size changes. The centre is
				// then moved by the cursor's pixel drift, converted to fine units, so the cursor
				// keeps its place on screen while zooming.
				int mY = this.getSYfromRY(this.m_sdwa[13]);
				int mX = this.getSXfromRX(this.m_sdwa[14]);
				int bs;
				// Example: minside 800 and step 10 give 800*8/10/10 = 64 pixels a cell, unless
				// minbs is larger.
				if (minside * 8 / this.m_swa[2] / 10 > minbs)
				{
					bs = minside * 8 / this.m_swa[2] / 10;
				}
				else
				{
					bs = minbs;
				}
				this.m_iBlockSize = bs;
				this.m_sdwa[15] += (this.getSYfromRY(this.m_sdwa[13]) - mY) * this.m_swa[6] / this.m_iBlockSize;
				this.m_sdwa[16] += (this.getSXfromRX(this.m_sdwa[14]) - mX) * this.m_swa[6] / this.m_iBlockSize;
				// These copies of the centre, times 1000, are what setPutArea reads when m_sba[5]
				// is 2 or more.
				this.m_la[15] = this.m_sdwa[15] * 1000L;
				this.m_la[16] = this.m_sdwa[16] * 1000L;
				if (a > 0)
				{
					this.clearGroundID();
				}
				// Result 1 in three cases: the size changed, the size sits at minbs after a
				// positive a, or the step is held at 116 with m_sba[5] above 1.
				if (iBlockSize == this.m_iBlockSize && (this.m_iBlockSize != minbs || a <= 0) && (this.m_swa[2] != 116 || this.m_sba[5] <= 1))
				{
					result = 0;
				}
				else
				{
					result = 1;
				}
			}
		}
		return result;
	}
	public void renewDiaPos()
	{
		this.m_iDiaPos = Sub.getDiaIndex();
	}
	/// <summary>
	/// With force 0 it makes a single try. Otherwise it repeats until a try returns 1.
	/// </summary>
	public void renewDestination(byte force)
	{
		while (this.renewDestination_main() == 0)
		{
			if (force == 0)
			{
				break;
			}
		}
	}
	/// <summary>
	/// Picks a random block and calls Block.getDestination with RND_get(2) as its second argument.
	/// If a destination comes back and neither Traveler nor Car uses it, it is removed from
	/// Destination and from the block and 1 is returned. A negative index or a destination in use
	/// gives 0.
	/// </summary>
	public byte renewDestination_main()
	{
		int n = Sub.m_iBY * Sub.m_iBX;
		int bi = this.RND_get(n);
		this.checkMapVal(bi);
		int di = Block.getDestination(bi, this.RND_get(2));
		byte result;
		if (di < 0)
		{
			result = 0;
		}
		else
		{
			if (Traveler.isUseDestination(di) != 0 || Car.isUseDestination(di) != 0)
			{
				result = 0;
			}
			else
			{
				Destination.del(di);
				Block.delDestination(di);
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Block index of a building's cell: its map row and column divided by Map.m_bms, row-major
	/// over Sub.m_iBX columns. Example: m_bms 8, m_iBX 20, a building at my 17, mx 35 gives 2*20+4
	/// = 44. A negative bu gives -1.
	/// </summary>
	public int toBl_Bu(int bu)
	{
		int bl;
		if (bu < 0)
		{
			bl = -1;
		}
		else
		{
			bl = Building.obj[bu].m_my / Map.m_bms * Sub.m_iBX + Building.obj[bu].m_mx / Map.m_bms;
		}
		return bl;
	}
	/// <summary>
	/// Sends up to p people out of block i's house side over at most four rounds, reusing or
	/// creating the block's house destination. Each round takes createTraveler's return off p.
	/// </summary>
	public void departH(int i, int p)
	{
		int idx;
		for (int round = 0; round < 4; ++round)
		{
			if (p <= 0)
			{
				break;
			}
			int di = Block.getDestinationH(i);
			// A failed creation stores di * 8. While the value is below -1, each call only steps
			// it up by one and leaves. Provided getDestinationH gives back what was stored, a
			// failure of -1 (stored as -8) makes the next seven calls wait before creation is
			// tried again.
			if (di < -1)
			{
				Block.setDestinationH(i, di + 1);
				break;
			}
			else
			{
				if (di < 0)
				{
					idx = Block.getDestinationIdxH(i);
					// After the first round only slot kinds 0 to 2 create further destinations.
					if (round > 0 && idx > 2)
					{
						break;
					}
					int bu;
					if (idx == 3)
					{
						bu = this.rndHouse();
						// p / 2 + 1 never reaches 0: 9 becomes 5 and 1 stays 1. Kind 3 heads for a
						// random house, the others for an office.
						p = p / 2 + 1;
					}
					else
					{
						bu = this.rndOffice();
					}
					di = this.searchDestinationH(i, this.toBl_Bu(bu));
					if (di < 0)
					{
						byte isPark;
						// Kind 0 marks the destination as a park only for a house block. Kind 1
						// marks it as a food store.
						if (idx == 0 && Block.isHouse(i) != 0)
						{
							isPark = 1;
						}
						else
						{
							isPark = 0;
						}
						byte isFoodstore;
						if (idx == 1)
						{
							isFoodstore = 1;
						}
						else
						{
							isFoodstore = 0;
						}
						// The new destination runs from a random house cell of block i to the
						// building chosen above.
						di = this.createDestination(this.rndHouse(i), bu, isFoodstore, isPark);
						if (di < 0)
						{
							Block.setDestinationH(i, di * 8);
							break;
						}
						Block.setDestinationH(i, di);
					}
				}
				else
				{
					// A stored destination that is no longer valid is removed from the block and
					// the call ends without sending anyone.
					if (Destination.isValid(di) == 0)
					{
						Block.delDestination(i, di);
						break;
					}
				}
				// Destinations where isTrain gives 0 halve p once more before createTraveler.
				if (Destination.isTrain(di) == 0)
				{
					p = p / 2 + 1;
				}
				p -= this.createTraveler(di, p);
			}
		}
	}
	/// <summary>
	/// Office-side twin of departH: up to eight rounds, and kind 3 targets an office while the
	/// other kinds target a house. Kind 0 is a park only when the block is not a house block, and
	/// the start is a random office cell of block i. Back-off through di * 8 and the
	/// invalid-destination exit work as in departH.
	/// </summary>
	public void departO(int i, int p)
	{
		int idx;
		for (int round = 0; round < 8; ++round)
		{
			if (p <= 0)
			{
				break;
			}
			int di = Block.getDestinationO(i);
			if (di < -1)
			{
				Block.setDestinationO(i, di + 1);
				break;
			}
			else
			{
				if (di < 0)
				{
					idx = Block.getDestinationIdxO(i);
					if (round > 0 && idx > 2)
					{
						break;
					}
					int bi;
					if (idx == 3)
					{
						bi = this.rndOffice();
						p = p / 2 + 1;
					}
					else
					{
						bi = this.rndHouse();
					}
					di = this.searchDestinationO(i, this.toBl_Bu(bi));
					if (di < 0)
					{
						byte isPark;
						if (idx == 0 && Block.isHouse(i) == 0)
						{
							isPark = 1;
						}
						else
						{
							isPark = 0;
						}
						byte isFoodstore;
						if (idx == 1)
						{
							isFoodstore = 1;
						}
						else
						{
							isFoodstore = 0;
						}
						di = this.createDestination(this.rndOffice(i), bi, isFoodstore, isPark);
						if (di < 0)
						{
							Block.setDestinationO(i, di * 8);
							break;
						}
						Block.setDestinationO(i, di);
					}
				}
				else
				{
					if (Destination.isValid(di) == 0)
					{
						Block.delDestination(i, di);
						break;
					}
				}
				if (Destination.isTrain(di) == 0)
				{
					p = p / 2 + 1;
				}
				p -= this.createTraveler(di, p);
			}
		}
	}
	public int rndHouse(int bi)
	{
		int[] ord = null;
		int bms = Map.m_bms;
		// ord is a random order of the block's m_bms*m_bms cell offsets, so the first house found
		// is a random one. bu stays -1 when the block has none.
		ord = Sub.RND_getAry(bms * bms);
		int bu = -1;
		for (int i = 0; i < Map.m_bms * Map.m_bms; i++)
		{
			// Block row and column times m_bms give the block's top-left map cell; the ord entry
			// adds the offset inside the block.
			int my = bi / Sub.m_iBX * Map.m_bms + ord[i] / Map.m_bms;
			int mx = bi % Sub.m_iBX * Map.m_bms + ord[i] % Map.m_bms;
			if (Map.isHouse(my, mx) != 0)
			{
				bu = Building.searchIndex_myx(my, mx);
				break;
			}
		}
		return bu;
	}
	public int rndHouse()
	{
		return Building.nextHouse();
	}
	/// <summary>
	/// Same scan as rndHouse(bi), looking for an office cell.
	/// </summary>
	public int rndOffice(int bi)
	{
		int[] ord = null;
		int bms = Map.m_bms;
		ord = Sub.RND_getAry(bms * bms);
		int bu = -1;
		for (int i = 0; i < Map.m_bms * Map.m_bms; i++)
		{
			int my = bi / Sub.m_iBX * Map.m_bms + ord[i] / Map.m_bms;
			int mx = bi % Sub.m_iBX * Map.m_bms + ord[i] % Map.m_bms;
			if (Map.isOffice(my, mx) != 0)
			{
				bu = Building.searchIndex_myx(my, mx);
				break;
			}
		}
		return bu;
	}
	public int rndOffice()
	{
		return Building.nextOffice();
	}
	/// <summary>
	/// House map types are 28 to 39, the same range getConstructionCost prices.
	/// </summary>
	public byte isHouse(int t)
	{
		byte result;
		if (t >= 28 && t <= 39)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Office map types are 40 to 51.
	/// </summary>
	public byte isOffice(int t)
	{
		byte result;
		if (t >= 40 && t <= 51)
		{
			result = 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}
	/// <summary>
	/// Counts run at 60 a second. Example: 90 counts give 90*1000/60 = 1500 ms.
	/// </summary>
	public long getMS(long c)
	{
		return c * 1000L / 60L;
	}
	public long getMS()
	{
		return this.getMS(this.m_la[0]);
	}
	/// <summary>
	/// One Calendar is created on first use and shared by later calls. putDT resets its time each
	/// frame.
	/// </summary>
	public Calendar getCalendar()
	{
		if (this.g_calendar == null)
		{
			this.g_calendar = Calendar.getInstance();
		}
		return this.g_calendar;
	}
	/// <summary>
	/// Shows the clock and the date, then settles the day, month and business-year changes against
	/// the previous call's fields. Returns 1 only when the business year closes.
	/// </summary>
	public byte putDT()
	{
		Calendar calendar = this.getCalendar();
		calendar.setTimeInMillis(this.getMS());
		TUWnd.setString(this.m_iWndTime, 0, this.getTimeChars_main(calendar));
		// The year is shown as get(1) - 1969, padded with spaces to two places, as in "1年 4月 1日".
		this.IntToJString(this.g_wca9, 0, calendar.get(1) - 1969, 2, ' ');
		this.g_wca9[2] = '年';
		this.IntToJString(this.g_wca9, 3, calendar.get(2) + 1, 2, ' ');
		this.g_wca9[5] = '月';
		this.IntToJString(this.g_wca9, 6, calendar.get(3), 2, ' ');
		this.g_wca9[8] = '日';
		TUWnd.setString(this.m_iWndDate, 0, this.g_wca9);
		// A new hour asks for a repaint.
		if (this.m_iBeforeHour != calendar.get(4))
		{
			this.m_bRepaint = 1;
		}
		byte result = 0;
		// m_iBeforeDay is 0 before the first call, so starting up does not count as a day change.
		if (this.m_iBeforeDay != 0 && this.m_iBeforeDay != calendar.get(3))
		{
			// The day's counters move to their previous-day slots and start again at 0.
			this.m_sdwa[3] = this.m_sdwa[0];
			this.m_sdwa[0] = 0;
			this.m_sdwa[9] = this.m_sdwa[6];
			this.m_sdwa[6] = 0;
			for (int i = 0; i < Train.size(); i++)
			{
				Train.m_IncomeD[i] = 0L;
			}
			// Daily upkeep is 20 for each station that is not a yard, 2 for each yard and 30 for
			// each StBuild. Each amount is taken from the fund and added to the year's costs in
			// m_la[12].
			this.addFund(-(long)Station.countNoYard() * 20L);
			this.m_la[12] += Station.countNoYard() * 20L;
			this.addFund(-(long)Station.countYard() * 2L);
			this.m_la[12] += Station.countYard() * 2L;
			this.addFund(-(long)StBuild.count() * 30L);
			this.m_la[12] += StBuild.count() * 30L;
		}
		if (this.m_iBeforeMonth != 0 && this.m_iBeforeMonth != calendar.get(2) + 1)
		{
			for (int i = 0; i < Train.size(); i++)
			{
				if (Train.isValid(i) != 0)
				{
					// Depreciation is a train's value this month less its value next month. It
					// lowers the train assets m_lAssetsT and is added to m_la[12]. Stations do the
					// same against m_la[5].
					long dep = Train.getValue(i, this.getYM()) - Train.getValue(i, this.getYM() + 1);
					this.m_lAssetsT -= dep;
					this.m_la[12] += dep;
				}
			}
			for (int i = 0; i < Station.size(); i++)
			{
				if (Station.isValid(i) != 0)
				{
					long dep = Station.getValue(i, this.getYM()) - Station.getValue(i, this.getYM() + 1);
					this.m_la[5] -= dep;
					this.m_la[12] += dep;
				}
			}
			// Month-end snapshots of the assets by kind. putAccount shows them.
			this.m_la[4] = this.m_lAssetsT;
			this.m_la[6] = this.m_la[5];
			this.m_la[8] = this.m_la[7];
			this.m_la[10] = this.m_la[9];
			this.m_sdwa[4] = this.m_sdwa[1];
			this.m_sdwa[1] = 0;
			this.m_sdwa[10] = this.m_sdwa[7];
			this.m_sdwa[7] = 0;
			for (int i = 0; i < Train.size(); i++)
			{
				Train.m_IncomeM[i] = 0L;
			}
			// The running costs gathered in m_la[2] (addExpense) are paid at the month's end and
			// summed for the business year in m_la[11].
			this.addFund(-this.m_la[2]);
			this.m_la[11] += this.m_la[2];
			this.m_la[2] = 0L;
			// A negative fund is charged one hundredth of itself. Example: m_la[1] of -50000 takes
			// 500 more from the fund and adds 500 to m_la[12].
			if (this.m_la[1] < 0L)
			{
				this.m_la[12] -= this.m_la[1] / 100L;
				this.addFund(this.m_la[1] / 100L);
			}
			for (int i = 0; i < Station.size(); i++)
			{
				if (Station.isYard(i) == 0)
				{
					// For non-yard stations, the month's count becomes last month's and the new
					// month starts at 0.
					Station.m_PLM[i] = Station.m_PTM[i];
					Station.m_PTM[i] = 0;
				}
			}
			// The month just ended was 3, so the business year closes. The year counters move, and
			// putStatus and putAccount fill their windows before the year totals are cleared.
			if (this.m_iBeforeMonth == 3)
			{
				this.m_sdwa[5] = this.m_sdwa[2];
				this.m_sdwa[2] = 0;
				this.m_sdwa[11] = this.m_sdwa[8];
				this.m_sdwa[8] = 0;
				for (int i = 0; i < Train.size(); i++)
				{
					Train.m_IncomeY[i] = 0L;
				}
				long r = this.putStatus();
				this.putAccount();
				this.m_la[11] = 0L;
				this.m_la[12] = 0L;
				// The status window is shown (m_bCStatus) and m_iAccountWait is set to 20000.
				this.m_iAccountWait = 20000;
				this.m_bCStatus = 1;
				result = 1;
				// A capital state of 4 with a negative year result moves to 5.
				if (this.m_iCapitalState == 4 && r < 0L)
				{
					this.m_iCapitalState = 5;
				}
			}
			// At the end of month 5, m_la[13] is paid from the fund before setFund.
			if (this.m_iBeforeMonth == 5)
			{
				this.addFund(-this.m_la[13]);
				this.setFund();
			}
		}
		// These fields are what the next call compares against.
		this.m_iBeforeSecond = calendar.get(6);
		this.m_iBeforeMinute = calendar.get(5);
		this.m_iBeforeHour = calendar.get(4);
		this.m_iBeforeDay = calendar.get(3);
		this.m_iBeforeMonth = calendar.get(2) + 1;
		this.m_iBeforeYear = calendar.get(1) - 1969;
		return result;
	}
	/// <summary>
	/// Uses its own Calendar, so the shared one from getCalendar keeps its time.
	/// </summary>
	public void getTimeString(ref J_String a, long cnt)
	{
		Calendar calendar = null;
		calendar = Calendar.getInstance();
		long millisec = cnt * 1000L / 60L;
		calendar.setTimeInMillis(millisec);
		this.getTimeString_main(ref a, calendar);
	}
	/// <summary>
	/// Text width picks the detail: 25 or more gives "hh:mm:ss.t", 23 or 24 gives "hh:mm:ss", and
	/// less gives "hh:mm".
	/// </summary>
	public void getTimeString_main(ref J_String a, Calendar c)
	{
		int textWidth = this.getTextWidth();
		if (textWidth >= 25)
		{
			this.createTimeString(ref a, c.get(4), c.get(5), c.get(6), c.get(7));
		}
		else
		{
			if (textWidth >= 23)
			{
				this.createTimeString(ref a, c.get(4), c.get(5), c.get(6));
			}
			else
			{
				this.createTimeString(ref a, c.get(4), c.get(5));
			}
		}
	}
	public char[] getTimeChars_main(Calendar c)
	{
		int textWidth = this.getTextWidth();
		char[] result;
		if (textWidth >= 25)
		{
			result = this.createTimeChars(c.get(4), c.get(5), c.get(6), c.get(7));
		}
		else
		{
			if (textWidth >= 23)
			{
				result = this.createTimeChars(c.get(4), c.get(5), c.get(6));
			}
			else
			{
				result = this.createTimeChars(c.get(4), c.get(5));
			}
		}
		return result;
	}
	/// <summary>
	/// Adds a dot and one tenths digit to the seconds form. Example: 750 ms gives 12:05:09.7.
	/// </summary>
	public void createTimeString(ref J_String a, int h, int m, int s, int ms)
	{
		J_String ts = null;
		this.createTimeString(ref ts, h, m, s);
		ts += ".";
		J_String tenth = default(J_String);
		this.IntToJString(ref tenth, ms / 100, 1, (sbyte)'0');
		ts += tenth;
		a = new J_String(ts);
	}
	public void createTimeString(ref J_String a, int h, int m, int s)
	{
		J_String ts = null;
		this.createTimeString(ref ts, h, m);
		ts += ":";
		J_String sec = default(J_String);
		this.IntToJString(ref sec, s, 2, (sbyte)'0');
		ts += sec;
		a = new J_String(ts);
	}
	public void createTimeString(ref J_String a, int h, int m)
	{
		a = new J_String(this.createTimeChars(h, m));
	}
	/// <summary>
	/// Writes into the shared buffer g_wca10 and returns it. The next call of this form overwrites
	/// the result, so it must be used first. Layout: hours at 0, minutes at 3, seconds at 6, tenths
	/// at 9.
	/// </summary>
	public char[] createTimeChars(int h, int m, int s, int ms)
	{
		this.IntToJString(this.g_wca10, 0, h, 2, '0');
		this.g_wca10[2] = ':';
		this.IntToJString(this.g_wca10, 3, m, 2, '0');
		this.g_wca10[5] = ':';
		this.IntToJString(this.g_wca10, 6, s, 2, '0');
		this.g_wca10[8] = '.';
		this.IntToJString(this.g_wca10, 9, ms / 100, 1, '0');
		return this.g_wca10;
	}
	/// <summary>
	/// Fills and returns the shared buffer g_wca8 as "hh:mm:ss".
	/// </summary>
	public char[] createTimeChars(int h, int m, int s)
	{
		this.IntToJString(this.g_wca8, 0, h, 2, '0');
		this.g_wca8[2] = ':';
		this.IntToJString(this.g_wca8, 3, m, 2, '0');
		this.g_wca8[5] = ':';
		this.IntToJString(this.g_wca8, 6, s, 2, '0');
		return this.g_wca8;
	}
	/// <summary>
	/// Fills and returns the shared buffer g_wca5 as "hh:mm".
	/// </summary>
	public char[] createTimeChars(int h, int m)
	{
		this.IntToJString(this.g_wca5, 0, h, 2, '0');
		this.g_wca5[2] = ':';
		this.IntToJString(this.g_wca5, 3, m, 2, '0');
		return this.g_wca5;
	}
	public void callPaint()
	{
		this.repaint();
	}
	/// <summary>
	/// Clears the repaint request. Outside state 21 it only repaints.
	/// </summary>
	public void prePaint()
	{
		this.m_bRepaint = 0;
		if (this.m_iState != 21)
		{
			this.callPaint();
		}
		else
		{
			// The put area is renewed when its range moved or an earlier renewal is still pending.
			// A refused renewal returns without painting and leaves m_bRenewPutArea set, so the
			// next call tries again.
			if (this.setPutArea() != 0)
			{
				this.m_bRenewPutArea = 1;
			}
			if (this.m_bRenewPutArea != 0)
			{
				if (this.renewPutArea() == 0)
				{
					return;
				}
			}
			// m_bWaitingPaint stays set until execPaint has drawn. Meanwhile renewPutArea refuses
			// to run.
			this.m_bWaitingPaint = 1;
			this.callPaint();
		}
	}
	/// <summary>
	/// Works out which 8-cell squares around the view centre must be drawn and stores them in
	/// m_iPFY to m_iPTX and Map.m_rfy to m_rtx. Returns 1 when that range changed.
	/// </summary>
	public byte setPutArea()
	{
		if (this.getWidth() == 0 || this.getHeight() == 0)
		{
			return 0;
		}
		// The reach grows with the zoom step, 90 fine units a step, and is stretched along the
		// longer side. Example: step 10 on 800 by 600 gives rx 900*800/600 = 1200 and ry 900, so r
		// is 1200.
		int ry = this.m_swa[2] * 90;
		int rx = this.m_swa[2] * 90;
		if (this.getWidth() < this.getHeight())
		{
			ry = ry * this.getHeight() / this.getWidth();
		}
		else
		{
			rx = rx * this.getWidth() / this.getHeight();
		}
		int r;
		if (ry > rx)
		{
			r = ry;
		}
		else
		{
			r = rx;
		}
		// rad is in cells. Mode 4 widens it by half, modes 0 and 1 cut it to three quarters, and
		// it never drops below 8. Example: r 1200 with m_swa[6] of 100 gives 13.
		int rad = r / this.m_swa[6] + 1;
		if (this.m_sba[5] == 4)
		{
			rad = rad * 3 / 2;
		}
		else
		{
			if (this.m_sba[5] < 2)
			{
				rad = rad * 3 / 4;
			}
		}
		int rad8;
		if (rad > 8)
		{
			rad8 = rad;
		}
		else
		{
			rad8 = 8;
		}
		rad = rad8;
		int cy;
		int cx;
		if (this.m_sba[5] < 2)
		{
			cy = this.m_sdwa[15];
			cx = this.m_sdwa[16];
		}
		else
		{
			cy = (int)(this.m_la[15] / 1000L);
			cx = (int)(this.m_la[16] / 1000L);
		}
		Put3D.setCYX(cy, cx);
		// Range in 8-cell squares. Example: centre 5000 fine units with m_swa[6] 100 is cell 50,
		// so rows run from (50-13)/8 = 4 to (50+13)/8 = 7.
		int fy = (cy / this.m_swa[6] - rad) / 8;
		int fx = (cx / this.m_swa[6] - rad) / 8;
		int ty = (cy / this.m_swa[6] + rad) / 8;
		int tx = (cx / this.m_swa[6] + rad) / 8;
		byte result;
		if (this.m_iPFY == fy && this.m_iPFX == fx && this.m_iPTY == ty && this.m_iPTX == tx)
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		this.m_iPFY = fy;
		this.m_iPFX = fx;
		this.m_iPTY = ty;
		this.m_iPTX = tx;
		Map.m_rfy = this.getRYfromMY(this.m_iPFY * 8);
		Map.m_rfx = this.getRXfromMX(this.m_iPFX * 8);
		// The upper bound is the last fine unit of the last square, hence +8 then -1.
		Map.m_rty = this.getRYfromMY(this.m_iPTY * 8 + 8) - 1;
		Map.m_rtx = this.getRXfromMX(this.m_iPTX * 8 + 8) - 1;
		Put3D.setScope((rad + 7) / 8);
		return result;
	}
	/// <summary>
	/// Refuses with 0 while a frame is being drawn or one is waiting, so the rail list is not
	/// rebuilt mid-paint.
	/// </summary>
	public byte renewPutArea()
	{
		byte result;
		if (this.m_bPaint != 0 || this.m_bWaitingPaint != 0)
		{
			result = 0;
		}
		else
		{
			this.renewPutArea_All();
			this.m_bRenewPutArea = 0;
			result = 1;
		}
		return result;
	}
	public void renewPutArea_All()
	{
		Rail.renewPutList();
	}
	/// <summary>
	/// g is kept in g_g for execPaint_main and the cursor methods.
	/// </summary>
	public override void paint(Graphics g)
	{
		this.g_g = g;
		this.execPaint(g);
	}
	/// <summary>
	/// Draws only from state 2 on. A draw asked for while one is running, or inside nextFrame, is
	/// turned into a repaint request.
	/// </summary>
	public void execPaint(Graphics g)
	{
		if (this.m_iState >= 2)
		{
			if (MainCanvas.m_b2IME != 0)
			{
				this.m_bWaitingPaint = 0;
			}
			else
			{
				if (this.m_bPaint == 1 || this.m_bNextFrame == 1)
				{
					this.m_bRepaint = 1;
				}
				else
				{
					this.m_bPaint = 1;
					this.m_bRepaint = 0;
					// The graphics is locked for the whole frame. The same s_tug is shared by
					// TUW_Text and TUWnd so every window draws on this g.
					g.@lock();
					this.s_tug.m_g = g;
					TUW_Text.m_tug = this.s_tug;
					TUWnd.m_tug = TUW_Text.m_tug;
					this.s_tug.setFont(this.getDJFont());
					this.execPaint_main();
					g.unlock(1);
					// m_dwPaintTime records when the frame ended.
					this.m_dwPaintTime = Module1.timeGetTime();
					this.m_bPaint = 0;
					this.m_bWaitingPaint = 0;
				}
			}
		}
	}
	/// <summary>
	/// Pixel of a cell from the view centre's whole cell, without flipping rows as getPYfromMY
	/// does. Example: centre 1250 with m_swa[6] 100 is cell 12, and y 15 with 20-pixel cells on a
	/// 600-high screen gives 60+300 = 360.
	/// </summary>
	public int getCursorY(int y)
	{
		return (y - this.m_sdwa[15] / this.m_swa[6]) * this.m_iBlockSize + this.getHeight() / 2;
	}
	public int getCursorX(int x)
	{
		return (x - this.m_sdwa[16] / this.m_swa[6]) * this.m_iBlockSize + this.getWidth() / 2;
	}
	/// <summary>
	/// Map cursor: in 2D, m_swa[4], m_swa[5] are framed by three nested rectangles. The "(x,y)"
	/// text is right-aligned at half a font width a character.
	/// </summary>
	public void putCursorM(Graphics g)
	{
		if (this.m_sba[5] < 2)
		{
			int py = this.getPYfromMY(this.m_swa[4]) - this.m_iBlockSize;
			int sx = this.getSXfromMX(this.m_swa[5]);
			this.s_tug.setColor(0);
			g.drawRect(sx - 2, py - 2, this.m_iBlockSize + 4, this.m_iBlockSize + 4);
			g.drawRect(sx, py, this.m_iBlockSize, this.m_iBlockSize);
			this.s_tug.setColor(16777215);
			g.drawRect(sx - 1, py - 1, this.m_iBlockSize + 2, this.m_iBlockSize + 2);
		}
		if (this.g_putCursorM == null)
		{
			this.g_putCursorM = new char[16];
		}
		int len = 0;
		this.g_putCursorM[len] = '(';
		len++;
		len = this.IntToJString(this.g_putCursorM, len, this.m_swa[5], 1, '0');
		this.g_putCursorM[len] = ',';
		len++;
		len = this.IntToJString(this.g_putCursorM, len, this.m_swa[4], 1, '0');
		this.g_putCursorM[len] = ')';
		len++;
		TUWnd.m_iaX[this.m_iWndCoordinateM] = this.getWidth() - this.getFontSize() * len / 2;
		TUWnd.m_iaY[this.m_iWndCoordinateM] = this.getCoordinateY();
		TUWnd.setString(this.m_iWndCoordinateM, 0, this.g_putCursorM, 0, len);
		TUWnd2.put(this.m_iWndCoordinateM);
		// With no start cell (m_iFY -1) there is nothing to preview.
		if (this.m_iFY == -1)
		{
			return;
		}
		if (this.m_sba[5] < 2)
		{
			int py = this.getPYfromMY(this.m_iFY) - this.m_iBlockSize;
			int sx = this.getSXfromMX(this.m_iFX);
			this.s_tug.setColor(0);
			g.drawRect(sx - 1, py - 1, this.m_iBlockSize + 2, this.m_iBlockSize + 2);
			this.s_tug.setColor(16776960);
			g.drawRect(sx, py, this.m_iBlockSize, this.m_iBlockSize);
		}
		// The drag kind m_iFT picks the preview. 100, 101, 200 and 400 select a region with s of
		// -1, -2, -10 and -20. 500 and 501 select a line with s of 0 and 1.
		if (this.m_iFT == 100)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -1);
		}
		if (this.m_iFT == 101)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -2);
		}
		if (this.m_iFT == 200)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -10);
		}
		if (this.m_iFT == 400)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -20);
		}
		if (this.m_iFT == 500)
		{
			this.selectLine(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], 0);
		}
		if (this.m_iFT == 501)
		{
			this.selectLine(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], 1);
		}
	}
	/// <summary>
	/// Rail cursor at the fine position m_sdwa[13], m_sdwa[14]. In 2D it gets a framed box and a
	/// cross-hair across the screen, and m_sba[5] 0 draws the lines in another colour.
	/// </summary>
	public void putCursorR(Graphics g)
	{
		if (this.m_iPutChar == 2)
		{
			return;
		}
		if (this.m_sba[5] < 2)
		{
			int py = this.getPYfromRY(this.m_sdwa[13]);
			int sx = this.getSXfromRX(this.m_sdwa[14]);
			this.s_tug.setColor(0);
			g.drawRect(sx - 4, py - 4, 9, 9);
			g.drawRect(sx - 2, py - 2, 5, 5);
			this.s_tug.setColor(16777215);
			g.drawRect(sx - 3, py - 3, 7, 7);
			if (this.m_sba[5] == 0)
			{
				this.s_tug.setColor(10092441);
			}
			g.drawLine(0, py, this.getWidth(), py);
			g.drawLine(sx, 0, sx, this.getHeight());
		}
		if (this.m_iFY == -1)
		{
			this.putCoordinateR();
			return;
		}
		if (this.m_sba[5] < 2)
		{
			int py = this.getPYfromRY(this.m_iFY);
			int sx = this.getSXfromRX(this.m_iFX);
			this.s_tug.setColor(16711680);
			g.drawRect(sx - 5, py - 5, 11, 11);
			g.drawRect(sx - 3, py - 3, 7, 7);
			this.s_tug.setColor(0);
			g.drawRect(sx - 4, py - 4, 9, 9);
		}
		// Kinds 0 to 2 extend the rail and show its cost in the cost window.
		if (this.m_iFT == 0 || (this.m_iFT == 1 || this.m_iFT == 2))
		{
			this.extendRail(0, this.m_iFT);
			this.setWndCost(this.m_sqwCost);
		}
		if (this.m_iFT == 50 || this.m_iFT == 60)
		{
			byte el;
			// The rail counts as elevated when either end's height is above 0.
			if (this.m_iFZ <= 0 && this.m_sdwa[12] <= 0)
			{
				el = 0;
			}
			else
			{
				el = 1;
			}
			this.putRail(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_sdwa[12], this.m_sdwa[13], this.m_sdwa[14], 255, el);
		}
		if (this.m_iFT == 100)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -1);
		}
		if (this.m_iFT == 101)
		{
			this.selectRegion(this.m_iFY, this.m_iFX, this.m_swa[4], this.m_swa[5], -2);
		}
		if (this.m_iFT == 210)
		{
			this.selectRegionR(this.m_iFY, this.m_iFX, this.m_sdwa[13], this.m_sdwa[14]);
		}
		// Kind 300 previews one level above both ends and kind 301 at their own level. A cost of
		// -1 switches to the other colour.
		if (this.m_iFT == 300)
		{
			int c = 16776960;
			if (this.m_sqwCost == -1L)
			{
				c = 16711680;
			}
			this.putRail(this.m_iFZ + 1, this.m_iFY, this.m_iFX, this.m_sdwa[12] + 1, this.m_sdwa[13], this.m_sdwa[14], c, 0);
		}
		if (this.m_iFT == 301)
		{
			int c = 255;
			if (this.m_sqwCost == -1L)
			{
				c = 16711680;
			}
			this.putRail(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_sdwa[12], this.m_sdwa[13], this.m_sdwa[14], c, 0);
		}
		this.putCoordinateR();
	}
	/// <summary>
	/// Starts one font height above the map bottom. When fewer than 18 characters fit across, it
	/// rises 13 sixths of a font for each step of m_sba[4] &amp; 3. Example: a value of 1 with font
	/// 12 gives 12*19/6 = 38 pixels up.
	/// </summary>
	public int getCoordinateY()
	{
		int sixths = 6;
		if (this.getWidth() / this.getFontSize() < 18)
		{
			sixths += (this.m_sba[4] & 3) * 13;
		}
		return this.getMapHeight() - this.getFontSize() * sixths / 6;
	}
	/// <summary>
	/// Type 2 and train cells cost nothing. Type 4 costs the land value, 5 costs it plus 50 and 6
	/// plus 100. House and office types add getConstructionCost, and any other type costs the land
	/// value alone.
	/// </summary>
	public long getPrice(int my, int mx)
	{
		int mapTyp = this.getMapTyp(my, mx);
		long landValue_myx = this.getLandValue_myx(my, mx);
		long result;
		if (mapTyp == 2)
		{
			result = 0L;
		}
		else
		{
			if (Map.isTrain(mapTyp) != 0)
			{
				result = 0L;
			}
			else
			{
				if (mapTyp == 4)
				{
					result = landValue_myx;
				}
				else
				{
					if (mapTyp == 5)
					{
						result = landValue_myx + 50L;
					}
					else
					{
						if (mapTyp == 6)
						{
							result = landValue_myx + 100L;
						}
						else
						{
							long constructionCost = this.getConstructionCost(mapTyp);
							if (constructionCost >= 0L)
							{
								result = landValue_myx + constructionCost;
							}
							else
							{
								result = landValue_myx;
							}
						}
					}
				}
			}
		}
		return result;
	}
	/// <summary>
	/// k is the offset inside the house or office range, and the cost is pow_2(k) * (k + 2) * 5000.
	/// Example: type 30 gives k 2 and pow_2(2) * 4 * 5000. Other types give -1.
	/// </summary>
	public long getConstructionCost(int tp)
	{
		long result;
		if (tp >= 28 && tp <= 39)
		{
			tp -= 28;
			result = this.pow_2(tp) * (tp + 2L) * 5000L;
		}
		else
		{
			if (tp >= 40 && tp <= 51)
			{
				tp -= 40;
				result = this.pow_2(tp) * (tp + 2L) * 5000L;
			}
			else
			{
				result = -1L;
			}
		}
		return result;
	}
	/// <summary>
	/// Walks every cell of the rectangle from (y, x) to (w, v) in either direction, both corners
	/// included, because the break comes after the cell is handled. In 3D modes (m_sba[5] above 1)
	/// cells go into m_iaUseMesh; in 2D they are outlined. Returns the summed land value, while
	/// m_sqwCost gets the cost.
	/// </summary>
	public long selectRegion(int y, int x, int w, int v, int s)
	{
		this.m_iaMeshList = null;
		if (this.m_sba[5] > 1)
		{
			this.m_iaUseMesh = null;
		}
		this.m_sqwCost = 0L;
		long lv = 0L;
		this.s_tug.setColor(6710886);
		for (int i = y; ; i += this.getSign(w - y))
		{
			for (int j = x; ; j += this.getSign(v - x))
			{
				// s of -1 or more means buyable land at getPrice, and an s of 0 or more also sets
				// that map type.
				if (s >= -1)
				{
					if (this.isBuyLand(i, j) != 0)
					{
						if (this.m_sba[5] > 1)
						{
							this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, i, j);
						}
						else
						{
							this.s_tug.m_g.drawRect(this.getSXfromMX(j), this.getPYfromMY(i) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
						}
						this.m_sqwCost += this.getPrice(i, j);
						lv += this.getLandValue_myx(i, j);
						if (s >= 0)
						{
							this.setMapTyp(i, j, s, 1);
						}
					}
				}
				else
				{
					// s from -2 to -9 takes type-2 cells at their land value, and -3 also turns
					// them into type 3.
					if (s > -10)
					{
						if (this.getMapTyp(i, j) == 2)
						{
							if (this.m_sba[5] > 1)
							{
								this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, i, j);
							}
							else
							{
								this.s_tug.m_g.drawRect(this.getSXfromMX(j), this.getPYfromMY(i) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
							}
							this.m_sqwCost += this.getLandValue_myx(i, j);
							if (s == -3)
							{
								this.setMapTyp(i, j, 3, 1);
							}
						}
					}
					else
					{
						// s of -10 takes type-7 cells at 20 each.
						if (s == -10)
						{
							if (this.getMapTyp(i, j) == 7)
							{
								if (this.m_sba[5] > 1)
								{
									this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, i, j);
								}
								else
								{
									this.s_tug.m_g.drawRect(this.getSXfromMX(j), this.getPYfromMY(i) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
								}
								this.m_sqwCost += 20L;
							}
						}
						else
						{
							// Any lower s, such as -20, only lists cells of types 1, 3, 4, 5 and 6
							// in m_iaMeshList, with no cost.
							int mapTyp = this.getMapTyp(i, j);
							switch (mapTyp)
							{
							case 1:
							case 3:
							case 5:
							case 4:
							case 6:
								this.m_iaMeshList = TUJLib.arrayadd(this.m_iaMeshList, i, j);
								if (this.m_sba[5] > 1)
								{
									this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, i, j);
								}
								else
								{
									this.s_tug.m_g.drawRect(this.getSXfromMX(j), this.getPYfromMY(i) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
								}
								break;
							}
						}
					}
				}
				if (j == v)
				{
					break;
				}
			}
			if (i == w)
			{
				break;
			}
		}
		this.m_bRepaint = 1;
		return lv;
	}
	/// <summary>
	/// Cells come from Sub.getUseMeshLine_m as (my, mx) pairs and are walked from the last pair
	/// back. s 0 takes cells where isSetRoad is set, at getPrice. s 1 takes road cells at 100 each.
	/// m_iaMeshList starts empty here, not null.
	/// </summary>
	public void selectLine(int y, int x, int w, int v, int s)
	{
		this.m_iaMeshList = new int[0];
		if (this.m_sba[5] > 1)
		{
			this.m_iaUseMesh = null;
		}
		this.m_sqwCost = 0L;
		this.s_tug.setColor(6710886);
		int[] useMeshLine_m = Sub.getUseMeshLine_m(y, x, w, v);
		for (int i = useMeshLine_m.Length - 2; i >= 0; i -= 2)
		{
			int my = useMeshLine_m[i];
			int mx = useMeshLine_m[i + 1];
			if (s == 0)
			{
				if (this.isSetRoad(my, mx) != 0)
				{
					this.m_iaMeshList = TUJLib.arrayadd(this.m_iaMeshList, my, mx);
					if (this.m_sba[5] > 1)
					{
						this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, my, mx);
					}
					else
					{
						this.s_tug.m_g.drawRect(this.getSXfromMX(mx), this.getPYfromMY(my) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
					}
					this.m_sqwCost += this.getPrice(my, mx);
				}
			}
			else
			{
				if (s == 1)
				{
					if (Map.isRoad(my, mx) != 0)
					{
						this.m_iaMeshList = TUJLib.arrayadd(this.m_iaMeshList, my, mx);
						if (this.m_sba[5] > 1)
						{
							this.m_iaUseMesh = TUJLib.arrayadd(this.m_iaUseMesh, my, mx);
						}
						else
						{
							this.s_tug.m_g.drawRect(this.getSXfromMX(mx), this.getPYfromMY(my) - this.m_iBlockSize, this.m_iBlockSize, this.m_iBlockSize);
						}
						this.m_sqwCost += 100L;
					}
				}
			}
		}
		this.m_bRepaint = 1;
	}
	/// <summary>
	/// 2D only. Converts both fine-unit corners to pixels and swaps them where needed, so drawRect
	/// gets a non-negative width and height.
	/// </summary>
	public void selectRegionR(int fy, int fx, int ty, int tx)
	{
		if (this.m_sba[5] < 2)
		{
			this.s_tug.setColor(6710886);
			fy = this.getPYfromRY(fy);
			fx = this.getSXfromRX(fx);
			ty = this.getPYfromRY(ty);
			tx = this.getSXfromRX(tx);
			int h = ty - fy;
			int w = tx - fx;
			if (h < 0)
			{
				h = -h;
				fy = ty;
			}
			if (w < 0)
			{
				w = -w;
				fx = tx;
			}
			this.s_tug.m_g.drawRect(fx, fy, w, h);
		}
	}
	/// <summary>
	/// Land is buyable unless it is type 2 or a train type, the same cells getPrice counts as free.
	/// </summary>
	public byte isBuyLand(int y, int x)
	{
		int mapTyp = this.getMapTyp(y, x);
		byte result;
		if (mapTyp == 2)
		{
			result = 0;
		}
		else
		{
			if (Map.isTrain(mapTyp) != 0)
			{
				result = 0;
			}
			else
			{
				result = 1;
			}
		}
		return result;
	}
	/// <summary>
	/// Draws the screen of the state: the command windows in their order and the function buttons.
	/// </summary>
	public void execPaint_main()
	{
		this.s_tug.setColor(0x223344);
		this.g_g.fillRect(0, 0, this.getWidth(), this.getHeight());
		if (this.m_iState == 21)
		{
			this.putMap(this.g_g);
			if (this.m_bCursorR != 0)
			{
				this.putCursorR(this.g_g);
			}
			else if (this.m_bCursorM != 0)
			{
				this.putCursorM(this.g_g);
			}
			TUWnd2.put(this.m_iWndDate);
			TUWnd2.put(this.m_iWndTime);
			// The fund window is drawn only when m_sba[4] & 3 is nonzero. The status slot shows
			// the account when m_bAccount is set, and the assets otherwise.
			if ((this.m_sba[4] & 3) != 0)
			{
				TUWnd2.put(this.m_iWndFund);
			}
			if (this.m_iMsgWait > 0)
			{
				TUWnd2.put(this.m_iWndMsg);
			}
			if (this.m_bCStatus != 0)
			{
				TUWnd2.put(this.m_bAccount != 0 ? this.m_iWndAccount : this.m_iWndAssets);
			}
			this.putCmdWnd();
		}
		// The windows in m_vWnd are drawn after the map windows, so they lie on top.
		for (int i = 0; i < this.m_vWnd.m_ia.Length; i++)
		{
			TUWnd2.put(this.m_vWnd.m_ia[i]);
		}
		if (this.isPutFunc() != 0)
		{
			this.setFontSmall();
			TUBtnMgr.put(this.s_tug);
			this.setFontStandard();
		}
	}
	/// <summary>
	/// Screen positions: SY counts up from the bottom, PY down from the top, SX from the left. The
	/// view centre m_sdwa[15], m_sdwa[16] (fine units, m_swa[6] a cell) sits mid-screen, a cell is
	/// m_iBlockSize pixels, and rows grow upward. SY and PY of a cell are its lower edge.
	/// </summary>
	public int getSYfromMY(int my)
	{
		return this.getSYfromRY(my * this.m_swa[6]);
	}
	public int getSYfromRY(int ry)
	{
		// Rounded up, so the first pixel of a cell maps back to that cell.
		return (int)Math.Ceiling((double)(ry - this.m_sdwa[15]) * this.m_iBlockSize / this.m_swa[6]) + this.getHeight() / 2;
	}
	public int getPYfromMY(int my)
	{
		// Flips SY into a top-down row. Example: height 600 and SY 0 give PY 599.
		return this.getHeight() - this.getSYfromMY(my) - 1;
	}
	public int getPYfromRY(int ry)
	{
		return this.getHeight() - this.getSYfromRY(ry) - 1;
	}
	public int getSXfromMX(int mx)
	{
		return this.getSXfromRX(mx * this.m_swa[6]);
	}
	public int getSXfromRX(int rx)
	{
		return (int)Math.Ceiling((double)(rx - this.m_sdwa[16]) * this.m_iBlockSize / this.m_swa[6]) + this.getWidth() / 2;
	}
	/// <summary>
	/// Floor keeps negative fine positions in the cell below zero. Example: fine row -30 with
	/// m_swa[6] 100 is cell -1.
	/// </summary>
	public int getMYfromSY(int sy)
	{
		return (int)Math.Floor((double)this.getRYfromSY(sy) / this.m_swa[6]);
	}
	public int getMYfromPY(int py)
	{
		return this.getMYfromSY(this.getHeight() - py - 1);
	}
	public int getMXfromSX(int sx)
	{
		return (int)Math.Floor((double)this.getRXfromSX(sx) / this.m_swa[6]);
	}
	/// <summary>
	/// Inverse of getSYfromRY, rounded down. Example: centre 1000, m_swa[6] 100, 20-pixel cells and
	/// height 600 take sy 310 to 1000 + 10*100/20 = 1050, and getSYfromRY(1050) gives 310 back.
	/// </summary>
	public int getRYfromSY(int sy)
	{
		return this.m_sdwa[15] + (int)Math.Floor((double)(sy - this.getHeight() / 2) * this.m_swa[6] / this.m_iBlockSize);
	}
	public int getRXfromSX(int sx)
	{
		return this.m_sdwa[16] + (int)Math.Floor((double)(sx - this.getWidth() / 2) * this.m_swa[6] / this.m_iBlockSize);
	}
	public int getRYfromMY(int my)
	{
		return my * this.m_swa[6];
	}
	public int getRXfromMX(int mx)
	{
		return mx * this.m_swa[6];
	}
	/// <summary>
	/// Puts the rail cursor's position "(x,y)" in fine units and its height at the coordinate place.
	/// </summary>
	public void putCoordinateR()
	{
		string s = "(" + this.m_sdwa[14] + "," + this.m_sdwa[13] + ")";
		// Right-aligned, taking half a font width per character.
		TUWnd.m_iaX[this.m_iWndCoordinateR] = this.getWidth() - this.getFontSize() * s.Length / 2;
		TUWnd.m_iaY[this.m_iWndCoordinateR] = this.getCoordinateY();
		TUWnd.setString(this.m_iWndCoordinateR, 0, s);
		TUWnd2.put(this.m_iWndCoordinateR);
		// The height line sits one font height above the position line and leaves two characters
		// of room on the right.
		s = "高さ" + this.m_sdwa[12];
		TUWnd.m_iaX[this.m_iWndCoordinateH] = this.getWidth() - this.getFontSize() * (s.Length + 2) / 2;
		TUWnd.m_iaY[this.m_iWndCoordinateH] = this.getCoordinateY() - this.getFontSize();
		TUWnd.setString(this.m_iWndCoordinateH, 0, s);
		TUWnd2.put(this.m_iWndCoordinateH);
	}
	/// <summary>
	/// Advances the game by cnt counts (60 a second) unless time is stopped (m_sba[2]): the trains
	/// in steps that end at their events, then the travelers, cars and the clock; each new hour the
	/// city develops; the screen is drawn anew.
	/// </summary>
	public void nextFrame(int cnt, int f)
	{
		if (this.m_sba[2] != 0)
		{
			return;
		}
		// m_bNextFrame makes execPaint defer drawing until the step ends.
		this.m_bNextFrame = 1;
		this.m_bRepaint = 1;
		while (cnt > 0)
		{
			// The trains use up part of cnt in each pass. Travelers and cars advance by the same
			// amount, so all three stay in step before the clock is read.
			int n = this.advanceTrain_nextCount(cnt);
			cnt -= n;
			Traveler.advance(n);
			Car.advance(n);
			int h = this.m_iBeforeHour;
			this.putDT();
			if (h != this.m_iBeforeHour)
			{
				this.develop();
				this.renewDestination(0);
			}
		}
		// 人が出かける: wm_timer が実時間 (1/3 ms) で減らす m_iWaitPassenger が尽きるたび (1フレームに1度まで),
		// 乱数のブロック1つの家と会社から、その点 (Block.m_swaHP/m_swaOP) の人数。
		// その前に renewPassenger が枠を戻す (nextHour の f 1 では建物を空き地に戻さない)
		if (this.m_iWaitPassenger <= 0)
		{
			// Example: m_sba[22] of 3 refills the wait with 1000.
			this.m_iWaitPassenger = 3000 / this.m_sba[22];
			this.renewPassenger(f);
			int bi = this.RND_get(Sub.m_iBY * Sub.m_iBX);
			this.departH(bi, Block.m_swaHP[bi]);
			this.departO(bi, Block.m_swaOP[bi]);
		}
		this.m_bNextFrame = 0;
	}
	/// <summary>
	/// Stops or restarts time (m_sba[2]).
	/// </summary>
	public void changeStop()
	{
		// XOR with 1 flips the flag between 0 and 1.
		this.m_sba[2] = (sbyte)(this.m_sba[2] ^ 1);
		this.m_bRepaint = 1;
	}
	/// <summary>
	/// The speed m_sba[3] stays between 1 and getMaxSpeed().
	/// </summary>
	public void upSpeed()
	{
		if (this.m_sba[3] < this.getMaxSpeed())
		{
			this.m_sba[3]++;
		}
		this.m_bRepaint = 1;
	}
	public void downSpeed()
	{
		if (this.m_sba[3] > 1)
		{
			this.m_sba[3]--;
		}
		this.m_bRepaint = 1;
	}
	/// <summary>
	/// The time a train's dia record keeps: counts since midnight (60 a second, as Sub.getDiaIndex
	/// reads m_la[0]).
	/// </summary>
	public int getDiaRecordTime()
	{
		// 5184000 counts are 24 hours at 60 a second. Example: m_la[0] of 5184060 gives 60.
		return (int)(this.m_la[0] % 5184000L);
	}
	/// <summary>
	/// The business year's status: assets, fund, the year's income, expense and result, and the
	/// capital state. Returns the result (income less expense).
	/// </summary>
	public long putStatus()
	{
		// Uses the year counters moved at the year close. The cast makes the subtraction in long.
		long r = (long)this.m_sdwa[5] - this.m_sdwa[11];
		this.m_iCapitalState = this.getCapitalState();
		TUWnd.setString(this.m_iWndAssets, 1, this.LongToFundString(this.getAssets(), 13));
		TUWnd.setString(this.m_iWndAssets, 3, this.LongToFundString(this.m_la[1], 13));
		TUWnd.setString(this.m_iWndAssets, 5, this.LongToFundString(this.m_sdwa[5], 13));
		TUWnd.setString(this.m_iWndAssets, 7, this.LongToFundString(this.m_sdwa[11], 13));
		TUWnd.setString(this.m_iWndAssets, 9, this.LongToFundString(r, 13));
		// The odd rows of the assets window take the values. The equity ratio gets a "%" sign.
		TUWnd.setString(this.m_iWndAssets, 11, this.IntToString(this.getEquityRatio(), 12, " ") + "%");
		return r;
	}
	/// <summary>
	/// The business year's account: running costs, upkeep, depreciation and interest (m_la[12]),
	/// land and track bought, and the assets by kind.
	/// </summary>
	public void putAccount()
	{
		// putDT calls this before it clears m_la[11] and m_la[12], so the year's totals are still
		// present.
		TUWnd.setString(this.m_iWndAccount, 1, this.LongToFundString(this.m_la[11], 13));
		TUWnd.setString(this.m_iWndAccount, 3, this.LongToFundString(this.m_la[12], 13));
		TUWnd.setString(this.m_iWndAccount, 5, this.LongToFundString(this.m_la[4], 13));
		TUWnd.setString(this.m_iWndAccount, 7, this.LongToFundString(this.m_la[6], 13));
		TUWnd.setString(this.m_iWndAccount, 9, this.LongToFundString(this.m_la[8], 13));
		TUWnd.setString(this.m_iWndAccount, 11, this.LongToFundString(this.m_la[10], 13));
	}
}
