/*
 * Handles map command mode in state 21: checkCmdKey routes each key check to exactly one active
 * layer, from the yes/no prompt down to the bare map cursor. Menu windows made by createCmdWnd are
 * stacked in m_vWnd as the player descends, and execCmdWnd turns a choice into either a sub-menu
 * or a tool through startCmd. A tool records a start point in m_iFY/m_iFX and an end point from
 * the cursor. confirmCmd prices it into m_sqwCost and opens the prompt, and execCmd builds on yes.
 * Flags such as m_bRepaint and m_bRenewPutArea ask the drawing code to redraw.
 */
using System;

/// <summary>
/// コマンド: 地図の上で決定（Enter かクリック）すると、そのマスにある物の一覧（m_iWndChoice）か
/// コマンド窓（m_iWndCmd）が開き、その項目から各操作の道具（m_iCmdNow）や窓に進む。
/// 道具はカーソルで始点と終点（または1点）を決め、費用を見せて はい/いいえ を聞いてから作る。
/// </summary>
internal partial class MainCanvas : CanvasEx
{
	// m_iCmdNow: 使っている道具。0 なし
	const int CMD_RAIL = 1;		// 線路の敷設（m_iFT 0 地上 / 1 高架 / 2 盛土 / 50 トンネル）
	const int CMD_RAILSPD = 2;	// 速度変更（m_iSubCmdPos 1 なら高架）
	const int CMD_RAILDEL = 3;	// 線路の撤去（同上）
	const int CMD_FORM = 4;		// ホーム（m_iFT 300）と車庫（301）
	const int CMD_FORMDEL = 5;	// ホーム・車庫の撤去
	const int CMD_ST = 6;		// 駅舎
	const int CMD_STDEL = 7;	// 駅舎の撤去
	const int CMD_SIG = 8;		// 信号
	const int CMD_SIGDEL = 9;	// 信号の撤去
	const int CMD_POINT = 10;	// 分岐器（点を決めてから矢印で分岐の向き）
	const int CMD_PLACE = 11;	// 列車 m_iTrainIdx の配置（点を決めてから矢印で向き）
	const int CMD_LAND = 12;	// 土地の購入（m_iFT 100）と売却（101）
	const int CMD_PROP = 13;	// 建物の建設（種類 m_iIdx）
	const int CMD_PROPDEL = 14;	// 建物の解体
	const int CMD_GROUND = 15;	// 整地（m_iFT 400、始点の高さに揃える）
	const int CMD_ROAD = 16;	// 道路の建設（m_iFT 500）と撤去（501）
	const int CMD_SELL = 17;	// 列車 m_iTrainIdx の売却（はい/いいえ の間だけ）

	/// <summary>
	/// 項目の文字列を縦に並べたコマンド窓。
	/// </summary>
	public int createCmdWnd(string[] sa)
	{
		// The position is set afterwards: by the caller for top-level windows, or by openSubCmdWnd
		// for sub-menus.
		int w = TUWnd2.add(0, 0, 0, 0, 0xffffff);
		for (int i = 0; i < sa.Length; i++)
			TUWnd.setString(w, i, sa[i]);
		return w;
	}

	/// <summary>
	/// コマンドの窓を作る（boot が呼ぶ）。
	/// </summary>
	public void createCmdWnd()
	{
		int fs = getFontSize();
		// Item order matters, because execCmdWnd indexes parallel arrays by the selected position;
		// adding or reordering entries here must be mirrored there.
		m_iWndCmd = createCmdWnd(new string[] { "線路", "駅", "信号", "列車", "土地", "道路", "情報", "機能" });
		TUWnd.m_iaY[m_iWndCmd] = fs * 3;
		TUWnd.m_iaX[m_iWndCmd] = fs / 2;
		m_iWndCRail = createCmdWnd(new string[] { "地上", "高架" });
		m_iWndCRSecchi = createCmdWnd(new string[] { "敷設", "盛土", "トンネル", "速度", "撤去" });
		m_iWndCRKouka = createCmdWnd(new string[] { "敷設", "速度", "撤去" });
		m_iWndCStation = createCmdWnd(new string[] { "ホーム", "車庫", "駅舎", "ホーム撤去", "駅舎撤去" });
		m_iWndCSignal = createCmdWnd(new string[] { "信号", "信号撤去", "分岐器" });
		m_iWndCTrain = createCmdWnd(new string[] { "購入", "一覧" });
		m_iWndCProp = createCmdWnd(new string[] { "購入", "売却", "建設", "解体", "整地" });
		m_iWndCPBuild = createCmdWnd(new string[] { "住宅小", "住宅中", "住宅大", "会社小", "会社中", "会社大" });
		m_iWndCRoad = createCmdWnd(new string[] { "建設", "撤去" });
		m_iWndCInfo = createCmdWnd(new string[] { "列車", "財務" });
		m_iWndCFunc = createCmdWnd(new string[] { "セーブ", "ロード", "東に結合", "北に結合" });
		m_iWndTrainCmd = createCmdWnd(new string[] { "配置", "展望", "売却" });
		TUWnd.m_iaY[m_iWndTrainCmd] = fs * 9 / 2;
		TUWnd.m_iaX[m_iWndTrainCmd] = fs * 13;
		m_iWndStationCmd = createCmdWnd(new string[] { "待ち客", "状態" });
		TUWnd.m_iaY[m_iWndStationCmd] = fs * 9 / 2;
		TUWnd.m_iaX[m_iWndStationCmd] = fs * 13;
		m_iWndStationWait = TUWnd2.add(fs * 9 / 2, 0, 0, 0, 0xffffff);
		m_iWndTravelerCmd = createCmdWnd(new string[] { "展望" });
		m_iWndCarCmd = createCmdWnd(new string[] { "展望" });
		TUWnd.m_iaY[m_iWndTravelerCmd] = TUWnd.m_iaY[m_iWndCarCmd] = fs * 3;
		TUWnd.m_iaX[m_iWndTravelerCmd] = TUWnd.m_iaX[m_iWndCarCmd] = getWidth() - fs * 3;
		m_iWndYesNo = TUWnd2.add(getHeight() / 3, getWidth() / 2 - fs * 3, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndYesNo, 0, "はい");
		TUWnd.setString(m_iWndYesNo, 1, "いいえ");
		// Moves the second item to row 0, column 6, so both answers sit on one line.
		TUWnd.getText(m_iWndYesNo, 1).m_iRow = 0;
		TUWnd.getText(m_iWndYesNo, 1).m_iCol = 6;
		// 線路の速度: 0「－」と 1「＋」は checkCursorKeyR がクリックで読む
		m_iWndRailTyp = TUWnd2.add(fs * 3, getWidth() - fs * 8, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndRailTyp, 0, "－");
		TUWnd.setString(m_iWndRailTyp, 1, "＋");
		TUWnd.getText(m_iWndRailTyp, 1).m_iRow = 0;
		TUWnd.getText(m_iWndRailTyp, 1).m_iCol = 12;
		// Slot 2, which putCmdWnd fills with the speed text, sits on the same row between the
		// minus and the plus.
		TUWnd.getText(m_iWndRailTyp, 2).m_iRow = 0;
		TUWnd.getText(m_iWndRailTyp, 2).m_iCol = 3;
	}

	/// <summary>
	/// 状態 21 のキー: はい/いいえ、列車の購入、選択窓、コマンド窓、物の窓、道具、地図の順に一つだけ。
	/// </summary>
	public void checkCmdKey(int ms)
	{
		int c;
		if (m_bYesNo != 0) {
			// A result of 1 means yes; any nonzero result ends the prompt.
			c = checkYesNoKey(0, 0);
			if (c == 1)
				execCmd();
			// The sale tool exists only while the prompt is open, so any answer, yes or no, drops
			// it along with the cost window.
			if (c != 0 && m_iCmdNow == CMD_SELL) {
				m_iCmdNow = 0;
				m_bCCost = 0;
			}
			if (c != 0)
				m_bRepaint = 1;
		} else if (m_bBuyTrainPrm != 0) {
			c = checkBuyTrainPrmKey();
			if (c != 0) {
				// Swaps back the colour of the current parameter text before the purchase window
				// closes.
				TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, m_iBuyTrainP));
				m_bBuyTrainPrm = 0;
				m_bRepaint = 1;
			}
			if (c == 1) {
				// A zero from buyTrain is reported as lack of funds; otherwise the train with list
				// number m_iTLPos has its window opened.
				if (buyTrain() == 0)
					putMsg(new J_String("資金が足りません"), 3000);
				else
					openTrainCmd(Train.toIndex(m_iTLPos));
			}
		} else if (m_bWndChoice != 0) {
			c = checkWndKey(m_iWndChoice);
			if (c != 0) {
				m_bWndChoice = 0;
				TUWnd2.endCmd(m_iWndChoice);
			}
			// m_iaChoiceWnd holds a pair of ints per listed object, and the final 'command' item
			// follows them. So c greater than half its length means that last item: e.g. 3 objects
			// give length 6, and c 4 (8 > 6) opens the main menu while c 3 opens the third object.
			if (c > 0 && c * 2 > m_iaChoiceWnd.Length)
				startCmdWnd(m_iWndCmd);
			else if (c > 0)
				openChoice(c - 1);
		} else if (m_vWnd.m_ia.Length > 0) {
			// Only the topmost menu in the stack takes keys; cancel pops it, and a choice goes to
			// execCmdWnd with a zero-based index.
			int w = m_vWnd.last();
			c = checkWndKey(w);
			if (c < 0)
				endCmdWnd();
			else if (c > 0)
				execCmdWnd(w, c - 1);
		} else if (m_bTrainCmd != 0) {
			c = checkWndKey(m_iWndTrainCmd);
			// Item 3 (sell) keeps the train window open behind the yes/no prompt; execCmd's sell
			// branch closes it afterwards.
			if (c != 0 && c != 3)
				closeInfo();
			if (c == 1)
				startCmd(CMD_PLACE, -1, 1);
			else if (c == 2 && Train.isArrange(m_iTrainIdx) != 0)
				startTrainView(1);
			else if (c == 3) {
				m_iCmdNow = CMD_SELL;
				// The prompt shows minus 80% of the train's value, e.g. a value of 10000 shows
				// -8000; land sales use the same negative form.
				startYesNo(-Train.getValue(m_iTrainIdx, getYM()) * 8 / 10);
			}
		} else if (m_bStation != 0) {
			c = checkWndKey(m_iWndStationCmd);
			if (c < 0)
				closeInfo();
			if (c > 0)
				m_iWndStation_p = (c == 1) ? m_iWndStationWait : m_iWndStationState;
		} else if (m_bFormCmd != 0 || m_bBunkiCmd != 0) {
			checkDiaCmd();
		} else if (m_bTravelerCmd != 0 || m_bCarCmd != 0) {
			// The car flag is read first because closeInfo clears both it and the traveler flag
			// before the view is chosen.
			int car = m_bCarCmd;
			c = checkWndKey((car != 0) ? m_iWndCarCmd : m_iWndTravelerCmd);
			if (c != 0)
				closeInfo();
			if (c > 0 && car != 0)
				startCarView();
			else if (c > 0)
				startTravelerView();
		} else if (m_iCmdNow == CMD_POINT && m_iFY != -1 || m_iCmdNow == CMD_PLACE && m_iFY != -1) {
			c = checkArrowKey();
			if (c > 0 && m_iCmdNow == CMD_POINT)
				addPoint(m_iFZ, m_iFY, m_iFX, (float)(Math.Atan2(m_iArrowY, m_iArrowX) * 180 / Math.PI), 1);
			if (c > 0 && m_iCmdNow == CMD_PLACE) {
				Train.setRail(m_iTrainIdx, m_iFY, m_iFX, m_iArrowY, m_iArrowX);
				if (Train.isArrange(m_iTrainIdx) == 0)
					putMsg(new J_String("ここには置けません"), 3000);
			}
			if (c != 0) {
				// Any answer returns the tool to picking a point; a successful placement then also
				// ends the tool and reopens the train window.
				m_iFY = -1;
				m_bRepaint = 1;
			}
			if (c > 0 && m_iCmdNow == CMD_PLACE) {
				endCmd();
				openTrainCmd(m_iTrainIdx);
			}
		} else if (m_iCmdNow != 0) {
			// m_bCursorR picks the cursor that snaps to rail points or the cell cursor, matching
			// the cr argument of startCmd.
			c = (m_bCursorR != 0) ? checkCursorKeyR(ms) : checkCursorKeyM(ms);
			renewCost();
			// The first cancel discards a chosen start point, and only a second cancel leaves the
			// tool. Tools with m_iFT below zero have no start point, so they exit at once.
			if (c < 0 && m_iFY != -1 && m_iFT >= 0)
				m_iFY = -1;
			else if (c < 0)
				endCmd();
			else if (c > 0)
				confirmCmd();
			if (c != 0)
				m_bRepaint = 1;
		} else {
			// With no tool or window open, confirm opens the choice window for the cursor cell,
			// and cancel releases any view or follow lock.
			c = checkCursorKeyM(ms);
			if (c > 0)
				createChoiceWnd();
			else if (c < 0)
				endLock();
		}
	}

	/// <summary>
	/// コマンド窓 w の n 番目の項目。
	/// </summary>
	public void execCmdWnd(int w, int n)
	{
		int[] a;
		if (w == m_iWndCmd) {
			a = new int[] { m_iWndCRail, m_iWndCStation, m_iWndCSignal, m_iWndCTrain, m_iWndCProp, m_iWndCRoad, m_iWndCInfo, m_iWndCFunc };
			openSubCmdWnd(a[n]);
		} else if (w == m_iWndCRail) {
			openSubCmdWnd((n == 0) ? m_iWndCRSecchi : m_iWndCRKouka);
		} else if (w == m_iWndCRSecchi || w == m_iWndCRKouka) {
			m_iSubCmdPos = (w == m_iWndCRKouka) ? 1 : 0;
			// Each menu item maps to a (tool, m_iFT) pair, so n*2 picks the tool and n*2+1 its
			// mode; e.g. ground item 2 (tunnel) gives CMD_RAIL with 50. The 60 for speed change
			// and removal is only passed on as m_iFT.
			a = (w == m_iWndCRKouka) ? new int[] { CMD_RAIL, 1, CMD_RAILSPD, 60, CMD_RAILDEL, 60 }
				: new int[] { CMD_RAIL, 0, CMD_RAIL, 2, CMD_RAIL, 50, CMD_RAILSPD, 60, CMD_RAILDEL, 60 };
			startCmd(a[n * 2], a[n * 2 + 1], 1);
		} else if (w == m_iWndCStation) {
			a = new int[] { CMD_FORM, 300, CMD_FORM, 301, CMD_ST, -1, CMD_FORMDEL, 210, CMD_STDEL, -1 };
			// Station building and its removal (items 2 and 4) use the cell cursor, and their
			// m_iFT of -1 skips the start-point stage; platform tools snap to rail points.
			startCmd(a[n * 2], a[n * 2 + 1], (n == 2 || n == 4) ? 0 : 1);
		} else if (w == m_iWndCSignal) {
			// Relies on CMD_SIG, CMD_SIGDEL and CMD_POINT being consecutive, in the same order as
			// the signal menu.
			startCmd(CMD_SIG + n, -1, 1);
		} else if (w == m_iWndCTrain || w == m_iWndCInfo && n == 0) {
			// 購入は空いている最初の番号から。一覧で選んだ番号が未購入なら買う、買ってあればその列車の窓
			while (m_vWnd.m_ia.Length > 0)
				endCmdWnd();
			// The search stops at m_max - 1 even if that number is already bought, so the list
			// never starts past the end. Choosing from the info menu keeps the previous position.
			if (w == m_iWndCTrain && n == 0)
				for (m_iTLPos = 0; m_iTLPos < Train.m_max - 1 && Train.isNonPurchaseFromNo(m_iTLPos) == 0; m_iTLPos++) {
				}
			// m_bTrain tells closeListView that the list being closed is the train list.
			m_bTrain = 1;
			createTrainList();
		} else if (w == m_iWndCInfo) {
			// Two pops close the info menu and the main menu beneath it.
			endCmdWnd();
			endCmdWnd();
			putStatus();
			putAccount();
			m_bCStatus = 1;
			m_bAccount = 0;
			m_iAccountWait = 10000;
		} else if (w == m_iWndCProp && n == 2) {
			openSubCmdWnd(m_iWndCPBuild);
		} else if (w == m_iWndCProp) {
			// Item 2 (build) is handled above and has no tool, so the 0, 0 pair only keeps the
			// indices aligned.
			a = new int[] { CMD_LAND, 100, CMD_LAND, 101, 0, 0, CMD_PROPDEL, -1, CMD_GROUND, 400 };
			startCmd(a[n * 2], a[n * 2 + 1], 0);
		} else if (w == m_iWndCPBuild) {
			// 住宅 28〜、会社 40〜 の段階 0, 2, 4
			m_iIdx = ((n < 3) ? 28 : 40) + n % 3 * 2;
			startCmd(CMD_PROP, -1, 0);
		} else if (w == m_iWndCRoad) {
			startCmd(CMD_ROAD, 500 + n, 0);
		} else if (w == m_iWndCFunc) {
			// As with the info menu, two pops close the function menu and the main menu.
			endCmdWnd();
			endCmdWnd();
			execFunc(n);
		}
	}

	/// <summary>
	/// 機能の窓の n 番目: 0 セーブ (saveGame)、1 ロード (loadGame)、2 東に (mergeMap 0)、3 北に
	/// (mergeMap 1) 保存した地図を結合。ファイルは窓で選ぶ（openFile、セーブは上書きを聞く窓）。
	/// </summary>
	public unsafe void execFunc(int n)
	{
		// This 260-byte buffer receives the chosen path as a NUL-terminated string, and the same
		// size is passed to openFile.
		sbyte[] fn = new sbyte[260];
		// The filter pairs a label and a pattern separated by NULs. fixed keeps both arrays from
		// moving while their pointers are in use.
		fixed (sbyte* p = fn, f = Activity.toSZ("Save data (*.bin)\0*.bin\0")) {
			// Only saving asks before overwriting; a zero result returns before the redraw flags
			// are set.
			if (Module1.openFile(p, f, 260u, (n == 0) ? Module1.OFN_OVERWRITEPROMPT : 0u, 0) == 0)
				return;
			try {
				if (n == 0 && saveGame(p) == 0)
					putMsg(new J_String("書けません"), 3000);
				if (n == 1)
					loadGame(p);
				if (n >= 2) {
					mergeMap(n - 2, p);
					// After merging, loadGameProcess runs on the combined map.
					loadGameProcess();
				}
			} catch (j2me.IOException) {
				putMsg(new J_String("読めません"), 3000);
			}
		}
		m_bRenewPutArea = 1;
		m_bRepaint = 1;
	}

	/// <summary>
	/// 開いているコマンド窓の選んだ項目の右に、窓 w を開く。
	/// </summary>
	public void openSubCmdWnd(int w)
	{
		// Places w lower than its parent's top by the selected row times the font size, at the
		// parent's right edge; e.g. parent y 48, row 2 and font 16 put w at y 80.
		int p = m_vWnd.last();
		TUWnd.m_iaY[w] = TUWnd.m_iaY[p] + TUWnd2.m_ia2Pos[p] * getFontSize();
		TUWnd.m_iaX[w] = TUWnd.m_iaX[p] + TUWnd2.getWidth(p);
		startCmdWnd(w);
	}

	/// <summary>
	/// 道具 cmd を始める。コマンド窓は閉じ、カーソルは cr 1 なら線路の点、0 ならマス。
	/// </summary>
	public void startCmd(int cmd, int ft, int cr)
	{
		// Closes every open menu so the tool owns the map; -1 in m_iFY and m_iNY means no start or
		// end point yet.
		while (m_vWnd.m_ia.Length > 0)
			endCmdWnd();
		m_iCmdNow = cmd;
		m_iFT = ft;
		m_iFY = -1;
		m_iNY = -1;
		m_bCursorR = cr;
		// Signal removal, points and placement show no cost window, because they take effect
		// without a priced prompt.
		m_bCCost = (cmd != CMD_SIGDEL && cmd != CMD_POINT && cmd != CMD_PLACE) ? 1 : 0;
		// Only laying and speed change show the speed selector drawn by putCmdWnd.
		m_bRailTyp = (cmd == CMD_RAIL || cmd == CMD_RAILSPD) ? 1 : 0;
		m_sqwCost = 0;
		setWndCost(0);
		m_bRepaint = 1;
	}

	/// <summary>
	/// 道具を終えて地図に戻る。
	/// </summary>
	public void endCmd()
	{
		m_iCmdNow = 0;
		m_iFT = -1;
		m_iFY = -1;
		m_bCursorR = 0;
		m_bCCost = 0;
		m_bRailTyp = 0;
		m_bRepaint = 1;
	}

	/// <summary>
	/// カーソルとともに変わる費用: ホームと車庫、その撤去、建物の建設と解体。
	/// </summary>
	public void renewCost()
	{
		if (m_iCmdNow == CMD_FORM && m_iFY != -1) {
			// renewCostForm gets 0 for a platform or 1 for a depot, from m_iFT 300 or 301. This
			// runs on every key check once a start point exists.
			renewCostForm((byte)(m_iFT - 300));
			// ホームの高さは線路の高さ（checkCursorKeyR は m_iFT 300, 301 で m_sdwa[12] を変えない）
			m_sdwa[12] = (m_sqwCost < 0) ? m_iFZ : m_iNZ;
			setWndCost(m_sqwCost);
		}
		if (m_iCmdNow == CMD_FORMDEL && m_iFY != -1) {
			renewCostRForm();
			setWndCost(m_sqwCost);
		}
		// Building costs follow the cursor on every check, with no start point needed.
		if (m_iCmdNow == CMD_PROP)
			renewCostBuildProp();
		if (m_iCmdNow == CMD_PROPDEL)
			renewCostRemoveProp();
	}

	/// <summary>
	/// 道具で決定: 始点を決めるか、費用を確かめて はい/いいえ を聞く（費用の無い物はすぐ行う）。
	/// </summary>
	public void confirmCmd()
	{
		// Reads the cursor position from m_sdwa[13] and m_sdwa[14]. The height comes from the
		// first rail there, or from the cursor height m_sdwa[12] when there is no rail.
		int y = m_sdwa[13], x = m_sdwa[14];
		int[] ra = Rail.getAll_RYX(y, x);
		int z = (ra.Length > 0) ? Rail.getZ(ra[0], y, x) : m_sdwa[12];
		// The first confirm of a two-point tool records the start; levelling takes the ground
		// level of the cell, and other tools take the track height.
		if (m_iFY == -1 && m_iFT >= 0) {
			// 始点
			m_iFZ = (m_iCmdNow == CMD_GROUND) ? Map.getSLv(m_swa[4], m_swa[5]) : z;
			// Rail-point tools store the fine position, and cell tools store the map cell
			// m_swa[4], m_swa[5].
			m_iFY = (m_bCursorR != 0) ? y : m_swa[4];
			m_iFX = (m_bCursorR != 0) ? x : m_swa[5];
			// A platform needs rail under the cursor, and platform removal needs an existing
			// FoBuild entry there; otherwise the start is discarded.
			if (m_iCmdNow == CMD_FORM && ra.Length == 0 || m_iCmdNow == CMD_FORMDEL && FoBuild.getAll_RYX(y, x).Length == 0) {
				m_iFY = -1;
				putMsg(new J_String("ここにはできません"), 3000);
			}
			// The cost starts at -1; if it is still negative at the second confirm, the refusal
			// message is shown.
			m_sqwCost = -1;
			m_bRepaint = 1;
			return;
		}
		// The signal, signal removal, point and placement tools all need track at the cursor.
		if ((m_iCmdNow >= CMD_SIG && m_iCmdNow <= CMD_PLACE) && ra.Length == 0) {
			putMsg(new J_String("線路がありません"), 3000);
			return;
		}
		int my = m_swa[4], mx = m_swa[5];
		switch (m_iCmdNow) {
		case CMD_RAIL:
			if (m_iFT == 50) {
				m_iNZ = m_sdwa[12];
				m_iNY = y;
				m_iNX = x;
				// The end point is the cursor. A zero length is refused; otherwise the length is
				// scaled by 100, e.g. 3 becomes 300, before pricing.
				int len = TUJLib.getLength(m_iFZ, m_iFY, m_iFX, m_iNZ, m_iNY, m_iNX);
				// トンネルは地上の4倍
				m_sqwCost = (len == 0) ? -1 : getRailCost(len * 100L, m_iRailSpd) * 4;
			}
			// Ground and viaduct laying keep whatever m_sqwCost already holds at this point.
			break;
		case CMD_RAILSPD:
		case CMD_RAILDEL:
			// The list holds five ints per rail, so the loop steps by 5 and reads the first of
			// each group. Removal costs 20 per rail, e.g. 3 rails cost 60; a speed change charges
			// only rails whose speed differs from m_iRailSpd; an empty list is refused.
			m_iaRailList = getRailListRA((byte)m_iSubCmdPos);
			m_sqwCost = (m_iaRailList.Length == 0) ? -1 : 0;
			for (int i = 0; i < m_iaRailList.Length; i += 5) {
				if (m_iCmdNow == CMD_RAILDEL)
					m_sqwCost += 20;
				else if (Rail.getSpd(m_iaRailList[i]) != m_iRailSpd)
					m_sqwCost += getRailCost(Rail.length_cm(m_iaRailList[i]), m_iRailSpd);
			}
			break;
		case CMD_ST:
			// A station building adds the land value unless the cell's map type is 2.
			m_sqwCost = StBuild.getCost() + ((getMapTyp(my, mx) != 2) ? getLandValue_myx(my, mx) : 0);
			break;
		case CMD_STDEL:
			m_sqwCost = (getMapTyp(my, mx) == 27) ? 1000 : -1;
			break;
		case CMD_SIG:
			m_iFZ = z;
			// The signal position is fixed here and reused by setSignal in execCmd.
			m_iFY = y;
			m_iFX = x;
			m_sqwCost = 1000;
			break;
		case CMD_SIGDEL:
			// Signal removal acts at once, without a prompt, and keeps the tool active.
			eraseSignal(z, y, x);
			m_bRepaint = 1;
			return;
		case CMD_POINT:
		case CMD_PLACE:
			// Refused when a point already exists here or when addPoint with final argument 0
			// returns negative; addPoint with 1 runs after the direction is chosen.
			if (m_iCmdNow == CMD_POINT && (Bunki.searchIndex(z, y, x) >= 0 || addPoint(z, y, x, 0, 0) < 0)) {
				putMsg(new J_String("ここには置けません"), 3000);
				return;
			}
			// 矢印は線路に沿った2つの向き
			m_iFZ = z;
			m_iFY = y;
			m_iFX = x;
			// m_iArrowR keeps the rail whose vector seeds the arrow, so the first direction shown
			// follows that rail.
			m_iArrowR = ra[0];
			m_iArrowY = Rail.getVectorY(ra[0]);
			m_iArrowX = Rail.getVectorX(ra[0]);
			m_bRepaint = 1;
			return;
		case CMD_PROP:
			// Building is refused on track, on road or on map type 27; otherwise the cost from
			// renewCostBuildProp stands.
			if (Map.isTrain(getMapTyp(my, mx)) != 0 || isRoad(getMapTyp(my, mx)) != 0 || getMapTyp(my, mx) == 27)
				m_sqwCost = -1;
			break;
		case CMD_LAND:
			// 費用と対象のマスは描画の選択（selectRegion, selectLine）が出している。売却は95%が入る
			if (m_sqwCost == 0)
				m_sqwCost = -1;
			else if (m_iFT == 101) {
				// For example, a land value of 2000 shows as -1900.
				startYesNo(-m_sqwCost * 95 / 100);
				return;
			}
			break;
		case CMD_ROAD:
		case CMD_GROUND:
			// An absent or empty cell list in m_iaMeshList is refused.
			if (m_iaMeshList == null || m_iaMeshList.Length == 0)
				m_sqwCost = -1;
			break;
		}
		// This is the single refusal point for every priced tool; a cost of exactly 0 still asks
		// yes or no.
		if (m_sqwCost < 0) {
			putMsg(new J_String("ここにはできません"), 3000);
			return;
		}
		startYesNo(m_sqwCost);
	}

	/// <summary>
	/// 費用 l を見せて はい/いいえ を聞く。
	/// </summary>
	public void startYesNo(long l)
	{
		// m_sqwCost is overwritten with the shown value, so the prompt holds a sale's negative
		// price.
		m_sqwCost = l;
		setWndCost(l);
		m_bCCost = 1;
		startWndYesNo();
		m_bRepaint = 1;
	}

	/// <summary>
	/// はい: 道具 m_iCmdNow の物を作る（費用は各操作が払う）。
	/// </summary>
	public void execCmd()
	{
		switch (m_iCmdNow) {
		case CMD_RAIL:
			if (m_iFT == 50)
				constructTunnel();
			else if (m_iFT == 2) {
				// An embankment takes its end point from the cursor here, because confirmCmd
				// records an end point only for tunnels.
				m_iNZ = m_sdwa[12];
				m_iNY = m_sdwa[13];
				m_iNX = m_sdwa[14];
				constructMorido();
			} else
				constructRail();
			break;
		case CMD_RAILSPD:
			changeRail();
			break;
		case CMD_RAILDEL:
			removeRail();
			break;
		case CMD_FORM:
			m_iNY = m_sdwa[13];
			m_iNX = m_sdwa[14];
			// constructFoBuild takes 0 or 1 for platform or depot and returns a negative value on
			// failure.
			if (constructFoBuild((byte)(m_iFT - 300)) < 0)
				putMsg(new J_String("ここにはできません"), 3000);
			break;
		case CMD_FORMDEL:
			m_iNY = m_sdwa[13];
			m_iNX = m_sdwa[14];
			removeFoBuild();
			break;
		case CMD_ST:
			if (constructStation() < 0)
				putMsg(new J_String("ここにはできません"), 3000);
			break;
		case CMD_STDEL:
			removeStBuild();
			break;
		case CMD_SIG:
			setSignal(m_iFZ, m_iFY, m_iFX);
			break;
		case CMD_LAND:
			if (m_iFT == 100)
				buyTochi();
			else
				sellTochi();
			break;
		case CMD_PROP:
			buildProp();
			break;
		case CMD_PROPDEL:
			removeProp();
			break;
		case CMD_GROUND:
			// m_iaMeshList holds (y, x) cell pairs, and the four corners of each cell (offsets
			// k/2, k%2) are set to the start height m_iFZ; e.g. cell (2, 5) with m_swa[6] 8
			// touches (16,40), (16,48), (24,40), (24,48).
			for (int i = 0; i < m_iaMeshList.Length; i += 2)
				for (int k = 0; k < 4; k++)
					changeSeaLevel(m_iFZ, (m_iaMeshList[i] + k / 2) * m_swa[6], (m_iaMeshList[i + 1] + k % 2) * m_swa[6]);
			clearGroundID();
			break;
		case CMD_ROAD:
			if (m_iFT == 500)
				createRoad(m_iaMeshList);
			else
				eraseRoad(m_iaMeshList);
			break;
		case CMD_SELL:
			// closeInfo follows because the train window stayed open behind the prompt.
			sellTrain(m_iTrainIdx);
			closeInfo();
			break;
		}
		// 線路の敷設は終点から続ける。その他は始点を決め直す
		if (m_iCmdNow != CMD_RAIL)
			m_iFY = -1;
		// Clears the cost window and the end point, and sets m_bRenewPutArea for the drawing code.
		setWndCost(0);
		m_iNY = -1;
		m_bRenewPutArea = 1;
		m_bRepaint = 1;
	}

	/// <summary>
	/// カーソルのマスにある物（列車、番線、駅、分岐器、乗客、自動車）を選択窓に並べ、最後に
	/// 「コマンド」。何も無ければコマンド窓を開く。
	/// </summary>
	public void createChoiceWnd()
	{
		// m_swa[6] is the cell size in position units; fine positions are divided by it to find
		// their cell.
		int my = m_swa[4], mx = m_swa[5], i, a;
		int ms = m_swa[6];
		int[] c = new int[0];
		string[] s = new string[0];
		// Sets up the window at the cell's screen row just right of the cell, limited so that ten
		// font widths remain before the right edge.
		createChoiceWnd(getPYfromMY(my), Math.Min(getSXfromMX(mx + 1), getWidth() - getFontSize() * 10));
		for (i = 0; i < Train.size(); i++)
			for (a = 0; Train.isArrange(i) != 0 && a < Train.obj[i].m_rc; a++)
				if (Train.getRCY(i, a) / ms == my && Train.getRCX(i, a) / ms == mx) {
					c = TUJLib.arrayadd(c, 1, i);
					s = addString(s, "列車 " + IntToString(Train.m_n[i], 3, "0") + " " + Train.getNameFromNo(Train.m_n[i], 18));
					break;
				}
		int[] f = FoBuild.getAllM_main(my, mx, -32768, 32767);
		for (i = 0; i < f.Length; i++) {
			c = TUJLib.arrayadd(c, 2, FoBuild.m_fo[f[i]]);
			s = addString(s, Station.getName(Form.m_st[FoBuild.m_fo[f[i]]]).ToString() + " " + Form.m_no[FoBuild.m_fo[f[i]]] + "番線");
		}
		f = Station.searchStIndex_myx(my, mx);
		for (i = 0; i < f.Length; i++) {
			c = TUJLib.arrayadd(c, 3, f[i]);
			s = addString(s, Station.getName(f[i]).ToString());
		}
		for (i = 0; i < Bunki.size(); i++)
			if (Bunki.isValid(i) != 0 && Bunki.m_my[i] == my && Bunki.m_mx[i] == mx) {
				c = TUJLib.arrayadd(c, 4, i);
				s = addString(s, "分岐器");
			}
		// Travelers and cars are searched within half a cell of the cell centre, e.g. cell 3 with
		// size 8 centres at 28, radius 4.
		f = Traveler.searchIndex(my * ms + ms / 2, mx * ms + ms / 2, ms / 2);
		for (i = 0; i < f.Length; i++) {
			c = TUJLib.arrayadd(c, 5, f[i]);
			s = addString(s, "乗客");
		}
		f = Car.searchIndex(my * ms + ms / 2, mx * ms + ms / 2, ms / 2);
		for (i = 0; i < f.Length; i++) {
			c = TUJLib.arrayadd(c, 6, f[i]);
			s = addString(s, "自動車");
		}
		// When nothing is found, the choice window is erased and the main menu opens directly.
		if (c.Length == 0) {
			TUWnd2.erase(m_iWndChoice);
			startCmdWnd(m_iWndCmd);
			return;
		}
		// m_iaChoiceWnd is replaced only when something is found; the command item is added
		// afterwards so that it comes last.
		m_iaChoiceWnd = c;
		s = addString(s, "コマンド");
		for (i = 0; i < s.Length; i++)
			TUWnd.setString(m_iWndChoice, i, s[i]);
		m_bWndChoice = 1;
		TUWnd2.startCmd(m_iWndChoice);
		m_bRepaint = 1;
	}
	/// <summary>
	/// 窓 w に (駅, 人数) の組を 8 行まで書く。無ければ none。
	/// </summary>
	void setStationList(int w, int[] a, string to, string none)
	{
		// Clears the old rows first so a shorter list leaves no stale lines; the none text in row
		// 0 is overwritten by the first pair.
		TUWnd.m_aText[w] = new TUW_Text[0];
		TUWnd.setString(w, 0, none);
		for (int i = 0; i < a.Length && i < 16; i += 2)
			TUWnd.setString(w, i / 2, Station.getName(a[i]).ToString() + to + IntToString(a[i + 1], 5, " ") + "人");
	}
	string[] addString(string[] a, string s)
	{
		// Returns a new array one element longer, so callers must reassign the result.
		string[] r = new string[a.Length + 1];
		Array.Copy(a, r, a.Length);
		r[a.Length] = s;
		return r;
	}

	/// <summary>
	/// 選択窓の n 番目の物の窓を開く。番線と分岐器はダイヤの設定から始める。
	/// </summary>
	public void openChoice(int n)
	{
		// execChoiceWnd sets which flag is on; each flagged window is then started, and platforms
		// and points go straight into the timetable editor.
		execChoiceWnd(n);
		if (m_bTrainCmd != 0)
			TUWnd2.startCmd(m_iWndTrainCmd);
		if (m_bFormCmd != 0) {
			m_bFormDia = 1;
			TUWnd2.startCmd(m_iWndFormDia);
			setWndFormDia();
		}
		if (m_bBunkiCmd != 0) {
			// -2 keeps putCmdWnd from drawing the point arrow, which it draws only when m_iArrowR
			// is -1.
			m_iArrowR = -2;
			m_bBunkiDia = 1;
			TUWnd2.startCmd(m_iWndBunkiDia);
			setWndBunkiDia();
		}
		if (m_bTravelerCmd != 0)
			TUWnd2.startCmd(m_iWndTravelerCmd);
		if (m_bCarCmd != 0)
			TUWnd2.startCmd(m_iWndCarCmd);
		m_bRepaint = 1;
	}

	/// <summary>
	/// 列車 ti の窓（状態と、配置・展望・売却）。
	/// </summary>
	public void openTrainCmd(int ti)
	{
		m_iTrainIdx = ti;
		// Clearing the passenger list makes putCmdWnd rebuild it for the new train.
		m_iaTrainPassenger = null;
		m_bTrainCmd = 1;
		// Hides the map cursor while the window is open; closeInfo turns it back on.
		m_bCursorM = 0;
		TUWnd2.startCmd(m_iWndTrainCmd);
		m_bRepaint = 1;
	}

	/// <summary>
	/// 物の窓を閉じて地図に戻る。
	/// </summary>
	public void closeInfo()
	{
		int[] w = { m_iWndTrainCmd, m_iWndStationCmd, m_iWndFormDia, m_iWndBunkiDia, m_iWndTravelerCmd, m_iWndCarCmd };
		for (int i = 0; i < w.Length; i++)
			TUWnd2.endCmd(w[i]);
		m_bTrainCmd = m_bStation = m_bFormCmd = m_bFormDia = m_bBunkiCmd = m_bBunkiDia = m_bTravelerCmd = m_bCarCmd = 0;
		m_bCursorM = 1;
		m_bRepaint = 1;
	}

	/// <summary>
	/// 取消: 展望をやめ、列車・人・車を追うカーソルを放す。
	/// </summary>
	public void endLock()
	{
		m_iTrainView = 0;
		m_bTravelerView = m_bCarView = m_bTrainLock = m_bTravelerLock = m_bCarLock = 0;
		m_bCursorM = 1;
		m_bRepaint = 1;
	}

	/// <summary>
	/// 番線（Form.m_DD）と分岐器（Bunki.m_sbaDia）のダイヤ: 左右で枠、上下で設定を選び、決定で範囲の
	/// 始め、もう一度決定でその範囲に書く。取消は範囲を、範囲が無ければ窓を閉じる。
	/// </summary>
	public void checkDiaCmd()
	{
		int w = (m_bFormCmd != 0) ? m_iWndFormDia : m_iWndBunkiDia;
		sbyte[] d = (m_bFormCmd != 0) ? Form.m_DD : Bunki.m_sbaDia;
		// dc is the number of timetable slots per object, and d holds dc entries per object,
		// selected by m_iIdx.
		int p = m_iDiaPos, dc = Sub.getDiaCount();
		int c = checkDiaKey(w);
		// While no range is started, moving the cursor refreshes the window for the new slot.
		if (p != m_iDiaPos && m_iDiaPF == -1 && m_bFormCmd != 0)
			setWndFormDia();
		else if (p != m_iDiaPos && m_iDiaPF == -1)
			setWndBunkiDia();
		if (c > 0 && m_iDiaPF == -1) {
			m_iDiaPF = m_iDiaPos;
		} else if (c > 0) {
			// Writes every slot from the range start to the cursor, wrapping past the end; e.g. dc
			// 8, start 6 and cursor 1 give k 0..3, which writes slots 6, 7, 0 and 1.
			for (int k = 0; k <= ((m_iDiaPos - m_iDiaPF) % dc + dc) % dc; k++) {
				int i = m_iIdx * dc + (m_iDiaPF + k) % dc;
				// Only the low five bits are replaced with the chosen setting c - 1; the higher
				// bits of each entry are kept.
				d[i] = (sbyte)((d[i] & ~0x1f) | (c - 1));
			}
			// Wraps m_iDiaPos by dc when the range ends.
			m_iDiaPos %= dc;
			m_iDiaPF = -1;
		} else if (c < 0 && m_iDiaPF != -1) {
			m_iDiaPos %= dc;
			m_iDiaPF = -1;
		} else if (c < 0) {
			closeInfo();
		}
		// 分岐の矢印は分岐する線路が敷かれてから（setArrowPoint は3本の端を読む）
		m_iArrowR = -2;
		if (m_bBunkiCmd != 0 && Rail.searchRailEnd(Bunki.m_z[m_iIdx], Bunki.m_y[m_iIdx], Bunki.m_x[m_iIdx]).Length > 2)
			setArrowPoint();
		if (c != 0)
			m_bRepaint = 1;
	}

	/// <summary>
	/// 一覧の画面から戻ったとき（wm_timer_main が scanKey の前に呼ぶ。取消かは一覧の最後のキー）:
	/// 列車の一覧なら未購入の番号で車両の一覧、購入済みでその列車の窓。車両の一覧なら購入の窓。
	/// </summary>
	public void closeListView()
	{
		byte cancel = (byte)((CanvasEx.m_sbaKey[5] == 1) ? 1 : 0);
		// 一覧を閉じたクリックは地図に通さない
		if (TUBase.m_iMouseL == -1)
			m_bMouseClick = 1;
		m_bRepaint = 1;
		if (m_bTrain != 0) {
			m_bTrain = 0;
			// Scroll and selection are saved so the list reopens where it was left.
			m_iTLStart = m_app.m_lvTrainList.m_start;
			m_iTLPos = m_app.m_lvTrainList.m_pos;
			if (cancel != 0)
				return;
			// A number already bought opens that train's window; an unbought number moves on to
			// choosing a train type.
			if (Train.isNonPurchaseFromNo(m_iTLPos) == 0) {
				openTrainCmd(Train.toIndex(m_iTLPos));
				return;
			}
			string[] s = new string[TrainSpec.s_o.Length];
			for (int i = 0; i < s.Length; i++)
				s[i] = TrainSpec.s_o[i].m_sName + " " + LongToFundString(TrainSpec.getPrice(i), 11) + "/両";
			m_bBuyTrain = 1;
			// The type list reuses m_iBTStart and m_iBTPos from the last time it closed.
			m_app.m_lvBuyTrain = createListView(s, m_iBTStart, m_iBTPos);
			return;
		}
		// Reaching this point means the type list was the one closed.
		m_bBuyTrain = 0;
		m_iBTStart = m_app.m_lvBuyTrain.m_start;
		m_iBTPos = m_app.m_lvBuyTrain.m_pos;
		if (cancel != 0)
			return;
		// Opens the purchase parameter window with its first item highlighted.
		m_bBuyTrainPrm = 1;
		m_iBuyTrainP = 0;
		m_iBuyTrainCom = 0;
		TUW_Text.swapColor(TUWnd.getText(m_iWndBuyTrainPrm, 0));
	}

	/// <summary>
	/// 状態 21 の地図の上の窓: 物の窓、購入の窓、選択窓、線路の速度、矢印、費用、はい/いいえ。
	/// </summary>
	public void putCmdWnd()
	{
		int fs = getFontSize();
		if (m_bTrainCmd != 0) {
			putTrainPrm();
			TUWnd2.put(m_iWndTrainPrm);
			TUWnd2.put(m_iWndTrainCmd);
			// 乗客: 降りる駅と人数（乗り降りで作り直す）
			if (m_iaTrainPassenger == null)
				m_iaTrainPassenger = Traveler.getPassengerListSort(m_iTrainIdx);
			setStationList(m_iWndTrainPassenger, m_iaTrainPassenger, "まで ", "乗客なし");
			TUWnd2.put(m_iWndTrainPassenger);
		}
		if (m_bStation != 0) {
			// 待ち客: 行先の駅と人数（Traveler.getStationWaitingList）
			m_iaStaWait = Traveler.getStationWaitingList(m_iIdx);
			setStationList(m_iWndStationWait, m_iaStaWait, "行 ", "待ち客なし");
			putStation();
		}
		if (m_bFormCmd != 0 || m_bBunkiCmd != 0) {
			s_tug.setColor(0);
			// Blanks the screen from the timetable window's top to the bottom before the timetable
			// is drawn over it.
			g_g.fillRect(0, TUWnd.m_iaY[m_iWndDiaM], getWidth(), getHeight() - TUWnd.m_iaY[m_iWndDiaM]);
		}
		if (m_bFormCmd != 0)
			putFormDia();
		if (m_bBunkiCmd != 0)
			putPointDia();
		if (m_bTravelerCmd != 0) {
			putTravelerPrm();
			TUWnd2.put(m_iWndTravelerPrm);
			TUWnd2.put(m_iWndTravelerCmd);
		}
		if (m_bCarCmd != 0) {
			putCarPrm();
			TUWnd2.put(m_iWndCarPrm);
			TUWnd2.put(m_iWndCarCmd);
		}
		if (m_bBuyTrainPrm != 0) {
			putBuyTrainPrm();
			TUWnd2.put(m_iWndBuyTrainPrm);
		}
		if (m_bWndChoice != 0)
			TUWnd2.put(m_iWndChoice);
		if (m_bRailTyp != 0) {
			// The speed shown is m_iRailSpd times 10, e.g. 12 shows as 120km/h.
			TUWnd.setString(m_iWndRailTyp, 2, IntToString(m_iRailSpd * 10, 3, " ") + "km/h");
			TUWnd2.put(m_iWndRailTyp);
		}
		// The arrow is drawn for a point being edited once m_iArrowR is -1, or during the
		// direction stage of the point and placement tools.
		if (m_bBunkiCmd != 0 && m_iArrowR == -1 || (m_iCmdNow == CMD_POINT || m_iCmdNow == CMD_PLACE) && m_iFY != -1)
			drawArrow();
		// The cost window and the yes/no prompt are put last, after every other window.
		if (m_bCCost != 0)
			TUWnd2.put(m_iWndCost);
		if (m_bYesNo != 0)
			TUWnd2.put(m_iWndYesNo);
	}
}
