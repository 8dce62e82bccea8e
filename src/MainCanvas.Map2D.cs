partial class MainCanvas : CanvasEx
{

/// <summary>
/// Returns 0 for map types 27 and 8 and 1 for every other type.
/// </summary>
public byte isSetRoad (int y, int x)
{
	int typ = getMapTyp (y, x);
	if (typ == 27) return 0;
	if (typ == 8) return 0;  // GetMapTyp
	return 1;
}

public byte isPlugin (int n)
{
	// Linear scan of Plugin; a match on any entry gives 1, no match or an empty array gives 0.
	for (int i = 0; i < Plugin.Length; i ++)
		if (Plugin[i] == n)	return 1;
	return 0;
}

public int getMaxCompose ()  // 虚弱性
{
	// The car limit is 99 when plugin 4 is present and 8 otherwise; putBuyTrainPrm treats it as an
	// exclusive upper bound on the zero-based car count.
	if (isPlugin (4) != 0)	return 99;
	return 8;
}

/**
 * 車両購入仕様をウィンドウに表示
 */
public void putBuyTrainPrm ()
{
	// m_iBuyTrainCom is a zero-based car count from 0 to max-1, so items 12 and 13 turn grey at
	// the lower and upper limits.
	int max = getMaxCompose ();
	if (m_iBuyTrainCom > 0)
		TUWnd.setTextFC (m_iWndBuyTrainPrm, 12, 0xffffff);
	else TUWnd.setTextFC (m_iWndBuyTrainPrm, 12, 0x666666);
	if (m_iBuyTrainCom < max - 1)
		TUWnd.setTextFC (m_iWndBuyTrainPrm, 13, 0xffffff);
	else TUWnd.setTextFC (m_iWndBuyTrainPrm, 13, 0x666666);
	{
		J_String s = new J_String();
		// The count is shown one-based and padded to two characters with spaces, so a value of 0
		// displays as " 1".
		IntToJString (ref s, m_iBuyTrainCom + 1, 2, (sbyte)' ');
		TUWnd.setString (m_iWndBuyTrainPrm, 7, s);	// E
	}
	{
		int typ = m_app.m_lvBuyTrain.m_pos;
		int color = TrainSpec.getColor (typ);
		// Splits the train color into R, G and B; each channel i uses item i*2+14 (grey at 0) and
		// item i*2+15 (grey at 255), and its two-digit hex value goes to item i+8.
		int[] ia = new int[3];
		ia[0] = getClrR (color);
		ia[1] = getClrG (color);
		ia[2] = getClrB (color);
		for (int i = 0; i < 3; i ++) 
		{
			if (ia[i] > 0)
				TUWnd.setTextFC (m_iWndBuyTrainPrm, i * 2 + 14, 0xffffff);
			else TUWnd.setTextFC (m_iWndBuyTrainPrm, i * 2 + 14, 0x666666);
			if (ia[i] < 255)
				TUWnd.setTextFC (m_iWndBuyTrainPrm, i * 2 + 15, 0xffffff);
			else TUWnd.setTextFC (m_iWndBuyTrainPrm, i * 2 + 15, 0x666666);
			J_String s = new J_String();
			IntToHex (ref s, ia[i], 2, (sbyte)'0');
			TUWnd.setString (m_iWndBuyTrainPrm, i + 8, s);
		}
		TUWnd.setTextFC (m_iWndBuyTrainPrm, 6, color | 0x2000000);
		TUWnd.setTextFC (m_iWndBuyTrainPrm, 11, color | 0x2000000);
		J_String price = new J_String();
		// The cast to long makes the multiplication run in 64 bits; for example, a unit price of
		// 1000 with m_iBuyTrainCom 2 gives 3000.
		LongToFundJString (ref price, TrainSpec.getPrice (typ) * (long)(m_iBuyTrainCom + 1), 13);
		TUWnd.setString (m_iWndBuyTrainPrm, 11, price);		// G
	}
}

//=========================================================

public void drawMesh (Graphics g, int y, int x, int s, int c)
{
	// Although the parameter is named y, it is used as the horizontal coordinate; callers pass the
	// screen X+1 and the top edge Y-s.
	s_tug.setColor (c);
	// Outside sketch mode the cell is filled. In sketch mode it is outlined only when m_sba[11] is
	// set, and otherwise nothing is drawn.
	if (m_bPutSketch == 0)
	{
		g.fillRect (y, x, s, s);
	}
	else if (m_sba[11] != 0)
	{
		// For blocks larger than 14 px the outline moves in 1 px and shrinks by 2, and for blocks
		// larger than 10 px a second inner outline thickens it.
		if (m_iBlockSize > 14)
		{
			y ++;
			x ++;
			s -= 2;
		}
		g.drawRect (y, x, s, s);
		if (m_iBlockSize > 10)
		{
			g.drawRect (y + 1, x + 1, s - 2, s - 2);
		}
	}
}

public unsafe void putMap (Graphics g)
{	int y, x, S, Y, X;
	int t;
	int i, n;
	
	if (m_bNoPutMap != 0)  return;
	
	// Drains Train.renewRZYX until it returns a negative index, passing each returned train to
	// Traveler.setTrainNonPlacement before anything is drawn.
	for (;;)
	{
		int index = Train.renewRZYX ();
		if (index < 0) break;
		Traveler.setTrainNonPlacement (index);
	}
	
	if (m_bTrainLock != 0) setCursorTrain ();
	// If the locked traveler can no longer be followed, the lock and traveler view are cleared and
	// cursor mode m_bCursorM is turned back on.
	if (m_bTravelerLock != 0 && setCursorTraveler () == 0)
	{	m_bTravelerLock = 0;
		m_bTravelerView = 0;
		m_bCursorM = 1;
	}
	if (m_bCarLock != 0) setCursorCar ();

	// Values of m_sba[5] above 1 hand the whole frame to putMap3D before the background is
	// cleared.
	if (m_sba[5] > 1)
	{
		putMap3D ();
		return;
	}
	
	if (m_sba[5] == 0) s_tug.setColor (0x000000);
	else s_tug.setColor (0x000066);
	g.fillRect (0, 0, getWidth (), getHeight ());
	
	int tile = 0;
	// Clamps the map's screen rectangle to the canvas; the map's top row gives the upper pixel
	// edge because screen y grows downward.
	int ry1 = Value.max (0, getPYfromMY (Map.m_my));
	int sx1 = Value.max (0, getSXfromMX (0));
	int ry2 = Value.min (getHeight (), getPYfromMY (0));
	int sx2 = Value.min (getWidth (), getSXfromMX (Map.m_mx));
	if (m_iBlockSize > 6 && m_sba[11] == 1 && m_bPutSketch == 0)
	{
		// With tile set, each cell is drawn 1 px smaller, so the base fill shows through as a grid
		// between cells.
		tile = 1;
		if (m_sba[5] != 0)
		{
			s_tug.setColor (0xbbaa44);	// RailBase
			g.fillRect (sx1, ry1, sx2 - sx1, ry2 - ry1);
		}
	}
	else if (m_bPutSketch == 0 && m_sba[5] != 0)
	{
		s_tug.setColor (0x66dd33);	// LandBase
		g.fillRect (sx1, ry1, sx2 - sx1, ry2 - ry1);	// ここが高速化の要！ みどり色の地面にした方がもっと効果的か…
	}
	
	if (m_bPutSBMP != 0)
	{
		HDC__* dc = Module1.CreateCompatibleDC (Activity.s_g.m_hDC);
		Module1.SelectObject (dc, m_hBMP);
		int ry = getMYfromPY (0);
		int sx = getMXfromSX (0);
		// sh and sw are the bitmap pixel row and column at the view's top-left corner; bitmap rows
		// count from the top, so the map row is flipped with m_my - ry - 1.
		int sh = m_iBMPHeight * (Map.m_my - ry - 1) / Map.m_my;
		int sw = m_iBMPWidth * sx / Map.m_mx;
		double bry = (double)Map.getRYMax () * sh / m_iBMPHeight;
		double bsx = (double)Map.getRXMax () * sw / m_iBMPWidth;
		// Converts the bitmap corner back to world coordinates and then to screen coordinates, so
		// the blit lands where that bitmap pixel actually belongs.
		bry = Map.getRYMax () - bry;
		int py2 = getPYfromRY ((int)bry);
		int px2 = getSXfromRX ((int)bsx);
		int dh = Map.m_my * m_iBlockSize;
		int dw = Map.m_mx * m_iBlockSize;
		// Covers the visible block count plus 10 in each direction, converts that to bitmap pixels
		// (hh, ww), and then converts back to screen pixels, so integer rounding keeps the source
		// and destination sizes in the same ratio.
		int yy = getHeight () / m_iBlockSize + 10;
		int xx = getWidth () / m_iBlockSize + 10;
		int dydy = yy * m_iBlockSize;
		int dxdx = xx * m_iBlockSize;
		int hh = m_iBMPHeight * dydy / dh;
		int ww = m_iBMPWidth * dxdx / dw;
		dydy = hh * dh / m_iBMPHeight;
		dxdx = ww * dw / m_iBMPWidth;
		Module1.StretchBlt (
			Activity.s_g.m_hDC, px2, py2, dxdx, dydy,
			dc, sw, sh, ww, hh, 0xcc0020
		);
		Module1.DeleteDC (dc);
	}
	if (m_bPutSXMLW != 0)
	{
		int ww = getWidth () + 300;
		int hh = getHeight () + 300;
		s_tug.setColor (0x00ffff);	// SketchW;
		// m_iaSketchW is read backwards in groups of four (x2, y2, x1, y1), so it is stored as y1,
		// x1, y2, x2 and its length must be a multiple of 4.
		for (i = m_iaSketchW.Length - 1; i >= 0; i --)
		{
			int x2 = m_iaSketchW[i]; i --;
			int y2 = m_iaSketchW[i]; i --;
			int x1 = m_iaSketchW[i]; i --;
			int y1 = m_iaSketchW[i];
			
			y2 = getPYfromRY (y2);
			x2 = getSXfromRX (x2);
			y1 = getPYfromRY (y1);
			x1 = getSXfromRX (x1);
			
			// A segment is drawn if either endpoint lies within a 300 px margin around the canvas.
			if (((y2 > -300 && y2 < hh) && (x2 > -300 && x2 < ww))
			||  ((y1 > -300 && y1 < hh) && (x1 > -300 && x1 < ww))
			) g.drawLine (x1, y1, x2, y2, 5);
		}
	}
	if (m_bPutSXMLR != 0)
	{
		int ww = getWidth () + 300;
		int hh = getHeight () + 300;
		s_tug.setColor (0xffff99);	// SketchR;
		// Uses the same four-value backward layout and 300 px margin test as the m_iaSketchW loop.
		for (i = m_iaSketchR.Length - 1; i >= 0; i --)
		{
			int x2 = m_iaSketchR[i]; i --;
			int y2 = m_iaSketchR[i]; i --;
			int x1 = m_iaSketchR[i]; i --;
			int y1 = m_iaSketchR[i];
			
			y2 = getPYfromRY (y2);
			x2 = getSXfromRX (x2);
			y1 = getPYfromRY (y1);
			x1 = getSXfromRX (x1);
			
			if (((y2 > -300 && y2 < hh) && (x2 > -300 && x2 < ww))
			||  ((y1 > -300 && y1 < hh) && (x1 > -300 && x1 < ww))
			) g.drawLine (x1, y1, x2, y2, 5);
		}
	}
	// When m_sba[5] is 0, putMapH does all the drawing; every later pass in this method sits
	// inside the else block.
	if (m_sba[5] == 0)
	{
		putMapH (g);
	}
	else
	{
	for (y = 0; y < m_swa[0]; y++)
	{	S = getSYfromMY (y);
		// S is a bottom-up screen row. Rows still below the canvas are skipped, and the loop stops
		// at the first row past the top; Y then flips S to a top-down pixel row.
		if (S <= -m_iBlockSize) continue;
		if (S >= getHeight ())  break;
		Y = getHeight () - S - 1;
		for (x = 0; x < m_swa[1]; x++)
		{	X = getSXfromMX (x);
			if (X <= -m_iBlockSize) continue;
			if (X >= getWidth ())  break;
			int typ = getMapTyp (y, x);
			int s = m_iBlockSize - tile;
			
			// Any type for which isRoad is nonzero gets the grey fill, and the switch is never
			// reached.
			if (isRoad (typ) != 0)
			{
				drawMesh (g, X + 1, Y - s, s, 0xaaaaaa);
				continue;
			}
			
			switch (typ)
			{
			case 0 :
				drawMesh (g, X + 1, Y - s, s, 0x000099);
				break;
			case 1 :
				drawMesh (g, X + 1, Y - s, s, 0x99ffff);
				break;
			case 2 :
				drawMesh (g, X + 1, Y - s, s, 0xddcc66);
				break;
			case 3 :
				drawMesh (g, X + 1, Y - s, s, 0xaa9933);
				break;
			case 4 :
				drawMesh (g, X + 1, Y - s, s, 0x55bb44);
				break;
			case 5 :
				// Outside tile and sketch modes, the base fill at 143 already has this color, so
				// the cell is skipped.
				if (tile == 1 || m_bPutSketch != 0)
					drawMesh (g, X + 1, Y - s, s, 0x66dd33);
				break;
			case 6 :
				drawMesh (g, X + 1, Y - s, s, 0x449955);
				break;
			case 7 :
				if (m_bPutSketch == 1) break;
				drawMesh (g, X + 1, Y - s, s, 0xc0b890);
				break;
			case 8 :
				// Uses the station found at this cell; if none is found the cell stays undrawn. A
				// negative minimum of m_PDH and m_PDO shifts the color, for example w = -1 gives
				// 0xffff80 - 0x201 = 0xfffd7f.
				n = Station.searchStIndex_myx_0 (y, x);
				if (n < 0) break;
				int w = Value.min (Station.m_PDH[n], Station.m_PDO[n]);	// 敵が先に登録されているものとして。
				int sc;
				if (w >= 0)
					sc = 0xcccccc;
				else	sc = 0xffff80 + w * 0x201;
				drawMesh (g, X + 1, Y - s, s, sc);
				break;
			case 9 :
				drawMesh (g, X + 1, Y - s, s, 0xaacccc);
				break;
			
			case 27 :
				drawMesh (g, X + 1, Y - s, s, 0xffffff);
				break;
			case 28 :	// 2021-09-21
			case 29 :
			case 30 :
			case 31 :
			case 32 :
			case 33 :
			case 34 :
			case 35 :
			case 36 :
			case 37 :
			case 38 :
			case 39 :
				int bc = 0xbbbbff;
				// Each step of type darkens red and green by 0x11; type 30 gives 0xbbbbff -
				// 2*0x111100 = 0x9999ff.
				bc -= (typ - 28) * 0x111100;
				drawMesh (g, X + 1, Y - s, s, bc);
				break;
			case 40 :
			case 41 :
			case 42 :
			case 43 :
			case 44 :
			case 45 :
			case 46 :
			case 47 :
			case 48 :
			case 49 :
			case 50 :
			case 51 :
				int rc = 0xffbbbb;
				// Each step of type darkens green and blue by 0x11; type 42 gives 0xffbbbb -
				// 2*0x1111 = 0xff9999.
				rc -= (getMapTyp (y, x) - 40) * 0x1111;
				drawMesh (g, X + 1, Y - s, s, rc);
				break;
			}
		}
	}
	
	// The put list is rebuilt lazily after setPutArea whenever it has been cleared.
	if (Rail.m_iaPutList == null)
	{
		setPutArea ();
		Rail.renewPutList ();
	}
	
	// Entries are 12 ints wide. Drawing stops at the first entry whose first field is 1; those
	// remaining entries are drawn later, at 366, after the non-elevated items, which keeps them on
	// top.
	for (i = 0; i < Rail.m_iaPutList.Length; i += 12)
	{
		if (Rail.m_iaPutList[i] == 1) break;
		putRail2D (i);
	}
	
	for (n = 0; n < Rail.size (); n ++)
	{
		if (Rail.isValid (n) == 0) continue;
		if (Rail.isElevated (n) != 0) continue;
		putSignal2D (n);
		// n ^ Rail.DIR is the index for the opposite direction of the same rail, so signals are
		// drawn for both directions.
		putSignal2D (n ^ Rail.DIR);
	}
	
	s_tug.setColor (0xffffcc);
	// The antenna square size is one eighth of a block, clamped to 2..10 px; a 40 px block gives 5
	// px and an 8 px block gives 2 px.
	t = Value.max (2, m_iBlockSize / 8);
	t = Value.min (10, t);
	for (n = 0; n < Antenna.size (); n ++)
	{
		if (Antenna.isValid (n) == 0) continue;
		if (Antenna.isElevated (n) != 0) continue;
		Y = getPYfromRY (Antenna.m_y[n]);
		X = getSXfromRX (Antenna.m_x[n]);
		if (Y < 0 || Y >= getHeight () || X < 0 || X >= getWidth ())
			continue;	// 2021-09-21
		g.fillRect (X - t / 2, Y - t / 2, t, t);
	}
	
	for (n = 0; n < Train.size (); n ++)
	{
		if (Train.isArrange (n) == 0) continue;
		if (Train.isElevated (n) != 0) continue;
		putTrainRS (n);
	}
	
	// Continues from the index where the first pass stopped, so each put-list entry is drawn
	// exactly once.
	for (; i < Rail.m_iaPutList.Length; i += 12)
	{
		putRail2D (i);
	}
	
	for (n = 0; n < Rail.size (); n ++)
	{
		if (Rail.isValid (n) == 0) continue;
		if (Rail.isElevated (n) == 0) continue;
		putSignal2D (n);
		putSignal2D (n ^ Rail.DIR);
	}
	
	s_tug.setColor (0xffffcc);
	for (n = 0; n < Antenna.size (); n ++)
	{
		if (Antenna.isValid (n) == 0) continue;
		if (Antenna.isElevated (n) == 0) continue;
		Y = getPYfromRY (Antenna.m_y[n]);
		X = getSXfromRX (Antenna.m_x[n]);
		if (Y < 0 || Y >= getHeight () || X < 0 || X >= getWidth ())
			continue;	// 2021-09-21
		g.fillRect (X - t / 2, Y - t / 2, t, t);
	}
	
	for (n = 0; n < Train.size (); n ++)
	{
		if (Train.isArrange (n) == 0) continue;
		if (Train.isElevated (n) == 0) continue;
		putTrainRS (n);
	}
	
	s_tug.setColor (0xffff66);
	for (n = 0; n < Traveler.size (); n ++)
	{
		if (Traveler.obj[n].isStart () == 0) continue;
		long l = Traveler.obj[n].getRYXq ();
		if (l < 0) continue;
		// The packed value holds the pixel-space y in part 0 and x in part 1; a negative value
		// means the traveler has no position and is skipped.
		int ry = TUJLib.toInt (l, 0);
		Y = getPYfromRY (ry);
		int sx = TUJLib.toInt (l, 1);
		X = getSXfromRX (sx);
		if (Y < 0 || Y >= getHeight ())
			continue;
		if (X < 0 || X >= getWidth ()) continue;
		g.fillRect (X - 2, Y - 2, 5, 5);
	}
	s_tug.setColor (0xff0000);
	for (n = 0; n < Car.size (); n ++)
	{
		if (Car.obj[n].isValid () == 0) continue;
		if (Car.obj[n].m_SP < 0) continue;	// 確認
		long l = Car.obj[n].getRYXq ();
		int ry = TUJLib.toInt (l, 0);
		int sx = TUJLib.toInt (l, 1);
		Y = getPYfromRY (ry);
		X = getSXfromRX (sx);
		if (Y < 0 || Y >= getHeight ())
			continue;
		if (X < 0 || X >= getWidth ()) continue;
		g.fillRect (X - 3, Y - 3, 7, 7);
	}
	
	if (m_sba[9] == 1)
	{
		setFontSmall ();
		// Stations are labelled from last to first. Each label starts 2.5 blocks above and one
		// block to the left of the station cell, and it is skipped if that corner falls off the
		// canvas.
		for (n = Station.size () - 1; n >= 0; n --)
		{
			if (Station.isValid (n) == 0) continue;
			t = m_iBlockSize;
			if (m_iBlockSize > 6) t --;
			int my = Station.m_y[n];
			int mx = Station.m_x[n];
			int sx = getSXfromMX (mx);
			int py = getPYfromMY (my);
			Y = py - t * 5 / 2;
			X = sx - t;
			if (Y < 0 || X < 0) continue;	// 2021-07-03 n文字めがはみ出してたので修正
			if (Y >= getHeight () || X >= getWidth ()) continue;
			
			// The 32-char buffer is allocated once and reused for every label. When m_sba[13] is
			// set and the station is not a yard, the waiting count is prefixed in brackets, for
			// example "[3]".
			if (g_putMap == null) g_putMap = new char[32];
			int L = 0;
			if (m_sba[13] != 0 && Station.isYard (n) == 0)
			{
				g_putMap[L ++] = '[';
				L = IntToJString (g_putMap, L, Station.getWaitingNum (n), 1, '0');
				g_putMap[L ++] = ']';
			}
			L = TUJLib.strcat (g_putMap, L, Station.getNameCA (n));
			
			int val = Value.min (Station.m_PDH[n], Station.m_PDO[n]);
			int bc = 0x003355;
			int fc = 0x1ddeeff;
			if (val < 0)
			{
				bc = val * 0x201 + 0xffff80;
				fc = 0x1003355;
			}
			s_tug.drawStringEx (g_putMap, 0, L, X, Y, 0xffff, 0xffff, bc, fc); 
		}
		setFontStandard ();
	}
	
	int k;
	// Items in m_iaRailList are 5 ints wide, and the first int is the rail index drawn in the
	// highlight color.
	for (k = 0; m_iaRailList != null && k < m_iaRailList.Length; k += 5)
	{
		i = m_iaRailList[k];
		putRail2D (i, 0x0000ff, Rail.isElevated (i), 0);
	}
	}
}

public unsafe void putMapH (Graphics g)
{
	int x, y, n, type;
	
	// Grid lines use a GDI pen that is selected into the shared DC, and the previous pen is
	// restored before the new one is deleted.
	if (m_sba[11] == 1 && m_iBlockSize > 2)
	{
		int ry1 = getPYfromMY (m_swa[0]);
		int ry2 = Value.min (getHeight (), getPYfromMY (0));
		int sx1 = getSXfromMX (0);
		int sx2 = Value.min (getWidth (), getSXfromMX (m_swa[1]));
		HPEN__* pen = Module1.CreatePen (0, 1, 0xff0000);
		void* oldPen = Module1.SelectObject (Activity.s_g.m_hDC, pen);
		for (y = ry1; y <= ry2; y += m_iBlockSize)
		{
			Module1.MoveToEx (Activity.s_g.m_hDC, sx1, y, 0);
			Module1.LineTo (Activity.s_g.m_hDC, sx2, y);
		}
		for (x = sx1; x <= sx2; x += m_iBlockSize)
		{
			Module1.MoveToEx (Activity.s_g.m_hDC, x, ry1, 0);
			Module1.LineTo (Activity.s_g.m_hDC, x, ry2);
		}
		Module1.SelectObject (Activity.s_g.m_hDC, oldPen);
		Module1.DeleteObject (pen);
	}
	
	s_tug.setColor (0xffffff);
	for (n = 0; n < FoBuild.size (); n ++)
	{
		if (FoBuild.isValid (n) == 0)   continue;
		int Y2 = getPYfromRY (FoBuild.m_fy[n]);
		int X2 = getSXfromRX (FoBuild.m_fx[n]);
		int Y1 = getPYfromRY (FoBuild.m_ty[n]);
		int X1 = getSXfromRX (FoBuild.m_tx[n]);
		
		// (d, e) is the segment direction scaled to one third of a block. The line is shifted by
		// (-d, +e), which moves it perpendicular to its direction.
		float d = Y1 - Y2;  float e = X1 - X2;
		float len = (float)FastMath.sqrt (d * d + e * e);
		d = d * m_iBlockSize * 2 / 6 / len;
		e = e * m_iBlockSize * 2 / 6 / len;
		
		int S = m_iBlockSize / 2;
		
		// For even block sizes lr is 1, which makes S odd; for example, block 12 gives 6, then 6|1
		// = 7, and min(7, 12-5) keeps it at 7.
		int lr = (m_iBlockSize + 1) & 1;	// 刻みを偶数にし小さい球体の数を少なく
		S &= 0xfffe;
		S |= lr;	// 2021-07-25
		
		S = Value.min (S, m_iBlockSize - 5);	// ブロックサイズに応じて各1減らす。
		S = Value.max (S, 1);
		// Yards get a third of the thickness and offset; S = 5 becomes (5+1)/3 = 2.
		if (FoBuild.isYard (n) != 0)
		{
			S = (S + 1)/3;
			d = (float)(d / 3.0);
			e = (float)(e / 3.0);
		}
		s_tug.drawLineD (X2 - d, Y2 + e, X1 - d, Y1 + e, S);
	}
	
	if (Rail.m_iaPutList == null)
	{
		setPutArea ();
		Rail.renewPutList ();
	}
	
	// x serves as the put-list index here, so the second loop at 554 resumes exactly where the
	// first one stopped.
	for (x = 0; x < Rail.m_iaPutList.Length; x += 12)
	{
		if (Rail.m_iaPutList[x] == 1) break;
		putRail2D (x);
	}
	
	for (n = 0; n < Train.size (); n ++)
	{
		if (Train.isArrange (n) == 0) continue;
		if (Train.isElevated (n) != 0) continue;
		putTrainRS (n);
	}
	
	for (; x < Rail.m_iaPutList.Length; x += 12)
	{
		putRail2D (x);
	}
	
	for (n = 0; n < Train.size (); n ++)
	{
		if (Train.isArrange (n) == 0) continue;
		if (Train.isElevated (n) == 0) continue;
		putTrainRS (n);
	}
	
	if (m_sba[9] == 1)
	{
		setFontSmall ();
		for (n = Station.size () - 1; n >= 0; n --)
		{
			if (Station.isValid (n) == 0) continue;
			type = m_iBlockSize;
			if (m_iBlockSize > 6) type --;
			int my = Station.m_y[n];
			int mx = Station.m_x[n];
			int sx = getSXfromMX (mx);
			int py = getPYfromMY (my);
			int Y = py - type * 5 / 2;
			int X = sx - type;
			if (Y < 0 || X < 0) continue;	// 2021-07-03 n文字めがはみ出してたので修正
			if (Y >= getHeight () || X >= getWidth ()) continue;
			s_tug.drawStringEx
				(Station.getNameCA (n), X, Y, 0xffff, 0xffff, 0xffffff, 0x10000ff);
		}
		setFontStandard ();
	}
	
	for (x = 0; m_iaRailList != null && x < m_iaRailList.Length; x += 5)
	{
		n = m_iaRailList[x];
		putRail2D (n, 0x0099ff, Rail.isElevated (n), 1);
	}
}

public void putMapS (Graphics g)
{
	int i, x, y, sx, sy, n, t;
	int[] ia;
	
	s_tug.setColor (0x000066);
	g.fillRect (0, 0, getWidth (), getHeight ());
	
	// Draws one pixel per map cell, centered on the canvas; row sy is plotted at y - sy, so the
	// map's row 0 is at the bottom.
	int py = getHeight () / 2 - Map.m_my / 2;
	sx = getWidth () / 2 - Map.m_mx / 2;
	s_tug.setColor (0x225511);	// LandBase
	g.fillRect (sx, py, Map.m_mx, Map.m_my);
	
	y = py + Map.m_my - 1;
	for (sy = 0; sy < Map.m_my; sy ++)
	{	for (x = 0; x < Map.m_mx; x ++)
		{
			
			int type = getMapTyp (sy, x);
			
			int c = -1;
			switch (type)
			{
			case 1 :
				c = 0x99ffff;
				break;
			case 2 :
				c = 0xddcc66;
				break;
			case 3 :
				c = 0xaa9933;
				break;
			case 4 :
				c = 0x449955;
				break;
			case 5 :
				break;
			case 6 :
				c = 0x114422;
				break;
			case 7 :
				c = 0xc0b890;
				break;
			case 8 :
				ia = Station.searchStIndex_myx (sy, x);
				// Takes the first station returned for the cell and colors it with the same
				// negative-minimum shift used in putMap.
				int val = Value.min (Station.m_PDH[ia[0]], Station.m_PDO[ia[0]]);
				if (val >= 0)
					c = 0xcccccc;
				else	c = 0xffff80 + val * 0x201;
				break;
			case 9 :
				c = 0xaacccc;
				break;
			case 27 :
				c = 0xffffff;
				break;
			case 28 :
			case 29 :
			case 30 :
			case 31 :
			case 32 :
			case 33 :
			case 34 :
			case 35 :
			case 36 :
			case 37 :
			case 38 :
			case 39 :
				c = 0xbbbbff;	// 2021-09-21
				break;
			case 40 :
			case 41 :
			case 42 :
			case 43 :
			case 44 :
			case 45 :
			case 46 :
			case 47 :
			case 48 :
			case 49 :
			case 50 :
			case 51 :
				c = 0xffbbbb;
				break;
			}
			if (c >= 0)
				s_tug.setPixel (sx + x, y - sy, c);
		}
	}
	
	for (i = 0; i < Rail.size (); i ++)
	{
		if (Rail.isValid (i) == 0) continue;

		// Rail color priority: when m_sba[12] is set and the block's train index is non-negative,
		// that train's color is used; otherwise getRailColor is used when m_sba[14] is set;
		// otherwise a plain white or pinkish white is chosen by elevation.
		if (m_sba[12] != 0 && Rail.m_iHS[i] >= 0 && Heisoku.m_ti[Rail.m_iHS[i]] >= 0)
		{
			n = Train.m_Clr[Heisoku.m_ti[Rail.m_iHS[i]]];
		}
		else if (m_sba[14] != 0)
		{
			n = getRailColor (i);
		}
		else
		{
			if (Rail.isElevated (i) != 0)
				n = 0xffeeee;
			else	n = 0xffffff;
		}
		s_tug.setColor (n);
		
		// Rail endpoints are world coordinates divided by m_swa[6] to fit the one-pixel-per-cell
		// scale.
		g.drawLine (
			sx + Rail.m_iFX[i] / m_swa[6],	// 2021-05-11
			y - Rail.m_iFY[i] / m_swa[6],
			sx + Rail.m_iTX[i] / m_swa[6],
			y - Rail.m_iTY[i] / m_swa[6]
		);
	}
	
	if (m_sba[12] != 0)
	for (x = 0; x < Train.size (); x ++)
	{
		if (Train.isArrange (x) == 0) continue;
		s_tug.setColor (Train.m_Clr[x]);
		// Plots every car of each placed train until getRSIndex returns a negative value.
		for (t = 0; Train.getRSIndex (x, t) >= 0; t ++)
		{
			s_tug.setPixel (sx + Train.getRCX (x, t) / m_swa[6], y - Train.getRCY (x, t) / m_swa[6]);
		}
	}
	
	int putSizeY = getPutSizeY();
	int putSizeX = getPutSizeX();
	s_tug.setColor (0xffffff);
	// Outlines the current view area, centered on m_swa[5] and m_swa[4], in the same scaled
	// coordinates.
	g.drawRect (sx + m_swa[5] - putSizeX / 2, y - m_swa[4] - putSizeY / 2, putSizeX, putSizeY);
}

}
