/*
 * Turns each frame's input into canvas actions. Key slots in CanvasEx.m_sbaKey and m_swaKey, the
 * wheel count, the middle-button flag and the pointer position change speed, zoom, view angles,
 * drive controls and map rotation, and they also drive a strip of twelve clickable buttons through
 * execFunctionKey. The dialog handlers for buy-train parameters, the diagram picker, the command
 * window and yes/no each move a highlight, set m_bRepaint, and return 0 while open, a positive
 * value on confirm and a negative one on cancel. The handlers share isMouseClickL and
 * m_bMouseClick, so once a step sets m_bMouseClick no further click is reported. The construction
 * methods raise ground along a dragged path, or lay rail segments through divisionMesh points,
 * move the start to the end point, extrapolate the next target and charge m_sqwCost.
 */
using System;

internal partial class MainCanvas : CanvasEx
{
	/// <summary>
	/// Called once per frame; only the drive controls use the elapsed ms. Slots tested with == 1
	/// fire only when they hold exactly 1, and slots tested with &amp; 3 fire when either low bit
	/// is set. The wheel loops drain m_iMouseWheel to zero, so each notch acts once.
	/// </summary>
	public void checkFunctionKey(int ms)
	{
		if (CanvasEx.m_sbaKey[11] == 1)
		{
			this.changeStop();
		}
		// The middle button with key 16 held toggles stop. Clearing m_iMouseM makes the press act
		// once. Without key 16 the same button toggles 3D further down, but only outside drive
		// mode.
		if (this.m_iMouseM > 0 && Module1.GetKeyState(16) < 0)
		{
			this.m_iMouseM = 0;
			this.changeStop();
		}
		if (CanvasEx.m_sbaKey[12] == 1)
		{
			this.downSpeed();
		}
		if (CanvasEx.m_sbaKey[13] == 1)
		{
			this.upSpeed();
		}
		// With key 16 held the wheel changes speed instead of zoom: positive notches call
		// downSpeed and negative ones call upSpeed.
		while (Module1.GetKeyState(16) < 0 && this.m_iMouseWheel > 0)
		{
			this.m_iMouseWheel--;
			this.downSpeed();
		}
		while (Module1.GetKeyState(16) < 0 && this.m_iMouseWheel < 0)
		{
			this.m_iMouseWheel++;
			this.upSpeed();
		}
		if ((CanvasEx.m_sbaKey[14] & 3) != 0)
		{
			// Keeps calling renewBlockSize(-1) until it returns nonzero or m_swa[2] reaches 1.
			// When m_sba[5] is 2 or more, the last test fails after the first call, so at most one
			// step is tried.
			while (this.m_swa[2] > 1 && this.renewBlockSize(-1) == 0 && this.m_sba[5] < 2)
			{
			}
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[15] & 3) != 0)
		{
			while (this.renewBlockSize(1) == 0 && this.m_sba[5] < 2)
			{
			}
			this.m_bRepaint = 1;
		}
		while (this.m_iMouseWheel > 0 && Module1.GetKeyState(16) >= 0)
		{
			this.m_iMouseWheel--;
			// Without key 16 the wheel zooms in steps that grow with m_swa[2]. With m_swa[2] = 20,
			// each notch passes -(20/8+1) = -3. The same stopping rules as the key zoom apply.
			while (this.m_swa[2] > 1 && this.renewBlockSize(-(this.m_swa[2] / 8 + 1)) == 0 && this.m_sba[5] < 2)
			{
			}
			this.m_bRepaint = 1;
		}
		while (this.m_iMouseWheel < 0 && Module1.GetKeyState(16) >= 0)
		{
			this.m_iMouseWheel++;
			while (this.renewBlockSize(this.m_swa[2] / 8 + 1) == 0 && this.m_sba[5] < 2)
			{
			}
			this.m_bRepaint = 1;
		}
		// m_iVA moves in hundreds and only while m_bRailTyp is 0. The down key subtracts only
		// while m_iVA is above 100, but it still requests a repaint.
		if ((CanvasEx.m_sbaKey[6] & 3) != 0 && this.m_bRailTyp == 0)
		{
			this.m_iVA += 100;
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[7] & 3) != 0 && this.m_bRailTyp == 0)
		{
			if (this.m_iVA > 100)
			{
				this.m_iVA -= 100;
			}
			this.m_bRepaint = 1;
		}
		// In train, traveler or car view the arrow slots tilt and pan the camera. m_iVV never
		// drops below 2 on this path.
		if (this.m_iTrainView > 0 || this.m_bTravelerView != 0 || this.m_bCarView != 0)
		{
			if ((CanvasEx.m_sbaKey[0] & 3) != 0)
			{
				this.m_iVV++;
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[1] & 3) != 0 && this.m_iVV > 2)
			{
				this.m_iVV--;
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[2] & 3) != 0)
			{
				this.m_iVH--;
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[3] & 3) != 0)
			{
				this.m_iVH++;
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[18] & 3) != 0)
			{
				// The post-increment tests the old value, so 359 steps to 360 and only 360 wraps
				// to 0. Going down from 0 gives -1, which then becomes 359.
				if (this.m_iVR++ >= 360)
				{
					this.m_iVR = 0;
				}
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[19] & 3) != 0)
			{
				if (this.m_iVR-- == 0)
				{
					this.m_iVR += 360;
				}
				this.m_bRepaint = 1;
			}
		}
		if (this.m_bDrive != 0)
		{
			// m_iDriveBreak is rebuilt every frame: it is 1 when the handle sits at either limit,
			// plus 2 while m_swaKey[4] is positive, so it ranges from 0 to 3.
			this.m_iDriveBreak = 0;
			if ((CanvasEx.m_sbaKey[0] & 3) != 0)
			{
				// The speed target moves by ms * pow_2(6 - m_sba[17]) * 3 per frame while the slot
				// is active. The down key clamps it at 0.
				this.m_iDriveMaxSpeed += ms * pow_2(6 - this.m_sba[17]) * 3;
			}
			if ((CanvasEx.m_sbaKey[1] & 3) != 0)
			{
				this.m_iDriveMaxSpeed -= ms * pow_2(6 - this.m_sba[17]) * 3;
				if (this.m_iDriveMaxSpeed < 0)
				{
					this.m_iDriveMaxSpeed = 0;
				}
			}
			// While a side key is held, the handle moves by ms per frame and is clamped to +800 or
			// -800.
			if (CanvasEx.m_swaKey[2] > 0)
			{
				this.m_iDriveHandle += ms;
				this.m_iDriveHandle = (this.m_iDriveHandle >= 800) ? 800 : this.m_iDriveHandle;
			}
			else if (CanvasEx.m_swaKey[3] > 0)
			{
				this.m_iDriveHandle -= ms;
				this.m_iDriveHandle = (this.m_iDriveHandle <= -800) ? -800 : this.m_iDriveHandle;
			}
			else
			{
				// With neither side key held, the handle returns toward 0 by at most ms without
				// overshooting: -500 with ms 16 becomes -484, and 30 with ms 50 becomes 0.
				int d = (ms >= Math.Abs(this.m_iDriveHandle)) ? Math.Abs(this.m_iDriveHandle) : ms;
				this.m_iDriveHandle -= d * Math.Sign(this.m_iDriveHandle);
			}
			if (Math.Abs(this.m_iDriveHandle) == 800)
			{
				this.m_iDriveBreak = 1;
			}
			if ((CanvasEx.m_sbaKey[18] & 3) != 0)
			{
				if (this.m_iVR++ >= 360)
				{
					this.m_iVR = 0;
				}
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[19] & 3) != 0)
			{
				if (this.m_iVR-- == 0)
				{
					this.m_iVR += 360;
				}
				this.m_bRepaint = 1;
			}
			if (CanvasEx.m_swaKey[4] > 0)
			{
				this.m_iDriveBreak += 2;
			}
		}
		else
		{
			// Outside drive mode m_swa[3] turns by 3 degrees, or 45 when m_sba[5] is 2, and stays
			// in 0..359: 350 plus 45 gives 395, which is reduced to 35.
			int step = 3;
			if (this.m_sba[5] == 2)
			{
				step = 45;
			}
			if ((CanvasEx.m_sbaKey[18] & 3) != 0)
			{
				this.m_swa[3] = (short)(this.m_swa[3] + step);
				if (this.m_swa[3] >= 360)
				{
					this.m_swa[3] -= 360;
				}
				this.m_bRepaint = 1;
			}
			if ((CanvasEx.m_sbaKey[19] & 3) != 0)
			{
				this.m_swa[3] = (short)(this.m_swa[3] - step);
				if (this.m_swa[3] < 0)
				{
					this.m_swa[3] += 360;
				}
				this.m_bRepaint = 1;
			}
			if (CanvasEx.m_sbaKey[16] == 1)
			{
				this.change3D();
			}
			if (this.m_iMouseM > 0 && Module1.GetKeyState(16) >= 0)
			{
				this.m_iMouseM = 0;
				this.change3D();
			}
		}
		if (CanvasEx.m_sbaKey[17] == 1)
		{
			this.zaimu();
			this.m_bRepaint = 1;
		}
	}

	public void changePutFunc()
	{
		// Flips only the low bit of m_sba[19]. isPutFunc treats any nonzero value as shown.
		this.m_sba[19] = (sbyte)(this.m_sba[19] ^ 1);
		this.m_bRepaint = 1;
	}

	public byte isPutFunc()
	{
		// The strip counts as shown only while m_bTrain, m_bFormCmd and m_bBunkiCmd are all 0.
		// Both getMapHeight and getFuncAreaIndex depend on this.
		return (byte)((this.m_sba[19] != 0 && this.m_bTrain == 0 && this.m_bFormCmd == 0 && this.m_bBunkiCmd == 0) ? 1 : 0);
	}

	/// <summary>
	/// Maps the pointer to one of 12 buttons, returning -3 when the strip is hidden, -2 above its
	/// top and -1 past the last button. Each row holds 12/getFuncLines() buttons. With 2 lines,
	/// width 50 and height 20, a pointer at x 130 and 25 below the strip gives 130/50 + 25/20*6 = 2
	/// + 6 = 8.
	/// </summary>
	public int getFuncAreaIndex()
	{
		int result;
		if (this.isPutFunc() == 0)
		{
			result = -3;
		}
		else
		{
			int dy = TUBase.m_iMouseY - this.getFuncY();
			if (dy < 0)
			{
				result = -2;
			}
			else
			{
				int idx = TUBase.m_iMouseX / this.getFuncWidth();
				idx += dy / this.getFuncHeight() * (12 / this.getFuncLines());
				result = ((idx < 12) ? idx : -1);
			}
		}
		return result;
	}

	public byte clickFuncArea()
	{
		// Negative indexes fall to the default branch of execFunctionKey, so a click off the
		// buttons returns 0 and leaves m_bMouseClick unchanged.
		return this.execFunctionKey(this.getFuncAreaIndex());
	}

	public void syousai()
	{
		// Uses the same zoom-in loop as the key handler. It stops when renewBlockSize returns
		// nonzero or m_swa[2] reaches 1, or after one call once m_sba[5] is 2 or more.
		while (this.m_swa[2] > 1 && this.renewBlockSize(-1) == 0 && this.m_sba[5] < 2)
		{
		}
		this.m_bRepaint = 1;
	}

	public void kouiki()
	{
		// Zooms out with no guard on m_swa[2]. The loop ends only when renewBlockSize returns
		// nonzero, or after one call when m_sba[5] is 2 or more.
		while (this.renewBlockSize(1) == 0 && this.m_sba[5] < 2)
		{
		}
		this.m_bRepaint = 1;
	}

	public void zaimu()
	{
		// Cycles m_sba[4] through 0, 1, 2, 3 and back to 0, then re-places the fund and cost
		// windows for the new row count.
		this.m_sba[4] = (sbyte)(this.m_sba[4] + 1 & 3);
		this.renewWndFundY();
	}

	public int getMapHeight()
	{
		// The map ends at the top of the button strip while it is shown, otherwise at the canvas
		// height.
		return (this.isPutFunc() != 0) ? this.getFuncY() : this.getHeight();
	}

	public void renewWndFundY()
	{
		// The row count follows m_sba[4] in 0..3; the value 4 counts as one row.
		int rows = this.m_sba[4] & 3;
		if (this.m_sba[4] == 4)
		{
			rows = 1;
		}
		// Each row is fontSize*13/6 high. With font 12 and rows 2, the fund window sits 52 above
		// the map bottom and the cost window 78 above it.
		TUWnd.m_iaY[this.m_iWndFund] = this.getMapHeight() - this.getFontSize() * 13 / 6 * rows;
		TUWnd.m_iaY[this.m_iWndCost] = this.getMapHeight() - this.getFontSize() * 13 / 6 * (rows + 1);
	}

	public byte execFunctionKey(int i)
	{
		int step = 3;
		if (this.m_sba[5] == 2)
		{
			step = 45;
		}
		// Indexes 0..11 mirror the key actions. Cases 8 and 9 rotate with modulo, and adding 360
		// before % keeps a turn below 0 in range: 10 - 45 + 360 = 325.
		switch (i)
		{
		case 0:
			// Sets key slot 5 to 1 and runs wm_timer_main(-1, 0) at once, so that pass sees slot 5
			// as holding 1.
			CanvasEx.m_sbaKey[5] = 1;
			this.wm_timer_main(-1, 0);
			break;
		case 1:
			this.changeStop();
			break;
		case 2:
			this.downSpeed();
			break;
		case 3:
			this.upSpeed();
			break;
		case 4:
			this.syousai();
			break;
		case 5:
			this.kouiki();
			break;
		case 6:
			this.change3D();
			break;
		case 7:
			this.zaimu();
			this.repaint();
			break;
		case 8:
			this.m_swa[3] = (short)((this.m_swa[3] + step) % 360);
			this.m_bRepaint = 1;
			break;
		case 9:
			this.m_swa[3] = (short)((this.m_swa[3] - step + 360) % 360);
			this.m_bRepaint = 1;
			break;
		case 10:
			this.m_iVA += 100;
			this.m_bRepaint = 1;
			break;
		case 11:
			// Clamps m_iVA to at least 100: 150 becomes 100, and 350 becomes 250.
			this.m_iVA = ((100 > this.m_iVA - 100) ? 100 : (this.m_iVA - 100));
			this.m_bRepaint = 1;
			break;
		default:
			return 0;
		}
		// Marks the click as used, so isMouseClickL reports no click while m_bMouseClick stays
		// set. Unknown indexes return 0 before reaching this.
		this.m_bMouseClick = 1;
		return 1;
	}

	/// <summary>
	/// Runs the buy-train window with cursor m_iBuyTrainP in 0..5. Row 0 changes m_iBuyTrainCom,
	/// rows 1..3 change bytes of the TrainSpec colour, and rows 4 and 5 confirm and cancel. Every
	/// move swaps the old row's colour before the new one's, so one row stays highlighted. Returns
	/// 1 to buy, -1 to cancel and 0 while open.
	/// </summary>
	public int checkBuyTrainPrmKey()
	{
		if ((CanvasEx.m_sbaKey[0] & 3) != 0 && this.m_iBuyTrainP > 0)
		{
			TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
			this.m_iBuyTrainP--;
			TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[1] & 3) != 0 && this.m_iBuyTrainP < 5)
		{
			TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
			this.m_iBuyTrainP++;
			TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
			this.m_bRepaint = 1;
		}
		int wy = TUWnd.m_iaY[this.m_iWndBuyTrainPrm];
		int wx = TUWnd.m_iaX[this.m_iWndBuyTrainPrm];
		// Rows are fontSize*13/12 high after a fontSize/6 margin. With font 12, a pointer 30 below
		// the window top gives (30-2)/13 = 2. Rows 4 and 5 come from searchTextIndex instead.
		int idx = (TUBase.m_iMouseY - wy - this.getFontSize() / 6) / (this.getFontSize() * 13 / 12);
		if (this.m_bMouseMove != 0 && wx < TUBase.m_iMouseX && TUBase.m_iMouseX < wx + this.getFontSize() * 50 / 6)
		{
			if (idx >= 0 && idx < 4)
			{
				TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
				this.m_iBuyTrainP = idx;
				TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
				this.m_bRepaint = 1;
			}
			else
			{
				idx = TUWnd2.searchTextIndex(this.m_iWndBuyTrainPrm, TUBase.m_iMouseY, TUBase.m_iMouseX);
				if (idx == 4 || idx == 5)
				{
					TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
					this.m_iBuyTrainP = idx;
					TUW_Text.swapColor(TUWnd.getText(this.m_iWndBuyTrainPrm, this.m_iBuyTrainP));
					this.m_bRepaint = 1;
				}
			}
		}
		if (idx >= 0 && idx < 4 && (TUBase.m_iMouseL == 1 || TUBase.m_iMouseL > 200L))
		{
			// A click or a long hold on rows 0..3 acts on columns: with font 12, a pointer 50
			// right of the window gives (50-2)/12 = 4, which acts as the left slot, and column 7
			// acts as the right slot.
			int col = (TUBase.m_iMouseX - wx - this.getFontSize() / 6) / this.getFontSize();
			if (col == 4)
			{
				CanvasEx.m_sbaKey[2] = 1;
			}
			if (col == 7)
			{
				CanvasEx.m_sbaKey[3] = 1;
			}
		}
		int pos = this.m_app.m_lvBuyTrain.m_pos;
		int c = TrainSpec.getColor(pos);
		// Rows 1, 2 and 3 select the byte at shift 16, 8 and 0. The extracted byte is checked
		// against 0 and 255 before 1 << sh is added or removed, so a change never carries into the
		// neighbouring byte.
		int sh = (3 - this.m_iBuyTrainP) * 8;
		c >>= sh;
		c &= 255;
		if ((CanvasEx.m_sbaKey[2] & 3) != 0)
		{
			// m_iBuyTrainCom stays within 0..getMaxCompose()-1.
			if (this.m_iBuyTrainP == 0)
			{
				if (this.m_iBuyTrainCom > 0)
				{
					this.m_iBuyTrainCom--;
				}
			}
			else if (this.m_iBuyTrainP < 4 && c > 0)
			{
				TrainSpec.s_o[pos].m_color -= 1 << sh;
			}
			this.putBuyTrainPrm();
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[3] & 3) != 0)
		{
			if (this.m_iBuyTrainP == 0)
			{
				if (this.m_iBuyTrainCom < this.getMaxCompose() - 1)
				{
					this.m_iBuyTrainCom++;
				}
			}
			else if (this.m_iBuyTrainP < 4 && c < 255)
			{
				TrainSpec.s_o[pos].m_color += 1 << sh;
			}
			this.putBuyTrainPrm();
			this.m_bRepaint = 1;
		}
		int result;
		if (CanvasEx.m_sbaKey[4] == 1 || (this.isMouseClickL() != 0 && this.m_iBuyTrainP == 4))
		{
			// Confirming while the cursor is on row 5 still cancels.
			result = ((this.m_iBuyTrainP != 5) ? 1 : -1);
		}
		else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1 || (this.isMouseClickL() != 0 && this.m_iBuyTrainP == 5))
		{
			result = -1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public int getDiaDatWndY()
	{
		// The diagram data starts below five title-font lines plus one font size: with title
		// height 16 and font 12 that is 92.
		return this.m_fontT.getHeight() * 5 + this.getFontSize();
	}

	public int getDiaWndSize()
	{
		// Counts the font-size rows that fit between that top and a one-row bottom margin: a
		// height of 480 gives (480-92-12)/12 = 31.
		return (this.getHeight() - this.getDiaDatWndY() - this.getFontSize()) / this.getFontSize();
	}

	/// <summary>
	/// Moves the diagram cursor m_iDiaPos in steps of m_iDiaPS while also running command window
	/// iWnd. Returns m_ia2Pos+1 on confirm, -(m_ia2Pos+1) on cancel and 0 otherwise.
	/// </summary>
	public int checkDiaKey(int iWnd)
	{
		if ((CanvasEx.m_sbaKey[2] & 3) != 0)
		{
			// With single steps the cursor wraps from -1 to the last diagram. With larger steps, a
			// move that lands below m_iDiaPF is taken back.
			this.m_iDiaPos -= this.m_iDiaPS;
			if (this.m_iDiaPS > 1 && this.m_iDiaPos < this.m_iDiaPF)
			{
				this.m_iDiaPos += this.m_iDiaPS;
			}
			if (this.m_iDiaPS == 1 && this.m_iDiaPos < 0)
			{
				this.m_iDiaPos = Sub.getDiaCount() - 1;
			}
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[3] & 3) != 0)
		{
			this.m_iDiaPos += this.m_iDiaPS;
			// When m_iDiaPF is -1, stepping right from the last diagram wraps to 0. The two checks
			// below pull back moves that end past m_iDiaPF + count - 1.
			if (this.m_iDiaPF == -1 && this.m_iDiaPos == Sub.getDiaCount())
			{
				this.m_iDiaPos = 0;
			}
			if (this.m_iDiaPS > 1 && this.m_iDiaPF != -1 && this.m_iDiaPF <= this.m_iDiaPos - Sub.getDiaCount())
			{
				this.m_iDiaPos -= this.m_iDiaPS;
			}
			if (this.m_iDiaPF >= 0 && this.m_iDiaPF + Sub.getDiaCount() - 1 < this.m_iDiaPos)
			{
				this.m_iDiaPos -= this.m_iDiaPS;
			}
			this.m_bRepaint = 1;
		}
		if (this.m_bMouseMove != 0)
		{
			int pos = this.getDiaPos_Mouse();
			if (pos >= 0)
			{
				// Hovering moves the cursor toward the pointed diagram in whole multiples of
				// m_iDiaPS, truncating toward zero. With step 3, cursor 2 and pointer 10, d is 8,
				// which becomes 6, and the cursor lands on 8.
				int d = pos - this.m_iDiaPos;
				d = d / this.m_iDiaPS * this.m_iDiaPS;
				this.m_iDiaPos += d;
				this.m_bRepaint = 1;
			}
		}
		if (CanvasEx.m_sbaKey[1] == 1)
		{
			TUWnd2.cmdDown(iWnd);
			this.m_bRepaint = 1;
		}
		if (CanvasEx.m_sbaKey[0] == 1)
		{
			TUWnd2.cmdUp(iWnd);
			this.m_bRepaint = 1;
		}
		// The wheel drives the list, not the diagram cursor: positive notches call cmdUp.
		while (this.m_iMouseWheel > 0)
		{
			this.m_iMouseWheel--;
			TUWnd2.cmdUp(iWnd);
			this.m_bRepaint = 1;
		}
		while (this.m_iMouseWheel < 0)
		{
			this.m_iMouseWheel++;
			TUWnd2.cmdDown(iWnd);
			this.m_bRepaint = 1;
		}
		int result;
		if (CanvasEx.m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
		{
			if (this.isMouseClickL() != 0)
			{
				this.m_bMouseClick = 1;
				// When cmdSet reports a change, the click only moves the selection and returns 0.
				// Otherwise the current m_ia2Pos is returned as a confirm.
				if (TUWnd2.cmdSet(iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0)
				{
					this.m_bRepaint = 1;
					return 0;
				}
			}
			result = TUWnd2.m_ia2Pos[iWnd] + 1;
		}
		else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
		{
			result = -TUWnd2.m_ia2Pos[iWnd] - 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public int getDiaPos_Mouse()
	{
		// Converts the pointer to a grid cell of m_iDiaSizeY by m_iDiaSizeX, limited to
		// Sub.getDiaColumn() columns and m_sba[25] rows. Row 2, column 3 in a 5-column grid gives
		// 13; positions outside the grid give -1.
		int y = (TUBase.m_iMouseY - this.getDiaY()) / this.m_iDiaSizeY;
		int x = (TUBase.m_iMouseX - this.getDiaX()) / this.m_iDiaSizeX;
		int result;
		if (x < 0 || x >= Sub.getDiaColumn())
		{
			result = -1;
		}
		else if (y < 0 || y >= this.m_sba[25])
		{
			result = -1;
		}
		else
		{
			result = y * Sub.getDiaColumn() + x;
		}
		return result;
	}

	public byte isMouseClickL()
	{
		// A left click counts only when m_iMouseL is -1, m_bMouseClick is 0, and the pointer is
		// exactly at m_iMouseLY and m_iMouseLX, so a drag never confirms.
		return (byte)((TUBase.m_iMouseL == -1 && this.m_bMouseClick == 0 && this.m_iMouseLY == TUBase.m_iMouseY && this.m_iMouseLX == TUBase.m_iMouseX) ? 1 : 0);
	}

	/// <summary>
	/// Uses the same return code as checkDiaKey. Here a mouse move is consumed by clearing
	/// m_bMouseMove, and it moves the selection to the pointed item.
	/// </summary>
	public int checkWndKey(int iWnd)
	{
		if (CanvasEx.m_sbaKey[1] == 1)
		{
			TUWnd2.cmdDown(iWnd);
			this.m_bRepaint = 1;
		}
		if (CanvasEx.m_sbaKey[0] == 1)
		{
			TUWnd2.cmdUp(iWnd);
			this.m_bRepaint = 1;
		}
		if (this.m_bMouseMove != 0)
		{
			this.m_bMouseMove = 0;
			if (TUWnd2.cmdSet(iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0)
			{
				this.m_bRepaint = 1;
			}
		}
		while (this.m_iMouseWheel > 0)
		{
			this.m_iMouseWheel--;
			TUWnd2.cmdUp(iWnd);
			this.m_bRepaint = 1;
		}
		while (this.m_iMouseWheel < 0)
		{
			this.m_iMouseWheel++;
			TUWnd2.cmdDown(iWnd);
			this.m_bRepaint = 1;
		}
		int result;
		if (CanvasEx.m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
		{
			if (this.isMouseClickL() != 0)
			{
				this.m_bMouseClick = 1;
				if (TUWnd2.cmdSet(iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0)
				{
					this.m_bRepaint = 1;
					return 0;
				}
			}
			this.m_bRepaint = 1;
			result = TUWnd2.m_ia2Pos[iWnd] + 1;
		}
		else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
		{
			this.m_bRepaint = 1;
			result = -TUWnd2.m_ia2Pos[iWnd] - 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public int checkWndKey()
	{
		// Acts on the window returned by m_vWnd.last().
		return this.checkWndKey(this.m_vWnd.last());
	}

	/// <summary>
	/// Focus m_iYesNoY 0 means the pair in m_iWndYesNo with m_ia2Pos 0 or 1, while -1 and -2 select
	/// text rows 5 and 4 of iWnd (m_iYesNoY + 6). Leaving the pair sets the unselected option's
	/// colour to 6710886, and returning to it restores 16777215.
	/// </summary>
	public int checkYesNoKey(int iWnd, int bSub)
	{
		if (iWnd != 0 && (CanvasEx.m_sbaKey[0] & 3) != 0 || (CanvasEx.m_sbaKey[1] & 3) != 0)
		{
			if (this.m_iYesNoY == 0)
			{
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
				TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 6710886);
			}
			else
			{
				TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
			}
			if ((CanvasEx.m_sbaKey[0] & 3) != 0)
			{
				// Up lowers m_iYesNoY to no less than -2, and down raises it back toward 0. The
				// old highlight is swapped off before the new one is drawn.
				if (this.m_iYesNoY > -2)
				{
					this.m_iYesNoY--;
				}
			}
			else if (this.m_iYesNoY < 0)
			{
				this.m_iYesNoY++;
			}
			if (this.m_iYesNoY == 0)
			{
				TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
			}
			else
			{
				TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
			}
			this.m_bRepaint = 1;
		}
		if ((CanvasEx.m_sbaKey[2] & 3) != 0 || (CanvasEx.m_sbaKey[3] & 3) != 0)
		{
			if (this.m_iYesNoY == 0)
			{
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
				// Left and right switch between the two options only while focus is on the pair.
				TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo];
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
			}
			this.m_bRepaint = 1;
		}
		if (this.m_bMouseMove != 0)
		{
			this.m_bMouseMove = 0;
			if (iWnd != 0)
			{
				if (this.m_iYesNoY < 0)
				{
					TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
				}
				else
				{
					TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
				}
				int idx = TUWnd2.searchTextIndex(iWnd, TUBase.m_iMouseY, TUBase.m_iMouseX);
				// Hit indexes 4 and 5 map to focus -2 and -1. Any other index returns focus to the
				// pair, taking option 0 or 1 when the pointer is over one.
				if (idx >= 4)
				{
					this.m_iYesNoY = idx - 6;
				}
				else
				{
					this.m_iYesNoY = 0;
					idx = TUWnd2.searchTextIndex(this.m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX);
					if (idx == 0)
					{
						TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 0;
					}
					if (idx == 1)
					{
						TUWnd2.m_ia2Pos[this.m_iWndYesNo] = 1;
					}
				}
				if (this.m_iYesNoY < 0)
				{
					TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
				}
				else
				{
					TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
				}
				this.m_bRepaint = 1;
			}
			else if (TUWnd2.cmdSet(this.m_iWndYesNo, TUBase.m_iMouseY, TUBase.m_iMouseX) != 0)
			{
				this.m_bRepaint = 1;
			}
		}
		int result;
		if (CanvasEx.m_sbaKey[4] == 1 || this.isMouseClickL() != 0)
		{
			if (this.m_iYesNoY == 0)
			{
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
			}
			else
			{
				// On a text row with bSub 0, the answer returns at once without clearing m_bYesNo.
				// With bSub set, a nonzero m_ia2Pos keeps the dialog open by returning 0, while
				// option 0 restores the pair and returns 1.
				if (bSub == 0)
				{
					return TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
				}
				TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
				if (TUWnd2.m_ia2Pos[this.m_iWndYesNo] != 0)
				{
					return 0;
				}
				TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
				this.m_iYesNoY = 0;
			}
			this.m_bYesNo = 0;
			result = TUWnd2.m_ia2Pos[this.m_iWndYesNo] + 1;
		}
		else if (CanvasEx.m_sbaKey[5] == 1 || TUBase.m_iMouseR == 1)
		{
			if (this.m_iYesNoY == 0)
			{
				TUWnd.swapTextColor(this.m_iWndYesNo, TUWnd2.m_ia2Pos[this.m_iWndYesNo]);
			}
			else
			{
				TUWnd.swapTextColor(iWnd, this.m_iYesNoY + 6);
				TUWnd.setTextFC(this.m_iWndYesNo, 1 - TUWnd2.m_ia2Pos[this.m_iWndYesNo], 16777215);
				// Cancel returns -(m_ia2Pos+1) after removing the highlight. m_iYesNoY resets to 0
				// only when bSub is set.
				if (bSub != 0)
				{
					this.m_iYesNoY = 0;
				}
			}
			this.m_bYesNo = 0;
			result = -TUWnd2.m_ia2Pos[this.m_iWndYesNo] - 1;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public void constructMorido(int fy, int fx, int ty, int tx)
	{
		// The raised ground runs linearly between the terrain heights read at the two ends.
		int fz = (int)Map.getZ_RYX(fy, fx);
		int tz = (int)Map.getZ_RYX(ty, tx);
		this.constructMorido_main(fz, fy, fx, tz - fz, ty - fy, tx - fx);
	}

	public void constructMorido()
	{
		// Uses the stored start and end points, then calls constructRail.
		this.constructMorido_main(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_iNZ - this.m_iFZ, this.m_iNY - this.m_iFY, this.m_iNX - this.m_iFX);
		this.constructRail();
	}

	public void constructMorido_main(int fz, int fy, int fx, int vz, int vy, int vx)
	{
		// (vx, -vy) is perpendicular to the path and is divided by len/24: vx 96 and vy 0 give an
		// offset of 24. The two passes use that offset and its negation.
		int oy = vx;
		int ox = -vy;
		int len = (Math.Abs(vy) <= Math.Abs(vx)) ? Math.Abs(vx) : Math.Abs(vy);
		// Nothing is raised for a path of no length; one shorter than 48 is offset by its own
		// length (divisor 1).
		if (len == 0)
		{
			return;
		}
		oy /= Math.Max(1, len / 24);
		ox /= Math.Max(1, len / 24);
		for (int i = 0; i < 2; i++)
		{
			int py = -1;
			int px = -1;
			// Samples every m_swa[6] units with integer interpolation. changeSeaLevel is called
			// once per new grid cell and once more at the last sample; for example, len 96 with
			// m_swa[6] 16 gives samples 0..6.
			for (int j = 0; j <= len / this.m_swa[6]; j++)
			{
				int z = fz + vz * j * this.m_swa[6] / len;
				int y = fy + vy * j * this.m_swa[6] / len + oy;
				int x = fx + vx * j * this.m_swa[6] / len + ox;
				int my = y / this.m_swa[6];
				int mx = x / this.m_swa[6];
				if (py != my || px != mx || j == len / this.m_swa[6])
				{
					py = my;
					px = mx;
					this.changeSeaLevel(z, y, x);
				}
			}
			oy = -oy;
			ox = -ox;
		}
	}

	public void constructTunnel()
	{
		int[] mesh = null;
		// divisionMesh returns a flat list of z, y, x triples. Each pass pairs one point with the
		// next and advances by 3.
		mesh = Sub.divisionMesh(this.m_iFZ, this.m_iFY, this.m_iFX, this.m_iNZ, this.m_iNY, this.m_iNX);
		int typ = 0;
		int idx = 0;
		while (idx < mesh.Length - 3)
		{
			int fz = mesh[idx];
			int fy = mesh[idx + 1];
			int fx = mesh[idx + 2];
			int tz = mesh[idx + 3];
			int ty = mesh[idx + 4];
			int tx = mesh[idx + 5];
			byte mark = 0;
			// A segment is type 2 when the ground at either end is less than 50 above the point,
			// and type 3 when it is at least 50 above both ends.
			if ((double)Map.getZ_RYX(fy, fx) < (double)((float)(fz + 50)) || (double)Map.getZ_RYX(ty, tx) < (double)((float)(tz + 50)))
			{
				// Type 2 right after type 3 sets map type 52 on four cells built from both
				// roundings of the previous segment's midpoint. The first segment, while typ is
				// still 0, never marks.
				if (typ != 0 && typ != 2)
				{
					this.setMapTyp((mesh[idx - 2] + fy - 1) / 2 / Map.m_ms, (mesh[idx - 1] + fx - 1) / 2 / Map.m_ms, 52);
					this.setMapTyp((mesh[idx - 2] + fy - 1) / 2 / Map.m_ms, (mesh[idx - 1] + fx) / 2 / Map.m_ms, 52);
					this.setMapTyp((mesh[idx - 2] + fy) / 2 / Map.m_ms, (mesh[idx - 1] + fx - 1) / 2 / Map.m_ms, 52);
					this.setMapTyp((mesh[idx - 2] + fy) / 2 / Map.m_ms, (mesh[idx - 1] + fx) / 2 / Map.m_ms, 52);
				}
				typ = 2;
			}
			else
			{
				if (typ == 2)
				{
					mark = 1;
				}
				typ = 3;
			}
			this.addRail(typ, this.m_iRailSpd, fz, fy, fx, tz, ty, tx);
			// Going from type 2 to type 3 marks the current segment's midpoint the same way, after
			// its rail is added.
			if (mark != 0)
			{
				this.setMapTyp((fy + ty - 1) / 2 / Map.m_ms, (fx + tx - 1) / 2 / Map.m_ms, 52);
				this.setMapTyp((fy + ty - 1) / 2 / Map.m_ms, (fx + tx) / 2 / Map.m_ms, 52);
				this.setMapTyp((fy + ty) / 2 / Map.m_ms, (fx + tx - 1) / 2 / Map.m_ms, 52);
				this.setMapTyp((fy + ty) / 2 / Map.m_ms, (fx + tx) / 2 / Map.m_ms, 52);
			}
			idx += 3;
		}
		// dy, dx and the next z are taken before the start point is overwritten with the end
		// point. The next target repeats the last step, so a start y of 100 and end y of 140 give
		// 180, clamped to m_swa[6]..Map.m_my*m_swa[6].
		int dy = this.m_iNY - this.m_iFY;
		int dx = this.m_iNX - this.m_iFX;
		this.m_sdwa[12] = this.m_iNZ + this.m_iNZ - this.m_iFZ;
		this.m_iFZ = this.m_iNZ;
		this.m_iFY = this.m_iNY;
		this.m_iFX = this.m_iNX;
		this.m_sdwa[13] = this.m_iNY + dy;
		this.m_sdwa[14] = this.m_iNX + dx;
		// m_sdwa[15] and m_sdwa[16] shift by the same step and are clamped to the same range.
		this.m_sdwa[15] = this.m_sdwa[15] + dy;
		this.m_sdwa[16] = this.m_sdwa[16] + dx;
		this.m_sdwa[13] = ((this.m_sdwa[13] >= Map.m_my * this.m_swa[6]) ? (Map.m_my * this.m_swa[6]) : this.m_sdwa[13]);
		this.m_sdwa[14] = ((this.m_sdwa[14] >= Map.m_mx * this.m_swa[6]) ? (Map.m_mx * this.m_swa[6]) : this.m_sdwa[14]);
		this.m_sdwa[13] = ((this.m_sdwa[13] <= this.m_swa[6]) ? this.m_swa[6] : this.m_sdwa[13]);
		this.m_sdwa[14] = ((this.m_sdwa[14] <= this.m_swa[6]) ? this.m_swa[6] : this.m_sdwa[14]);
		this.m_sdwa[15] = ((this.m_sdwa[15] >= Map.m_my * this.m_swa[6]) ? (Map.m_my * this.m_swa[6]) : this.m_sdwa[15]);
		this.m_sdwa[16] = ((this.m_sdwa[16] >= Map.m_mx * this.m_swa[6]) ? (Map.m_mx * this.m_swa[6]) : this.m_sdwa[16]);
		this.m_sdwa[15] = ((this.m_sdwa[15] <= this.m_swa[6]) ? this.m_swa[6] : this.m_sdwa[15]);
		this.m_sdwa[16] = ((this.m_sdwa[16] <= this.m_swa[6]) ? this.m_swa[6] : this.m_sdwa[16]);
		this.m_iPutRailFZ = this.m_iFZ;
		this.m_iPutRailFY = this.m_iFY;
		this.m_iPutRailFX = this.m_iFX;
		this.m_iPutRailTZ = this.m_sdwa[12];
		this.m_iPutRailTY = this.m_sdwa[13];
		this.m_iPutRailTX = this.m_sdwa[14];
		// The scroll position before the move is kept in m_lSCY and m_lSCX. m_la[15] and m_la[16]
		// then move by the step * m_swa[6] * 10.
		this.m_lSCY = this.m_la[15];
		this.m_lSCX = this.m_la[16];
		this.m_la[15] += dy * this.m_swa[6] * 10;
		this.m_la[16] += dx * this.m_swa[6] * 10;
		// The cost is added to m_la[9] and taken from the funds through addFund.
		this.m_la[9] += this.m_sqwCost;
		this.addFund(-this.m_sqwCost);
	}
}
