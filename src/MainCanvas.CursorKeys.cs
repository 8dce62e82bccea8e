partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Reads the per-frame key and mouse state and moves a cell cursor (row m_swa[4], column
	/// m_swa[5]). It scrolls the view through m_sdwa[15] and m_sdwa[16] and rebuilds the derived
	/// positions m_la[15..18] and m_sdwa[12..14]. It also applies wheel zoom and rail-speed keys.
	/// It returns 1 for key 4 or a left click, -1 for key 5 or a right-button state of 1, and 0
	/// otherwise. The ms argument scales the step taken while a key is held.
	/// </summary>
	public int checkCursorKeyM(int ms)
	{
		int s, l0, i, vx, up, down, right, ret, sx, sy, i0;
		// The step base is m_swa[2], doubled when m_sba[23] is 1; the same formula feeds all four
		// directions.
		int speed = m_swa[2] * (m_sba[23] + 1);
		up = 0;
		// A key state of exactly 1 moves one cell at once; after that, nothing moves until
		// m_swaKey reaches 160, when the timed step takes over.
		if (m_sbaKey[0] == 1) { up = 1; }
		else if (m_swaKey[0] >= 160) { up = speed * ms / 384; }
		// Bit 2 of the key state (a repeat of the held key) sets a floor of 1. A repeat before the
		// 160 threshold, or whose timed step rounds to 0, still moves one cell. The timed step is
		// speed * ms / 384: with m_swa[2] = 8, m_sba[23] = 1 and ms = 48 it is 16 * 48 / 384 = 2.
		up = (up > (m_sbaKey[0] & 2) / 2 ? up : (m_sbaKey[0] & 2) / 2);
		// The step is capped so the row ends no higher than m_swa[0] - 1: with m_swa[0] = 100 and
		// the row at 97, up is at most 2, and at row 99 it becomes 0.
		up = (up < m_swa[0] - m_swa[4] - 1 ? up : m_swa[0] - m_swa[4] - 1);
		down = 0;
		if (m_sbaKey[1] == 1){ down = 1; }
		else if (m_swaKey[1] >= 160){ down = speed * ms / 384; }
		down = (down > (m_sbaKey[1] & 2) / 2 ? down : (m_sbaKey[1] & 2) / 2);
		// The step is capped at the current row so the row cannot go below 0.
		down = (down < m_swa[4] ? down : m_swa[4]);
		i = 0;
		if (m_sbaKey[2] == 1){ i = 1; }
		else if (m_swaKey[2] >= 160){ i = speed * ms / 384; }
		i = (i > (m_sbaKey[2] & 2) / 2 ? i : (m_sbaKey[2] & 2) / 2);
		// Step i moves the column down (leftward) and is capped at the column itself, keeping it
		// at 0 or more.
		i = (i < m_swa[5] ? i : m_swa[5]);
		right = 0;
		if (m_sbaKey[3] == 1){ right = 1; }
		else if (m_swaKey[3] >= 160){ right = speed * ms / 384; }
		right = (right > (m_sbaKey[3] & 2) / 2 ? right : (m_sbaKey[3] & 2) / 2);
		// The step is capped so the column stays at or below m_swa[1] - 1.
		right = (right < m_swa[1] - m_swa[5] - 1 ? right : m_swa[1] - m_swa[5] - 1);
		// When m_sba[5] is below 2, movement is whole cells. Otherwise the else branch moves in
		// thousandths along the vectors from get3DVX and get3DVY.
		if (m_sba[5] < 2)
		{
			if (up > 0) 
			{
				m_swa[4] += (short)up;
				// Near the bottom edge the view scrolls by the same distance, up cells of m_swa[6]
				// units.
				if (getCursorY(m_swa[4]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize)
				{
					m_sdwa[15] += up * m_swa[6];
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (down > 0)
			{
				m_swa[4] -= (short)down;
				// The bottom margin grows with the low two bits of m_sba[4], two font heights per
				// unit: a value of 2 with font size 12 gives 48, so scrolling starts below 60.
				sy = m_sba[4] & 3;
				sy *= this.getFontSize() * 2;
				if (getCursorY(m_swa[4]) < sy + this.getFontSize())
				{
					m_sdwa[15] -= down * m_swa[6];
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (i > 0)
			{
				m_swa[5] -= (short)i;
				// The view scrolls left once the cursor is within one block of the left edge; on
				// the right it scrolls within two blocks.
				if (this.getCursorX(m_swa[5]) < this.m_iBlockSize)
				{
					m_sdwa[16] -= i * m_swa[6];
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (right > 0)
			{
				m_swa[5] += (short)right;
				if (this.getCursorX(m_swa[5]) > this.getWidth() - this.m_iBlockSize * 2)
				{
					m_sdwa[16] += right * m_swa[6];
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			// A mouse move replaces the key motion. The cursor jumps to the cell under the
			// pointer, with the mouse row flipped against the height, and is clamped to
			// 0..Map.m_my and 0..Map.m_mx.
			if (this.m_bMouseMove != 0)
			{
				if (m_sba[5] < 2)
				{
					this.m_bMouseMove = 0;
					m_swa[4] = (short)this.getMYfromSY(this.getHeight() - TUBase.m_iMouseY - 1);
					m_swa[5] = (short)this.getMXfromSX(TUBase.m_iMouseX);
					m_swa[4] = m_swa[4] > 0 ? m_swa[4] : (short)0;
					m_swa[5] = m_swa[5] > 0 ? m_swa[5] : (short)0;
					m_swa[4] = (short)Map.m_my < m_swa[4] ? (short)Map.m_my : m_swa[4];
					m_swa[5] = (short)Map.m_mx < m_swa[5] ? (short)Map.m_mx : m_swa[5];
				}
				m_bRepaint = 1;
			}
			// Cell centres are stored in thousandths: row 3 with m_swa[6] = 16 gives 48000 + 8000
			// = 56000. m_sdwa[13] gets the same centre unscaled, 56. The copies in m_la[17] and
			// m_la[18] are the values the else branch moves from.
			m_la[15] = m_swa[4] * (long)m_swa[6] * 1000L + m_swa[6] * 500;
			m_la[17] = m_la[15];
			m_la[16] = m_swa[5] * (long)m_swa[6] * 1000L + m_swa[6] * 500;
			m_la[18] = m_la[16];
			m_sdwa[13] = m_swa[4] * m_swa[6] + m_swa[6] / 2;
			m_sdwa[14] = m_swa[5] * m_swa[6] + m_swa[6] / 2;
		}
		else 
		{
			sx = 0;
			sy = 0;
			// s is one m_swa[6] step in thousandths, split into the components vx and l0. Each key
			// adds a rotated pair, so two keys held together add up. With vx = s and l0 = 0, key 0
			// alone gives sx = 0 and sy = -s.
			s = (int)(m_swa[6] * (float)1000);
			vx = (int)((float)s * (double)this.get3DVX());
			l0 = (int)((float)s * (double)this.get3DVY());
			if ((m_sbaKey[0] & 3) != 0)
			{
				sx += -l0;
				sy += -vx;
			}
			if ((m_sbaKey[1] & 3) != 0)
			{
				sx += l0;
				sy += vx;
			}
			if ((m_sbaKey[2] & 3) != 0)
			{
				sx += -vx;
				sy += l0;
			}
			if ((m_sbaKey[3] & 3) != 0)
			{
				sx += vx;
				sy += -l0;
			}
			// When m_bRailTyp is 0, keys 6 and 7 change m_iVA by 100. A decrease only happens
			// above 100, so a positive m_iVA stays positive.
			if ((m_sbaKey[6] & 3) != 0 && m_bRailTyp == 0) 
			{
				m_iVA += 100;
				m_bRepaint = 1;
			}
			if ((m_sbaKey[7] & 3) != 0 && m_bRailTyp == 0) 
			{
				if (m_iVA > 100) { m_iVA -= 100; }
				m_bRepaint = 1;
			}
			if (sx != 0 || sy != 0)
			{
				l0 = m_swa[6] * 1000;
				m_la[17] += sx;
				m_la[18] += sy;
				// The moved position snaps to the centre of its cell: with l0 = 16000, 40500
				// becomes 2 * 16000 + 8000 = 40000. It is then clamped to 0..Map.m_my * l0.
				m_la[17] = m_la[17] / l0 * l0 + l0 / 2;
				m_la[18] = m_la[18] / l0 * l0 + l0 / 2;
				m_la[17] = m_la[17] < Map.m_my * l0 ? m_la[17] : Map.m_my * l0;
				m_la[18] = m_la[18] < Map.m_mx * l0 ? m_la[18] : Map.m_mx * l0;
				m_la[17] = m_la[17] > 0 ? m_la[17] : 0;
				m_la[18] = m_la[18] > 0 ? m_la[18] : 0;
				m_la[15] = m_la[17];
				m_la[16] = m_la[18];
				// Every other position is derived from the new fine position. The scroll is the
				// position / 1000. The cell is the position / m_swa[6] / 1000. m_sdwa[13] and
				// m_sdwa[14] round to the nearest multiple of m_swa[7]: 40 with m_swa[7] = 16
				// gives (40 + 8) / 16 * 16 = 48.
				m_sdwa[15] = (int)(m_la[15] / 1000);
				m_sdwa[16] = (int)(m_la[16] / 1000);
				m_swa[4] = (short)(m_la[15] / m_swa[6] / 1000);
				m_swa[5] = (short)(m_la[16] / m_swa[6] / 1000);
				m_sdwa[13] = (int)((m_la[15] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
				m_sdwa[14] = (int)((m_la[16] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
				// m_lMCZ is the map height at the new cell times m_swa[6] times 10, floored at 0.
				m_lMCZ = ((long)Map.getZ(m_swa[4], m_swa[5]) * m_swa[6]) * 10;
				m_lMCZ = m_lMCZ > 0 ? m_lMCZ : 0;
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (this.m_bMouseMove != 0) 
			{
				this.m_bRepaint = 1;
			}
		}
		// Dragging with the left button sets the scroll to its value at drag start plus the
		// pointer travel, converted by m_swa[6] / m_iBlockSize. Travel is multiplied by 5 while
		// GetKeyState(16) is negative. With 10 px, m_swa[6] = 16 and a block of 8, that is 20
		// units, or 100. Horizontal travel is subtracted, so the view moves against the drag.
		if (TUBase.m_iMouseL > 1 && this.m_bCursorMap != 0 && m_sba[5] < 2)
		{
			if (Module1.GetKeyState(16) < 0) 
			{
				i0 = this.m_iMouseLRCY + ((TUBase.m_iMouseY - this.m_iMouseLY) * 5) * m_swa[6] / this.m_iBlockSize;
				i = this.m_iMouseLRCX + ((this.m_iMouseLX - TUBase.m_iMouseX) * 5) * m_swa[6] / this.m_iBlockSize;
			}
			else 
			{
				i0 = this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * m_swa[6] / this.m_iBlockSize;
				i = this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * m_swa[6] / this.m_iBlockSize;
			}
			if (m_sdwa[15] != i0 || m_sdwa[16] != i) { m_sdwa[15] = i0; m_sdwa[16] = i; m_bRepaint = 1; }
		}
		// Each positive wheel notch shrinks by m_swa[2] / 8 + 1 (3 when m_swa[2] is 20).
		// renewBlockSize repeats while it returns 0; when m_sba[5] is 2 or more, the last test
		// fails, so it runs once per notch. Notches wait while GetKeyState(16) is negative.
		while (this.m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) 
		{
			this.m_iMouseWheel--;
			while (m_swa[2] > 1 && this.renewBlockSize(-(m_swa[2] / 8 + 1)) == 0 && m_sba[5] < 2) { }
			this.m_bRepaint = 1;
		}
		for (; this.m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0; this.m_iMouseWheel++) 
		{
			while (this.renewBlockSize(m_swa[2] / 8 + 1) == 0 && m_sba[5] < 2) { }
			this.m_bRepaint = 1;
		}
		// The height is read at the fine position after all moves, so it reflects keys, mouse and
		// drag alike.
		this.m_sdwa[12] = (int)Map.getZ_RYX(m_sdwa[13], m_sdwa[14]);
		// In rail mode, keys 6 and 7 change the rail speed instead of m_iVA. A left click on text
		// item 0 or 1 of m_iWndRailTyp changes the speed and returns 0 at once, so the click does
		// not count as a confirm.
		if (this.m_bRailTyp != 0) 
		{
			if ((m_sbaKey[6] & 3) != 0) { this.addRailSpd(-1); m_bRepaint = 1; }
			if ((m_sbaKey[7] & 3) != 0) { this.addRailSpd(1); m_bRepaint = 1; }
			if (this.isMouseClickL() != 0)
			{
				i0 = TUWnd2.searchTextIndex(this.m_iWndRailTyp, TUBase.m_iMouseY, TUBase.m_iMouseX);
				if (i0 == 0) 
				{
					this.addRailSpd(-1);
					this.m_bRepaint = 1;
					return 0;
				}
				else if (i0 == 1) 
				{
					this.addRailSpd(1);
					this.m_bRepaint = 1;
					return 0;
				}
			}
		}
		// Confirm is tested first, so it wins when confirm and cancel arrive in the same call.
		if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
		{
			this.m_iMsgWait = 0;
			ret = 1;
		}
		else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
		{
			this.m_iMsgWait = 0;
			ret = -1;
		}
		else 
		{
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// Works like checkCursorKeyM, but the main position is the fine pair m_sdwa[13] and
	/// m_sdwa[14]. It steps by m_swa[7] within 0..Map.getRYMax() and 0..Map.getRXMax(). The cell is
	/// derived from it afterwards rather than the other way round.
	/// </summary>
	public int checkCursorKeyR(int ms)
	{
		int l, l0, down, i0, up, left, l1, idx, ret, my, mx, sy, sx;
		int speed = m_swa[2] * (m_sba[23] + 1);
		up = 0;
		if (m_sbaKey[0] == 1){ up = 1; }
		else if (m_swaKey[0] >= 160){ up = speed * ms / 384; }
		up = (up > (m_sbaKey[0] & 2) / 2 ? up : (m_sbaKey[0] & 2) / 2);
		down = 0;
		if (m_sbaKey[1] == 1){ down = 1; }
		else if (m_swaKey[1] >= 160){ down = speed * ms / 384; }
		down = (down > (m_sbaKey[1] & 2) / 2 ? down : (m_sbaKey[1] & 2) / 2);
		left = 0;
		if (m_sbaKey[2] == 1){ left = 1; }
		else if (m_swaKey[2] >= 160){ left = speed * ms / 384; }
		left = (left > (m_sbaKey[2] & 2) / 2 ? left : (m_sbaKey[2] & 2) / 2);
		l = 0;
		if (m_sbaKey[3] == 1){ l = 1; }
		else if (m_swaKey[3] >= 160){ l = speed * ms / 384; }
		l = (l > (m_sbaKey[3] & 2) / 2 ? l : (m_sbaKey[3] & 2) / 2);
		if (m_sba[5] < 2)
		{
			l0 = 0;
			l1 = 0;
			// The step is up * m_swa[7], capped at the remaining distance: m_swa[7] = 8, up = 2,
			// at 90 of 100 gives min(16, 10) = 10. The scroll moves by the same 10.
			if (up > 0 && m_sdwa[13] < Map.getRYMax())
			{
				l0 = up * m_swa[7];
				l0 = (l0 < Map.getRYMax() - m_sdwa[13] ? l0 : Map.getRYMax() - m_sdwa[13]);
				m_sdwa[13] += l0;
				if (getSYfromRY(m_sdwa[13]) >= this.getHeight() - this.getFontSize() - this.m_iBlockSize)
				{
					m_sdwa[15] += l0;
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (down > 0 && m_sdwa[13] > 0)
			{
				l0 = down * m_swa[7];
				l0 = (l0 < m_sdwa[13] ? l0 : m_sdwa[13]);
				l0 = -l0;
				m_sdwa[13] += l0;
				sy = m_sba[4] & 3;
				// The bottom margin is two font heights per unit of the low bits, scaled by 13/12:
				// a value of 1 with font 12 gives 24 * 13 / 12 = 26.
				sy *= this.getFontSize() * 2 * 13; sy /= 12;
				if (getSYfromRY(m_sdwa[13]) < sy + this.getFontSize())
				{
					m_sdwa[15] += l0;
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (left > 0 && m_sdwa[14] > 0)
			{
				l1 = left * m_swa[7];
				l1 = (l1 < m_sdwa[14] ? l1 : m_sdwa[14]);
				l1 = -l1;
				m_sdwa[14] += l1;
				if (getSXfromRX(m_sdwa[14]) < this.m_iBlockSize)
				{
					m_sdwa[16] += l1;
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (l > 0 && m_sdwa[14] < Map.getRXMax())
			{
				l1 = l * m_swa[7];
				l1 = (l1 < Map.getRXMax() - m_sdwa[14] ? l1 : Map.getRXMax() - m_sdwa[14]);
				m_sdwa[14] += l1;
				if (getSXfromRX(m_sdwa[14]) > this.getWidth() - this.m_iBlockSize * 2)
				{
					m_sdwa[16] += l1;
				}
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (this.m_bMouseMove != 0)
			{
				if (m_sba[5] < 2)
				{
					this.m_bMouseMove = 0;
					my = this.getRYfromSY(this.getHeight() - TUBase.m_iMouseY - 1);
					mx = this.getRXfromSX(TUBase.m_iMouseX);
					// The pointer position rounds to the nearest multiple of m_swa[7] and is then
					// clamped to the map range.
					m_sdwa[13] = (my + m_swa[7] / 2) / m_swa[7] * m_swa[7];
					m_sdwa[14] = (mx + m_swa[7] / 2) / m_swa[7] * m_swa[7];
					m_sdwa[13] = m_sdwa[13] > 0 ? m_sdwa[13] : 0;
					m_sdwa[14] = m_sdwa[14] > 0 ? m_sdwa[14] : 0;
					m_sdwa[13] = m_sdwa[13] < Map.getRYMax() ? m_sdwa[13] : Map.getRYMax();
					m_sdwa[14] = m_sdwa[14] < Map.getRXMax() ? m_sdwa[14] : Map.getRXMax();
				}
				m_bRepaint = 1;
			}
			// m_la[15..18] are rewritten only when a key moved the cursor, and at the cell's
			// corner rather than its centre.
			m_swa[4] = (short)(m_sdwa[13] / m_swa[6]);
			m_swa[5] = (short)(m_sdwa[14] / m_swa[6]);
			if (l0 != 0 || l1 != 0) 
			{
				m_la[15] = m_swa[4] * (long)m_swa[6] * 1000L;
				m_la[17] = m_la[15];
				m_la[16] = m_swa[5] * (long)m_swa[6] * 1000L;
				m_la[18] = m_la[16];
			}
		}
		else 
		{
			sx = 0;
			sy = 0;
			// Here l1 is one m_swa[7] step in thousandths, l0 its get3DVX component and i0 its
			// get3DVY component.
			l1 = (int)(m_swa[7] * (float)1000);
			l0 = (int)((float)l1 * (double)this.get3DVX());
			i0 = (int)((float)l1 * (double)this.get3DVY());
			if ((m_sbaKey[0] & 3) != 0) 
			{
				sx += -i0;
				sy += -l0;
			}
			if ((m_sbaKey[1] & 3) != 0) 
			{
				sx += i0;
				sy += l0;
			}
			if ((m_sbaKey[2] & 3) != 0) 
			{
				sx += -l0;
				sy += i0;
			}
			if ((m_sbaKey[3] & 3) != 0) 
			{
				sx += l0;
				sy += -i0;
			}
			if ((m_sbaKey[6] & 3) != 0 && m_bRailTyp == 0) 
			{
				m_iVA += 100;
				m_bRepaint = 1;
			}
			if ((m_sbaKey[7] & 3) != 0 && m_bRailTyp == 0) 
			{
				if (m_iVA > 100) { m_iVA -= 100; }
				m_bRepaint = 1;
			}
			if (sx != 0 || sy != 0)
			{
				// Before the step is added, the position is floored to a multiple of l1: with l1 =
				// 8000, 20500 becomes 16000. When m_sba[5] is 2 and m_swa[3] is a multiple of 90,
				// the sum is floored again onto that grid.
				m_la[17] = m_la[17] / l1 * l1;
				m_la[18] = m_la[18] / l1 * l1;
				m_la[17] += sx;
				m_la[18] += sy;
				if (m_sba[5] == 2 && m_swa[3] % 90 == 0) 
				{
					l = m_swa[7] * 1000;
					m_la[17] /= l;
					m_la[17] *= l;
					m_la[18] /= l;
					m_la[18] *= l;
				}
				// The upper bound is the map size in cells times m_swa[6] in thousandths, the same
				// scale as m_la.
				m_la[17] = m_la[17] < Map.m_my * m_swa[6] * 1000L ? m_la[17] : Map.m_my * m_swa[6] * 1000L;
				m_la[18] = m_la[18] < Map.m_mx * m_swa[6] * 1000L ? m_la[18] : Map.m_mx * m_swa[6] * 1000L;
				m_la[17] = m_la[17] > 0 ? m_la[17] : 0;
				m_la[18] = m_la[18] > 0 ? m_la[18] : 0;
				m_la[15] = m_la[17];
				m_la[16] = m_la[18];
				m_sdwa[15] = (int)(m_la[15] / 1000);
				m_sdwa[16] = (int)(m_la[16] / 1000);
				m_swa[4] = (short)(m_la[15] / m_swa[6] / 1000);
				m_swa[5] = (short)(m_la[16] / m_swa[6] / 1000);
				m_sdwa[13] = (int)((m_la[15] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
				m_sdwa[14] = (int)((m_la[16] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
				m_lMCZ = ((long)Map.getZ(m_swa[4], m_swa[5]) * m_swa[6]) * 10;
				m_lMCZ = m_lMCZ > 0 ? m_lMCZ : 0;
				m_iMsgWait = 0;
				m_bRepaint = 1;
			}
			if (this.m_bMouseMove != 0) 
			{
				this.m_bRepaint = 1;
			}
			if (m_sba[5] < 2)
			{
				m_la[15] = m_la[15] > 0 ? m_la[15] : 0;
				m_la[16] = m_la[16] > 0 ? m_la[16] : 0;
				m_la[15] = m_swa[0] * (long)m_swa[6] * 1000L - 1 < m_la[15] ? m_swa[0] * (long)m_swa[6] * 1000L - 1 : m_la[15];
				m_la[16] = m_swa[1] * (long)m_swa[6] * 1000L - 1 < m_la[16] ? m_swa[1] * (long)m_swa[6] * 1000L - 1 : m_la[16];
				m_swa[4] = (short)(m_la[15] / m_swa[6] / 1000L);
				m_swa[5] = (short)(m_la[16] / m_swa[6] / 1000L);
				m_sdwa[13] = (int)((m_la[15] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
				m_sdwa[14] = (int)((m_la[16] / 1000L + m_swa[7] / 2) / m_swa[7] * m_swa[7]);
			}
		}
		if (TUBase.m_iMouseL > 1 && this.m_bCursorMap != 0 && m_sba[5] < 2)
		{
			if (Module1.GetKeyState(16) < 0) 
			{
				l1 = this.m_iMouseLRCY + ((TUBase.m_iMouseY - this.m_iMouseLY) * 5) * m_swa[6] / this.m_iBlockSize;
				i0 = this.m_iMouseLRCX + ((this.m_iMouseLX - TUBase.m_iMouseX) * 5) * m_swa[6] / this.m_iBlockSize;
			}
			else 
			{
				l1 = this.m_iMouseLRCY + (TUBase.m_iMouseY - this.m_iMouseLY) * m_swa[6] / this.m_iBlockSize;
				i0 = this.m_iMouseLRCX + (this.m_iMouseLX - TUBase.m_iMouseX) * m_swa[6] / this.m_iBlockSize;
			}
			if (m_sdwa[15] != l1 || m_sdwa[16] != i0) { m_sdwa[15] = l1; m_sdwa[16] = i0; m_bRepaint = 1; }
		}
		while (this.m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0) 
		{
			this.m_iMouseWheel--;
			while (m_swa[2] > 1 && this.renewBlockSize(-(m_swa[2] / 8 + 1)) == 0 && m_sba[5] < 2) { }
			this.m_bRepaint = 1;
		}
		for (; this.m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0; this.m_iMouseWheel++) 
		{
			while (this.renewBlockSize(m_swa[2] / 8 + 1) == 0 && m_sba[5] < 2) { }
			this.m_bRepaint = 1;
		}
	    // The height is not refreshed when m_iFT is 300 or 301, so m_sdwa[12] keeps its earlier
	    // value.
	    if (m_iFT != 300 && m_iFT != 301)
		this.m_sdwa[12] = (int)Map.getZ_RYX(m_sdwa[13], m_sdwa[14]);
		if (this.m_bRailTyp != 0) 
		{
			if ((m_sbaKey[6] & 3) != 0) { this.addRailSpd(-1); m_bRepaint = 1; }
			if ((m_sbaKey[7] & 3) != 0) { this.addRailSpd(1); m_bRepaint = 1; }
			if (this.isMouseClickL() != 0)
			{
				idx = TUWnd2.searchTextIndex(this.m_iWndRailTyp, TUBase.m_iMouseY, TUBase.m_iMouseX);
				if (idx == 0) 
				{
					this.addRailSpd(-1);
					this.m_bRepaint = 1;
					return 0;
				}
				else if (idx == 1) 
				{
					this.addRailSpd(1);
					this.m_bRepaint = 1;
					return 0;
				}
			}
		}
		if (m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
		{
			this.m_iMsgWait = 0;
			ret = 1;
		}
		else if (m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
		{
			this.m_iMsgWait = 0;
			ret = -1;
		}
		else 
		{
			ret = 0;
		}
		return ret;
	}
	/// <summary>
	/// Returns 22 when isPlugin(17) is nonzero, otherwise 16.
	/// </summary>
	public int getMaxSpeed()
	{
		return (this.isPlugin(17) != 0 ? 22 : 16);
	}
}
