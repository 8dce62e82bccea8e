/*
 * Keeps the screen-wide state of the train simulation: many integer and flag fields for windows
 * and commands, cursor and 3D primitives, mouse and drive values, fonts, number-to-text
 * formatting, bit and power helpers, and the step that advances trains. The constructor allocates
 * the four shared arrays m_sba, m_swa, m_sdwa and m_la, hands them to Sub.create, and resets every
 * model collection to empty. setMapSize later stores the map size in m_swa[0] and m_swa[1], and
 * setMeshSize stores the mesh size in m_swa[6]; moveRail reads m_swa[6] back to turn rail
 * coordinates into map cells. The formatting helpers build on getKeta and pow_10, writing digits
 * one at a time. advanceTrain_nextCount moves time forward in chunks, updating the speed, position
 * and expense of each arranged train, and stops after the first chunk in which any train departs
 * or its advance reports an event.
 */
using j2me;

internal partial class MainCanvas : CanvasEx
{
    /// <summary>
    /// Drawing helper whose current font setFontSmall and setFontStandard swap between m_fontS and
    /// m_fontM.
    /// </summary>
    public readonly TUGrph s_tug = new TUGrph ();
    public readonly J_String m_sCopyData = new J_String ();
    public readonly J_String m_sCSV = new J_String ();
    public readonly J_String m_sDXF = new J_String ();
    public readonly J_String m_sXML = new J_String ();
    public static MainCanvas s_o;
    public ixnevel m_app;
    public DJFont m_fontM;
    public DJFont m_fontS;
    public DJFont m_fontT;

    /// <summary>
    /// Generator state for RND_get. Every call changes RND_count, and RND_type moves on whenever
    /// RND_count leaves 1..2047.
    /// </summary>
    public int RND_type;
    public int RND_count;
    public Graphics g_g;
    public Calendar g_calendar;
    /// <summary>
    /// Scratch character buffers of 5, 8, 9, 10 and 15 chars, allocated once in the constructor.
    /// </summary>
    public char[] g_wca5;
    public char[] g_wca8;
    public char[] g_wca9;
    public char[] g_wca10;
    public char[] g_wca15;
    public char[] g_putTrainRS;
    public char[] g_putCursorM;
    public char[] g_putMap;

    public int m_iState;
    public int m_iWndBG;
    public int m_iWndTitleBG;
    public int m_iWndTitleMenu;
    public int m_iWndTitleHajime;
    public int m_iWndTitleChoDiaUnit;
    public int m_iWndTitleChoMeshSize;
    public int m_iWndTitleChoMapSize;
    public int m_iWndTitleChoTaxPro;
    public int m_iWndTitleChoTaxCor;
    public int m_iWndTitleChoKuriKes;
    public int m_iWndTitleChoTimeScale;
    public int m_iWndTitleSonotaA;
    public int m_iWndTitleSonotaB;
    public int m_iWndTitleLogin;
    public int m_iWndCmd;
    public int m_iWndCRail;
    public int m_iWndCRSecchi;
    public int m_iWndCRKouka;
    public int m_iWndCRKFusetsu;
    public int m_iWndCTrain;
    public int m_iWndCStation;
    public int m_iWndCSignal;
    public int m_iWndCProp;
    public int m_iWndCPBuild;
    public int m_iWndCRoad;
    public int m_iWndCFunc;
    public int m_iWndCInfo;
    public int m_iWndCFCLoad;
    public int m_iWndCFCSave;
    public int m_iWndCFCPut;
    public int m_iWndCFCBalance;
    public int m_iWndCFCScreen;
    public int m_iWndCFCFont;
    public int m_iWndCFCGrid;
    public int m_iWndCFCCursor;
    public int m_iWndCFCEtc;
    public int m_iWndCFCGround;
    public int m_iWndCFCInit;
    public int m_iWndCFCRRate;
    public int m_iWndCFCSketch;
    public int m_iWndCFCCSV;
    public int m_iWndCFCDXF;
    public int m_iWndCFCMapSize;
    public int m_iWndCFCMapExt;
    public int m_iWndCFCXML;
    public int m_iWndAssets;
    public int m_iWndIncome;
    public int m_iWndAccount;
    public int m_iWndSystem;
    public int m_iWndRailTyp;
    public int m_iWndDate;
    public int m_iWndFund;
    public int m_iWndTime;
    public int m_iWndMsg;
    public int m_iWndCoordinateM;
    public int m_iWndCoordinateR;
    public int m_iWndCoordinateH;
    public int m_iWndPointCmd;
    public int m_iWndBunkiDia;
    public int m_iWndFormCmd;
    public int m_iWndFormDia;
    public int m_iWndFormState;
    public int m_iWndFormAssets;
    public int m_iWndForm_p;
    public int m_iWndDiaLines;
    public int m_iWndStationName;
    public int m_iWndStationNameS;
    public int m_iWndStationCmd;
    public int m_iWndStationWait;
    public int m_iWndStationState;
    public int m_iWndStation_p;
    public int m_iWndTrainCmd;
    public int m_iWndTrainPrm;
    public int m_iWndTrainNameA;
    public int m_iWndTravelerCmd;
    public int m_iWndTravelerPrm;
    public int m_iWndCarCmd;
    public int m_iWndCarPrm;
    public int m_iWndTrainState;
    public int m_iWndTrainStateB;
    public int m_iWndTrainStateC;
    public int m_iWndTrainPassenger;
    public int m_iWndDriveStateA;
    public int m_iWndDiaM;
    public int m_iWndDiaTime;
    public int m_iWndCost;
    public int m_iWndRank;
    public int m_iWndYesNo;
    public int m_iWndBuyTrainPrm;
    public int m_iWndBuyTrOld;
    public int m_iWndEntryCmd;
    public int m_iWndChoice;

    public int m_iMsgWait;
    public int m_iAccountWait;
    public int m_iFileSize;

    public sbyte m_bRepaint;
    public int m_bPaint;
    public int m_bNextFrame;
    public int m_bWaitNF;
    public int m_bSend;
    public int m_bLogin;
    /// <summary>
    /// Static, so it is shared by all instances; processIMEEvent sets it to 3 after it copies an
    /// IME string.
    /// </summary>
    public static int m_b2IME;
    public J_String m_sNickName;

    public int m_iWaitPassenger;
    public int m_iIdx;
    public int m_iRailSpd;
    public int m_iArrowY;
    public int m_iArrowX;
    public int m_iArrowR;
    public int m_bCmd;

    public int m_bCCost;
    public int m_bCRail;
    public int m_bCRSecchi;
    public int m_bCRKouka;
    public byte m_bCRMorido;
    public byte m_bCRTunnel;
    public int m_bCRKFusetsu;
    public int m_bCStation;
    public int m_bCTrain;
    public int m_bCSignal;
    public int m_bCProp;
    public int m_bCRoad;
    public int m_bCFunc;
    public int m_bCInfo;
    public int m_bCPBuild;
    public int m_bCFCLoad;
    public int m_bCFCSave;
    public int m_bCFCPut;
    public int m_bCFCBalance;
    public int m_bCFCScreen;
    public int m_bCFCFont;
    public int m_bCFCGrid;
    public int m_bCFCCursor;
    public int m_bCFCEtc;
    public byte m_bCFCGround;
    public byte m_bCFCInit;
    public byte m_bCFCRRate;
    public byte m_bCFCSketch;
    public byte m_bCFCCSV;
    public byte m_bCFCDXF;
    public byte m_bCFCMapSize;
    public byte m_bCFCMapExt;
    public byte m_bCFCXML;
    public int m_bCStatus;
    public int m_bCSystem;
    public byte m_bCTravList;
    public int m_bAccount;
    public int m_bRailTyp;

    public byte m_bWndChoice;

    public int m_iCmdNow;
    public int m_iCmdPrm;
    public int m_bCursorM;
    public int m_bCursorR;
    public int m_iYesNoY;
    public int m_iSubCmdPos;
    public long m_sqwCost;
    public int m_iFZ;
    public int m_iFY;
    public int m_iFX;
    public int m_iFCY;
    public int m_iFCX;
    public int m_iNZ;
    public int m_iNY;
    public int m_iNX;
    public int m_iVV;
    public int m_iVH;
    public int m_iVR;
    public int m_iVA;
    public int m_iFT;
    public int m_iDia;
    public int m_bBunkiDia;
    public int m_bBunkiCmd;
    public int m_bFormDia;
    public int m_bFormCmd;
    public int m_bStation;
    public byte m_bStaWait;
    public int m_bTrainCmd;
    public int m_bTravelerCmd;
    public int m_bCarCmd;
    public long m_lAssetsT;
    public int m_iStaWait;
    public int m_bBuyTrain;
    public int m_bBuyTrainPrm;
    public int m_bYesNo;
    public int m_iDiaPos;
    public int m_iDiaPF;
    public int m_iDiaPS;
    public int m_bDiaC;
    public int m_iDiaCmd;
    /// <summary>
    /// Index of the train being tracked; moveRail and advanceTrain_nextCount update the train-state
    /// display flags only for this train.
    /// </summary>
    public int m_iTrainIdx;
    public int m_bTrainLock;
    public int m_bTravelerLock;
    public int m_bCarLock;
    public int m_iTrainView;
    public int m_bTravelerView;
    public int m_bCarView;
    public int m_bDrive;
    public int m_b3DView;
    public int m_iDriveAN;
    public int m_iDriveHandle;
    public int m_iDriveSpeed;
    public int m_iDriveMaxSpeed;
    public int m_iDriveBreak;
    public int m_bTrain;
    public int m_iFrame;
    public int m_iBeforeSecond;
    public int m_iBeforeMinute;
    public int m_iBeforeHour;
    public int m_iBeforeDay;
    public int m_iBeforeMonth;
    public int m_iBeforeYear;
    public int m_iBuyTrain;
    public int m_iBuyTrainCom;
    public int m_iBuyTrainClr;
    public int m_iBuyTrainP;
    public long m_lSaveDT;
    public int m_iScanKeyCount;
    public byte m_bPutMap;
    public byte m_bPutRail3D;
    public byte m_bPutDateTime;
    public int m_iPutRailFZ;
    public int m_iPutRailFY;
    public int m_iPutRailFX;
    public int m_iPutRailTZ;
    public int m_iPutRailTY;
    public int m_iPutRailTX;
    public int m_iPutRailCol;
    public int m_bPutSketch;
    public byte m_bPutSBMP;
    public byte m_bPutSXMLR;
    public byte m_bPutSXMLW;
    /// <summary>
    /// Cleared to 0 when the tracked train departs or moves onto a map cell of type 7.
    /// </summary>
    public sbyte m_bPutTrainStC;
    public int m_iPutTrainStC;
    public int m_iSumHouseLv;
    public int m_iSumOfficeLv;
    public int m_iTakeTrainNum;
    public int[] m_iaTakeTrain;
    public long m_lSCY;
    public long m_lSCX;
    public long m_lMCZ;
    public sbyte m_bWM_TIMER;
    public uint m_dwPaintTime;
    public int m_iCapitalState;
    public byte m_bAnyKey;
    public byte m_bRailGrid;
    public byte m_bNoPutMap;
    public int m_iPutChar;
    public byte m_bRenewPutArea;
    public int m_iPFY;
    public int m_iPFX;
    public int m_iPTY;
    public int m_iPTX;
    public byte m_bLoad;
    public int m_iTLStart;
    public int m_iTLPos;
    public int m_iBTStart;
    public int m_iBTPos;
    public int[] m_iaRailList;
    public int[] m_iaMeshList;
    public int[] m_iaTrainPassenger;
    public int[] m_iaChoiceWnd;
    public int[] m_iaUseMesh;
    public int[] m_iaStaWait;
    public sbyte[] m_sbaMapWork;
    public int m_iUseMeshFY;
    public int m_iUseMeshFX;
    public int m_iUseMeshTY;
    public int m_iUseMeshTX;
    public TUBtn[] m_btn;
    public sbyte[] m_sbaDiaForm;
    public sbyte[] m_sbaDiaBunki;
    public TUVector m_vWnd;

    public Primitive m_prCursorRA;
    public Primitive m_prCursorRB;
    public Primitive m_prCursorRW;
    public Group m_grCursorR;
    public Primitive m_prCursorMA;
    public Primitive m_prCursorMB;
    public Primitive m_prCursorMW;
    public Group m_grCursorM;
    public Primitive m_prCursorMouse;
    public Primitive m_prArrow;
    public Primitive m_prSelectRegion;
    public Primitive m_prGrid;
    public TU3D m_t3dSea;
    public PrimitiveEx m_prPlatform;
    public Primitive m_prPfPillar;
    public Primitive m_prYard;
    public Primitive m_prYdPillar;
    public TU3D s_3dRailFe;
    public TU3D s_3dRailPl;
    public TU3D s_3dRailMG;
    public TU3D s_3dRailME;
    public TU3D s_3dRailMC;
    public TU3D s_3dRailFl;
    public TU3D s_3dRailPi;
    public Primitive m_prPier;
    public Primitive m_prRailH;
    public Primitive m_prRailT;

    public Primitive m_prAntenna;
    public PrimitiveEx[] m_praSignalW;
    public Primitive[] m_praSignalG;
    public Primitive[] m_praSignalY;
    public Primitive[] m_praSignalR;

    public Primitive m_prSky;
    public Primitive[] m_praGroundN;
    public Primitive[] m_praGroundP;
    public int[] m_iaGroundID;
    public Group[] m_graDraw;
    public int[] m_iaDraw;
    public uint[] m_uiDrawDL;
    public uint[] m_uiaGroundP_DL;
    public byte[] m_baGroundP_DL;

    public Primitive m_prPoleH;
    public Primitive m_prPoleL;
    public TU3D m_t3dHuman;
    public Primitive m_prCar;

    public Group m_grRailH;
    public Group m_grRailT;
    public TUTexture[] m_texMain;//画像の読み込み時に使用
    public TUTexture[] m_texTrain;
    public int[] m_iaTrainClr;

    public byte m_bBuNorNow;
    public Model[] m_modelPlugin;
    public int[] m_iMPHL;
    public int[] m_iMPOL;
    public int m_iMPCnt;
    public Object3D[] m_texPlugin;

    public int m_iMouseLY;
    public int m_iMouseLX;
    public int m_iMouseLRCY;
    public int m_iMouseLRCX;
    public long m_lMouseLMY;
    public long m_lMouseLMX;
    public long m_lMouseLMCY;
    public long m_lMouseLMCX;
    public int m_iMouseM;
    public int m_iMouseWheel;
    public byte m_bMouseMove;
    public int m_bMouseClick;//マウスクリック中
    public int m_bCursorMap;

    public int m_i3DView;
    public short[] m_swa3DView;

    public unsafe HBITMAP__* m_hBMP;
    public int m_iBMPWidth;
    public int m_iBMPHeight;
    public int[] m_iaSketchR;
    public int[] m_iaSketchW;
    public int m_iBlockSize;
    public int m_iDiaSizeY;
    public int m_iDiaSizeX;
    public int m_iPut3DCreate;

    /// <summary>
    /// The four shared work arrays, sized 28, 10, 24 and 20 in the constructor. In this code
    /// m_swa[0] and m_swa[1] hold map height and width, m_swa[6] the mesh size, m_swa[7] a value
    /// held no larger than the mesh size, and m_la[0] a running tick total.
    /// </summary>
    public sbyte[] m_sba;
    public short[] m_swa;
    public int[] m_sdwa;
    public long[] m_la;
    /// <summary>
    /// 47 entries, allocated in the constructor.
    /// </summary>
    public int[] BuyTrainClr;
    /// <summary>
    /// Zero-terminated byte strings of 15 bytes; getPostHed turns them into J_Strings with
    /// toString, which stops at the first zero.
    /// </summary>
    public sbyte[] LoginID;
    public sbyte[] LoginPass;
    public sbyte[] Plugin;


    /// <summary>
    /// Copies the incoming string before raising the flag, so any reader that sees m_b2IME set to 3
    /// also finds the new text in m_sIME.
    /// </summary>
    public override unsafe void processIMEEvent (sbyte* s) {
        m_sIME.assign (s);
        m_b2IME = 3;
    }
    /// <summary>
    /// Returns 0 and loads nothing while the canvas has zero width or height, so the call can be
    /// repeated once a size exists. Otherwise it loads the medium, small and large fonts and
    /// returns 1. The getFontSize family dereferences these fonts, so they can only be used after a
    /// call that returned 1.
    /// </summary>
    public byte initFont () { //フォント
        if (getHeight () == 0 || getWidth () == 0)
            return 0;
        m_fontM = DJFont.getFont (1880097280, 4, 5);
        m_fontS = DJFont.getFont (1880097024, 4, 5);
        m_fontT = DJFont.getFont (1880097792, 4, 5);
        return 1;
    }
    public DJFont getDJFont () {
        return m_fontM;
    }
    public int getFontSize () {
        return m_fontM.getHeight ();
    }
    public int getFontSizeSmall () {
        return m_fontS.getHeight ();
    }
    public int getFontSizeBig () {
        return m_fontT.getHeight ();
    }
    public void setFontSmall () {
        s_tug.setFont (m_fontS);
    }
    public void setFontStandard () {
        s_tug.setFont (m_fontM);
    }
    /// <summary>
    /// How many half-width characters fit across the screen.
    /// </summary>
    public int getTextWidth () {
        // Integer division truncates. For example, a width of 240 and a font height of 12 give 240
        // * 2 / 12 = 40.
        return getWidth () * 2 / getFontSize ();
    }
    /// <summary>
    /// The shift binds tighter than &amp;, so this takes bits 16 to 23 of a packed 0xRRGGBB value;
    /// 0x12A0FF gives 0x12. The G and B helpers below take bits 8 to 15 and bits 0 to 7 in the same
    /// way.
    /// </summary>
    public int getClrR (int c) {
        return c >> 16 & 255;
    }
    public int getClrG (int c) {
        return c >> 8 & 255;
    }
    public int getClrB (int c) {
        return c & 255;
    }
    //文字列操作
    public int m_strlen (sbyte[] a) {
        int i = 0;
        for (; i < a.Length && a[i] != 0; i++)
            ;
        return i;
    }

    /// <summary>
    /// Deterministic generator. Out-of-range state is first reduced with %, and each reduction of
    /// the count also bumps the type. It then computes (1561650090 - type) / ++count, adds n to the
    /// count, and returns the quotient mod n. For example, with type 0, count 1 and n 10, the count
    /// becomes 2, the quotient is 780825045, the result is 5, and the count ends at 12. n must be
    /// nonzero, because % by zero throws.
    /// </summary>
    public int RND_get (int n) {
        if (RND_count < 1 || RND_count > 2047) {
            RND_count = RND_count % 2047;
            RND_type = RND_type + 1;
        }
        if (RND_type < 0 || RND_type > 4095) {
            RND_type = RND_type % 4095;
        }
        RND_count = RND_count + 1;
        int result = (1561650090 - RND_type) / RND_count;
        RND_count = RND_count + n;
        return result % n;
    }

    /// <summary>
    /// Zero takes the else branch, and -0 is 0.
    /// </summary>
    public int abs (int n) {
        int result;
        if (n > 0) {
            result = n;
        } else {
            result = -n;
        }
        return result;
    }

    /// <summary>
    /// Number of decimal digits of |n|. Zero gives 1, -7 gives 1 and 12345 gives 5. Any magnitude
    /// of 10^12 or more gives 13.
    /// </summary>
    public int getKeta (long n) {
        if (n < 0) {
            n = -n;
        }
        int result;
        if (n < 10) {
            result = 1;
        } else if (n < 100) {
            result = 2;
        } else if (n < 1000) {
            result = 3;
        } else if (n < 10000) {
            result = 4;
        } else if (n < 100000) {
            result = 5;
        } else if (n < 1000000) {
            result = 6;
        } else if (n < 10000000) {
            result = 7;
        } else if (n < 100000000) {
            result = 8;
        } else if (n < 1000000000) {
            result = 9;
        } else if (n < 10000000000) {
            result = 10;
        } else if (n < 100000000000) {
            result = 11;
        } else if (n < 1000000000000) {
            result = 12;
        } else {
            result = 13;
        }
        return result;
    }

    /// <summary>
    /// Widening to long before the call means the negation inside the long overload cannot
    /// overflow, even for int.MinValue.
    /// </summary>
    public int getKeta (int n) {
        int result = getKeta ((long) n);
        return result;
    }

    public int getSign (int n) {
        int result;
        if (n > 0) {
            result = 1;
        } else if (n < 0) {
            result = -1;
        } else {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Counts the set bits among the low 8 bits only; higher bits are ignored, so 0x1FF gives 8.
    /// </summary>
    public int countBitByte (int a) {
        int c = 0;
        if ((a & 1) == 1) {
            c++;
        }
        if ((a & 2) == 2) {
            c++;
        }
        if ((a & 4) == 4) {
            c++;
        }
        if ((a & 8) == 8) {
            c++;
        }
        if ((a & 16) == 16) {
            c++;
        }
        if ((a & 32) == 32) {
            c++;
        }
        if ((a & 64) == 64) {
            c++;
        }
        if ((a & 128) == 128) {
            c++;
        }
        return c;
    }

    /// <summary>
    /// Number of hex digits of |n|, capped at 8 for any magnitude of 2^28 or more. For example, 255
    /// gives 2 and 256 gives 3.
    /// </summary>
    public int getKetaHex (long n) {
        if (n < 0) {
            n = -n;
        }
        int result;
        if (n < 16L) {
            result = 1;
        } else if (n < 256L) {
            result = 2;
        } else if (n < 4096L) {
            result = 3;
        } else if (n < 65536L) {
            result = 4;
        } else if (n < 1048576L) {
            result = 5;
        } else if (n < 16777216L) {
            result = 6;
        } else if (n < 268435456L) {
            result = 7;
        } else {
            result = 8;
        }
        return result;
    }

    /// <summary>
    /// Left-pads with copies of c until the digits plus the minus sign reach p characters. Padding
    /// goes before the sign: n = -5, p = 4 and c = "0" reduce p to 3, add two pads and give "00-5".
    /// </summary>
    public string IntToString (int n, int p, string c) {
        string result = null;
        result = "";
        if (n < 0) {
            p--;
        }
        int i = getKeta (n);
        while (i < p) {
            result = result + c;
            i++;
        }
        result = string.Concat (result, n);
        return result;
    }

    /// <summary>
    /// Writes into wca from off and returns the index just past the last digit. Padding brings the
    /// digit count (sign not counted) up to p. A minus sign is then written into slot off-1, just
    /// before the digits, clamped to 0. For example, n = -42, p = 4, c = ' ' and off = 0 write two
    /// spaces, set slot 1 to '-', and give " -42" with a return of 4. The caller must provide room
    /// for max(p, digits) characters from off.
    /// </summary>
    public int IntToJString (char[] wca, int off, int n, int p, char c) {
        int result;
        int k = getKeta (n);
        while (k < p) {
            wca[off] = c;
            off++;
            k++;
        }
        if (n < 0) {
            n = -n;
            int d;
            if (0 > off - 1) {
                d = 0;
            } else {
                d = off - 1;
            }
            wca[d] = '-';
        }
        int i = getKeta (n) - 1;
        while (i >= 0) {
            // Picks digit i by integer division and % 10, then adds 48 to get its ASCII digit. For
            // 42: i = 1 gives '4' and i = 0 gives '2'.
            wca[off] = (char) (n / pow_10 (i) % 10 + 48);
            off++;
            i--;
        }
        result = off;
        return result;
    }

    public void IntToJString (ref J_String s, int n, int p, sbyte c) {
        // Padding writes at most p chars and an int has at most 10 digits, so p + 12 slots are
        // enough. The J_String covers only the chars written, up to the returned end index.
        char[] wca = new char[p + 12];
        s = new J_String (wca, 0, IntToJString (wca, 0, n, p, (char) c));
    }

    /// <summary>
    /// Writes n as p hex digits or more, upper case, left-padded with c.
    /// </summary>
    public void IntToHex (ref J_String s, int n, int p, sbyte c) {
        // For negative n, .NET "X" formatting gives the 32-bit two's-complement form, so -1
        // becomes "FFFFFFFF" before any padding.
        string h = n.ToString ("X");
        while (h.Length < p) {
            h = (char) c + h;
        }
        s = new J_String (h);
    }

    /// <summary>
    /// Right-aligns n in width p with spaces, puts a comma after every third digit counted from the
    /// right, and puts the minus sign directly before the digits. The digits plus commas count is
    /// getKeta + (digits - 1) / 3, and the sign takes one slot from p. For example, -1234567 with p
    /// = 12 gives 9 digit and comma chars and 2 spaces: "  -1,234,567". Entries past the last one
    /// written are left as they were.
    /// </summary>
    public char[] LongToFundJString (char[] wca, long n, int p) {
        int k = 0;
        int o = getKeta (n);
        o = o + (o - 1) / 3;
        if (n < 0) {
            p--;
        }
        while (o < p) {
            wca[k] = ' ';
            k++;
            o++;
        }
        if (n < 0) {
            wca[k] = '-';
            k++;
            n = -n;
        }
        int m = getKeta (n) - 1;
        while (m >= 0) {
            wca[k] = (char) (n / pow_10 (m) % 10 + 48);
            k++;
            // A comma follows digit position m when m is a positive multiple of 3; with 7 digits
            // that is after m = 6 and m = 3.
            if (m != 0 && m % 3 == 0) {
                wca[k] = ',';
                k++;
            }
            m--;
        }
        return wca;
    }

    public void LongToFundJString (ref J_String s, long n, int p) {
        int w = getKeta (n);
        // Sizes the buffer as the larger of p and the width needed for digits, commas and sign.
        // 1234567 with p = 5 needs 7 + 2 + 0 = 9 chars, so no padding is added.
        w = w + (w - 1) / 3 + (n < 0 ? 1 : 0);
        char[] wca = LongToFundJString (new char[w > p ? w : p], n, p);
        s = new J_String (wca);
    }

    public string LongToFundString (long n, int p) {
        string result;
        // Only a placeholder; the ref call below replaces it before use.
        J_String sa = default (J_String);
        LongToFundJString (ref sa, n, p);
        result = sa.ToString();
        return result;
    }

    /// <summary>
    /// Multiplies by 2 once for each step of n, so zero or negative n gives 1 and 3 gives 8. pow_10
    /// and pow_2_SQWORD below use the same loop with long results.
    /// </summary>
    public int pow_2 (int n) {
        int i = 1;
        do {
            n--;
            if (n < 0) {
                break;
            }
            i *= 2;
        } while (true);
        return i;
    }

    public long pow_10 (int n) {
        long i = 1;
        do {
            n--;
            if (n < 0) {
                break;
            }
            i *= 10;
        } while (true);
        return i;
    }

    public long pow_2_SQWORD (int n) {
        long i = 1;
        do {
            n--;
            if (n < 0) {
                break;
            }
            i *= 2;
        } while (true);
        return i;
    }

    /// <summary>
    /// Approximates 256 * 2^(n/8). The whole part comes from 2^(n/8) * 256, and each eighth step j
    /// is a fraction close to 2^(j/8); for example, 239/169 is about √2. n = 10 gives 512 * 44 / 37
    /// = 608, while the exact value is 608.87. Any n of 0 or less gives 256, because pow_2_SQWORD
    /// returns 1 and a negative j falls to the else branch.
    /// </summary>
    public long pow_2_8 (int n) {
        long result;
        long i = pow_2_SQWORD (n / 8) * 256;
        int j = n % 8;
        if (j == 1) {
            result = i * 253 / 232;
        } else if (j == 2) {
            result = i * 44 / 37;
        } else if (j == 3) {
            result = i * 83 / 64;
        } else if (j == 4) {
            result = i * 239 / 169;
        } else if (j == 5) {
            result = i * 128 / 83;
        } else if (j == 6) {
            result = i * 37 / 22;
        } else if (j == 7) {
            result = i * 255 / 139;
        } else {
            result = i;
        }
        return result;
    }

    /// <summary>
    /// Half-steps pow_2_8 by 1.0442737, about 2^(1/16), to approximate 256 * 2^(n/16). n = 21 gives
    /// 608 * 1.0442737, truncated to 634.
    /// </summary>
    public long pow_2_16 (int n) {
        float f = 1;
        if ((n & 1) != 0) {
            f = 1.0442737f;
        }
        long result = (long) ((double) (float) pow_2_8 (n / 2) * f);
        return result;
    }

    /// <summary>
    /// Subtraction binds tighter than &amp;, so the first step clears bit ib and the second sets it
    /// when d is 1. For example, ib = 11 changes bit 3 of byte 1. A d other than 0 or 1 multiplies
    /// the mask and can set other bits.
    /// </summary>
    public void setABit (sbyte[] asb, int ib, int d) {
        int i = ib / 8;
        int j = 1 << ib % 8;
        asb[i] = (sbyte) (asb[i] & 255 - j);
        asb[i] = (sbyte) (asb[i] | j * d);
    }

    /// <summary>
    /// Copies the bytes of s into a from off, zero-filling once the string runs out. It stops after
    /// len bytes or at the end of a, whichever comes first, so "abc" into a 15-byte array gives
    /// 'a', 'b', 'c' and twelve zeros.
    /// </summary>
    public void setSByteA (sbyte[] a, int off, int len, J_String s) {
        int i = 0;
        sbyte[] b = null;
        b = s.getBytes ();
        while (i + off < a.Length && len > 0) {
            if (i < b.Length) {
                a[i + off] = b[i];
            } else {
                a[i + off] = 0;
            }
            i++;
            len--;
        }
    }

    /// <summary>
    /// len 65535 exceeds any array used here, so in effect the whole array from index 0 is filled
    /// or cleared.
    /// </summary>
    public void setSByteA (sbyte[] a, J_String s) {
        J_String cp = new J_String (s);
        setSByteA (a, 0, 65535, cp);
    }

    /// <summary>
    /// Expands n bytes of asb, starting at i, into 8 * n entries of 0 or 1, least significant bit
    /// first.
    /// </summary>
    public sbyte[] toASBFromABit (sbyte[] asb, int i, int n) {
        sbyte[] ab = null;
        ab = new sbyte[(n * 8)];
        int k = 0;
        while (k < n) {
            toASBFromBit (ab, k * 8, asb[k + i]);
            k++;
        }
        return ab;
    }

    public void toASBFromBit (sbyte[] asb, int i, int bt) {
        int k = 0;
        while (k < 8) {
            asb[i + k] = (sbyte) toBitFromByte (bt, k);
            k++;
        }
    }
    public int toBitFromByte (int bt, int i) {
        int j = 1 << i;
        // Masking, then dividing by the mask, gives exactly 0 or 1; a sign-extended negative sbyte
        // still reports bit 7 as 1.
        int result = (bt & j) / j;
        return result;
    }
    public J_String toString (sbyte[] a) {
        J_String s = new J_String (a, 0, m_strlen (a));
        return s;
    }
    public static unsafe int openFile (sbyte* fn, sbyte* filter) {
        int result = Module1.openFile (fn, filter, 260u, 0u, 0);
        return result;
    }

    public sbyte m_sbVer;

    /// <summary>
    /// The order matters: the four shared arrays exist before Sub.create receives them, and
    /// Sub.create runs before setDiaUnit and the fixed 100 by 100 Map.init. Every collection is
    /// then reset to empty, and the train and station limits and the 1024 plugin slots are set.
    /// Mesh and map sizes are applied later through setMeshSize and setMapSize.
    /// </summary>
    public MainCanvas (ixnevel app) {
        m_app = app;
        TUWnd2.init ();
        m_sba = new sbyte[28];
        m_swa = new short[10];
        m_sdwa = new int[24];
        m_la = new long[20];
        Sub.create (m_sba, m_swa, m_sdwa, m_la);
        setDiaUnit (10);
        Map.init (0, 0, 100, 100);
        Crossing.init (0);
        Building.init ();
        Station.resize (0);
        StBuild.resize (0);
        FoBuild.resize (0);
        Form.resize (0);
        TrainSpec.load ();
        Train_rs.resize (0);
        Train.init ();
        Antenna.resize (0);
        Rail.resize (0);
        Property.resize (0);
        Building.resize (0);
        Heisoku.resize (0);
        Signal.resize (0);
        RoadExtend.resize (0);
        Bunki.init (4096);
        Block.init (0);
        Route.resize (0);
        Transfer.resize (0);
        Destination.resize (0);
        Traveler.resize (0);
        Car.resize (0);
        BuyTrainClr = new int[47];
        LoginID = new sbyte[15];
        LoginPass = new sbyte[15];
        Plugin = new sbyte[128];
        Train.m_max = 30;
        Train.m_diamax = 2048;
        Station.m_max = 50;
        TUBtnMgr.init (12);
        setBtnStrDef ();
        m_vWnd = new TUVector ();
        m_texMain = new TUTexture[2];
        m_texTrain = new TUTexture[0];
        m_iaTrainClr = new int[0];
        // An IOException from Put3D.init is swallowed, so the canvas is still built.
        try {
            Put3D.init (800, 0, 1);
        } catch (IOException) {
        }
        m_texPlugin = new Object3D[1024];
        m_sba[5] = 2;
        m_swa[7] = 50;
        g_wca5 = new char[5];
        g_wca8 = new char[8];
        g_wca9 = new char[9];
        g_wca10 = new char[10];
        g_wca15 = new char[15];
    }
    /// <summary>
    /// Loads map.bmp into m_texMain[0] and then platform.bmp into m_texMain[1]. It returns 0 at the
    /// first IOException, leaving any texture already loaded in place, and returns 1 only when both
    /// load.
    /// </summary>
    public byte readTexture () {
        int i;
        string s = null;
        i = 0;
        while (i < 2) {
            s = "resource:///";
            if (i == 0) {
                s = s + "map.bmp";
            }
            if (i == 1) {
                s = s + "platform.bmp";
            }
            try {
                m_texMain[i] = new TUTexture (s);
            } catch (IOException) {
                byte b = 0;
                return b;
            }
            i++;
        }
        byte result = 1;
        return result;
    }
    /// <summary>
    /// Converts the zero-terminated login buffers and the two raw strings to J_Strings, then lets
    /// TUFile.getPostHed build the header into a.
    /// </summary>
    public unsafe void getPostHed (ref J_String a, sbyte* apl, sbyte* cmd, J_String prm) {
        TUFile.getPostHed (ref a, toString (LoginID), toString (LoginPass), new J_String (apl), new J_String (cmd), prm);
    }
    /// <summary>
    /// Sub.init must run before Block.init, because the block count passed on is Sub.m_iBY *
    /// Sub.m_iBX as computed from the new size. Map is rebuilt with the current mesh values from
    /// m_swa[6] and m_swa[7], and m_iIdx is reset to 0.
    /// </summary>
    public void setMapSize (int y, int x) {
        m_swa[0] = (short) y;
        m_swa[1] = (short) x;
        Sub.init (m_swa[0], m_swa[1], m_swa[6], m_sba[17]);
        RoadCross.init ();
        Block.init (Sub.m_iBY * Sub.m_iBX);
        Map.init (m_swa[0], m_swa[1], m_swa[6], m_swa[7]);
        Crossing.init (0);
        m_iIdx = 0;
    }
    public void setMeshSize (int s) {
        int[] sa = null;
        float[][] fArray = null;
        int[] iArray = null;
        int side;
        int idx;
        m_swa[6] = (short) s;
        // Holds m_swa[7] at or below the new mesh size; the first branch leaves it unchanged. For
        // example, 50 with s = 32 becomes 32.
        if (m_swa[7] < m_swa[6]) {
            m_swa[7] = m_swa[7];
        } else {
            m_swa[7] = m_swa[6];
        }
        setPrimitiveCursor ();
        // The sea is one four-vertex quad at z = -20 that spans 8 meshes on each side.
        side = m_swa[6] * 8;
        fArray = new float[1][];
        fArray[0] = new float[] { 0, 0, -20, side, 0, -20, 0, side, -20, side, side, -20 };
        iArray = new int[1];
        iArray[0] = 153;
        TU3D tU3D = new TU3D (fArray, iArray, 0);
        m_t3dSea = tU3D;
        int gi = 0;
        // Rewrites x and y in both ground primitive arrays; m_praGroundP and m_praGroundN must
        // already hold 2401 entries each. Each vertex array is an 8 by 8 grid of quads, and z
        // values are left untouched.
        while (gi < 2401) {
            sa = m_praGroundP[gi].getVertexArray ();
            int py = 0;
            while (py < 8) {
                int px = 0;
                while (px < 8) {
                    // 12 ints per quad, 4 corners of x, y and z. With a mesh of 16, py = 2 and px
                    // = 3 give idx 228, and the corners span x 48 to 64 and y 32 to 48.
                    idx = (py * 8 + px) * 12;
                    int y = py * m_swa[6];
                    int x = px * m_swa[6];
                    sa[idx] = x;
                    sa[idx + 1] = y;
                    sa[idx + 3] = x + m_swa[6];
                    sa[idx + 4] = y;
                    sa[idx + 6] = x + m_swa[6];
                    sa[idx + 7] = y + m_swa[6];
                    sa[idx + 9] = x;
                    sa[idx + 10] = y + m_swa[6];
                    px++;
                }
                py++;
            }
            sa = m_praGroundN[gi].getVertexArray ();
            int ny = 0;
            while (ny < 8) {
                int nx = 0;
                while (nx < 8) {
                    idx = (ny * 8 + nx) * 12;
                    int y = ny * m_swa[6];
                    int x = nx * m_swa[6];
                    sa[idx] = x;
                    sa[idx + 1] = y;
                    sa[idx + 3] = x + m_swa[6];
                    sa[idx + 4] = y;
                    sa[idx + 6] = x + m_swa[6];
                    sa[idx + 7] = y + m_swa[6];
                    sa[idx + 9] = x;
                    sa[idx + 10] = y + m_swa[6];
                    nx++;
                }
                ny++;
            }
            gi++;
        }
    }
    /// <summary>
    /// Returns -1 when Bunki.addIndex gives -1. When s is 0 it returns that index without splitting
    /// anything. Otherwise it splits the Rail and Heisoku segments at the point and returns the
    /// result of Bunki.add.
    /// </summary>
    public int addPoint (int z, int y, int x, float d, int s) {
        int result;
        int n = Bunki.addIndex ();
        if (n == -1) {
            result = -1;
        } else if (s == 0) {
            result = n;
        } else {
            Rail.division (z, y, x);
            Heisoku.division (z, y, x);
            result = Bunki.add (z, y, x, d);
        }
        return result;
    }
    public void moveRail (int ti, int rb) {
        // rb is XORed with Rail.DIR before the train is moved. Only the tracked train continues to
        // the display update below.
        Train.moveRail (ti, rb ^ Rail.DIR);
        if (ti != m_iTrainIdx) {
            return;
        }
        if (Train.m_NF[ti] != -2) {
            // Divides the train's first rail coordinates by the mesh size to find its map cell; y
            // 100 with a mesh of 16 gives row 6.
            int my = Train.getRY (ti, 0) / m_swa[6];
            int mx = Train.getRX (ti, 0) / m_swa[6];
            int typ = getMapTyp (my, mx);
            if (typ == 7) {
                m_bPutTrainStC = 0;
            } else if (typ == 8 || typ == 9) {
                setTrainStateC (ti, FoBuild.searchForm_rail (rb));
            }
        }
    }
    /// <summary>
    /// Consumes cnt ticks in chunks whose length comes from Train.researchNextCount. Each chunk
    /// adds to m_la[0], renews the signals, and updates every arranged train. The loop stops after
    /// the first chunk that has any event, a departure or a nonzero Train.advance, and returns the
    /// ticks used; cnt minus that return is the amount still to run.
    /// </summary>
    public int advanceTrain_nextCount (int cnt) {
        int events = 0;
        int used = 0;
        while (cnt > 0) {
            int len = Train.researchNextCount (cnt);
            cnt = cnt - len;
            m_la[0] = m_la[0] + len;
            Bunki.renewSignal (Sub.getDiaIndex ());
            used = used + len;
            int j = 0;
            while (j < Train.size ()) {
                if (Train.isArrange (j) == 0) {
                    j++;
                    continue;
                }
                // Trains that are not arranged are skipped here and keep their next count.
                Train.m_iNextCount[j] = Train.m_iNextCount[j] - len;
                int sp = Train.m_SP[j];
                // A negative speed is a stop countdown. It counts up by len, and the wait is charged
                // unless the train is in the yard.
                if (sp < 0) {
                    if (Train.isYard (j) == 0) {
                        addExpense (j, len);
                    }
                    Train.m_SP[j] = Train.m_SP[j] + len;
                    if (Train.m_SP[j] >= 0) {
                        Train.m_SP[j] = 0;
                        if (Train.m_NF[j] >= 0) {
                            // Only trains with m_NF of 0 or more depart through Train.leave,
                            // stamped with the current dia record time. Others just end the stop
                            // at speed 0.
                            Train.leave (j, getDiaRecordTime ());
                            if (j == m_iTrainIdx) {
                                m_bPutTrainStC = 0;
                            }
                        }
                        // A stop reaching zero counts as an event whether or not leave was called.
                        events++;
                    }
                } else {
                    int a = 0;
                    int lim, dist;
                    // Base running cost per tick. For example, max speed 120 and m_rc 126 give 120
                    // * 128 / 256 = 60. It is doubled while accelerating, set to 0 while braking,
                    // and charged as cost * len after the move.
                    int cost = Train.getMaxSP_km (j) * (Train.obj[j].m_rc + 2) / 256;
                    // Stage 5 brakes: speed drops by braking * len and is clamped at 0, and the
                    // negative a shortens this step's distance.
                    if (Train.m_ac[j] == 5) {
                        cost = 0;
                        a = -Train.getBraking (j);
                        Train.m_SP[j] = Train.m_SP[j] + a * len;
                        if (Train.m_SP[j] < 0) {
                            Train.m_SP[j] = 0;
                        }
                    } else {
                        lim = Train.getMaxSP_um (j);
                        int gap = lim - sp;
                        // Above the limit, speed is cut straight to it, but this step's distance
                        // still uses the old speed sp.
                        if (gap < 0) {
                            Train.m_SP[j] = lim;
                        }
                        // Stages 0 and 2 restart at 1. Reaching the limit adds one stage, so stage
                        // 1 becomes 2 and stage 3 becomes 4. Entering stage 4 runs
                        // Train.searchForm_setNP and Train.searchForm_checkBD, and stage 4 no
                        // longer accelerates.
                        if (gap > 0 && Train.m_ac[j] != 4) {
                            if (Train.m_ac[j] == 0 || Train.m_ac[j] == 2) {
                                Train.m_ac[j] = 1;
                            }
                            a = Train.getAcceleration (j);
                            cost = cost * 2;
                            int nsp;
                            // The new speed is capped at the limit. For example, limit 120, speed
                            // 100, acceleration 3 and len 10 give 120, not 130.
                            if (lim < sp + a * len) {
                                nsp = lim;
                            } else {
                                nsp = sp + a * len;
                            }
                            Train.m_SP[j] = nsp;
                            if (Train.m_SP[j] == lim) {
                                Train.m_ac[j] = (sbyte) (Train.m_ac[j] + 1);
                                if (Train.m_ac[j] == 4) {
                                    Train.searchForm_setNP (j, Train.m_NF[j]);
                                    Train.searchForm_checkBD (j, 0);
                                }
                            }
                        }
                    }
                    // Distance is v·len + a·len²/2, using the speed at the start of the step. With v
                    // 100, a 3 and len 4 this is 400 + 24 = 424. At the limit, or in stage 4, a is
                    // 0, so the distance is v·len.
                    dist = sp * len + a * len * len / 2;
                    // A nonzero return from Train.advance counts as an event and ends the loop
                    // after this chunk.
                    if (Train.advance (j, dist) != 0) {
                        events++;
                    }
                    addExpense (j, cost * len);
                }
                j++;
            }
            // Breaking here lets the caller react to the departure or arrival before more time
            // passes.
            if (events > 0) {
                break;
            }
        }
        return used;
    }
}
