/*
 * Draws the lower screen and fills the info windows. It draws trains as outlined car polygons with
 * an optional label, and rails as 2D lines in a thin or thick style, with grid marks and signal
 * squares on top. It draws the dia table: colored slots per object, hour rows, minute lines, and
 * the current slot or planned range. It fills text windows for stations, platforms, trains,
 * travelers and cars, and moves the cursor to a selected object. It also holds load-time rebuild
 * order, dia-unit setup, save-file opening and length-prefixed string reading. Settings come from
 * the shared m_sba array and the selection from m_iIdx.
 */
using System;
using j2me;


partial class MainCanvas : CanvasEx{
	//下段描画

    public void putTrainRS(int i) {
		int a;
		int[] pia=null;


		// Walks the train's cars until getRSIndex turns negative. Each car is a polygon centred
		// one pixel below and right of its screen point, facing along (-VY, VX). Its length is
		// block size times spec length / 200 minus 1, at least 2, and its width is 2/3 of the
		// block.
		for (a=0;Train.getRSIndex(i, a)>=0;++a) {
			int cry, csx;
			cry = getPYfromRY(Train.getRCY(i, a)) + 1;
			csx = getSXfromRX(Train.getRCX(i, a)) + 1;
			// The bounds test uses the already shifted coordinates; a car outside the canvas is
			// skipped and its stored polygon erased.
			if (cry < 0 || cry >= getHeight() || csx < 0 || csx >= getWidth()) {
				//描画できない場合、AS4を消去
				Train.eraseAS4(i, a);
				continue;
			}
			//描画する
			s_tug.setColor(Train.m_Clr[i]);
			pia = TUJLib.getPolygon_CenterVectorLenD(cry - 1, csx, -Train.getVY(i, a), Train.getVX(i, a), Math.Max(2, m_iBlockSize * Train.getSpecLength(i) / 200 - 1), m_iBlockSize * 2 / 3);
			s_tug.fillPolygon(pia);
			// The polygon is stored before the two closing coordinates are appended below.
			Train.setAS4(i, a, pia);
			// Appending the first x,y pair again lets drawPolyline close the black outline around
			// the filled shape.
			pia = TUJLib.arrayadd(pia, pia[0]);
            pia = TUJLib.arrayadd(pia, pia[1]);
			s_tug.setColor(0);
			s_tug.drawPolyline(pia);
		}

		//RZなし
		if (g_putTrainRS==null) {
			// One 16-char buffer is allocated on first use and reused by every later call.
			g_putTrainRS = new char[16];
		}
		int l, bc, fc;
		l = 0;
		// m_sba[7]==1 shows the train index plus one as two zero-padded digits; otherwise
		// m_sba[8]==1 shows the test-run mark or the passenger count; with neither set no label is
		// drawn.
		if (m_sba[7]==1) {
			//列番
			l=IntToJString(g_putTrainRS,0,i+1,2,'0');
			bc = 0; fc = 0x1FFFFFF;
		} else if(m_sba[8]==1){
			if (Train.isTestRun(i)!=0) {
				//TestRun
				g_putTrainRS[0] = '試';
				l = 1;
				bc = 65535; fc = 0x100007F;
			} else {
				//旅客
				l=IntToJString(g_putTrainRS,0,Train.getTakeP(i),1,'0');
				//信頼度から色を決定
				int rate=Train.getTakeRate(i);
	            // Rate picks the label background. Below 64 it is blue brightening to white: rate
	            // 32 gives 32*0x40400+255 = 0x8080FF. From 64 to 127 it is near white, dimming
	            // blue: rate 100 gives 0xFFFFFF-144 = 0xFFFF6F. From 128 up it goes from yellow to
	            // red: 255 gives 0xFF0000.
	            if(rate<64)bc=rate*0x40400+255;
	            else if(rate<128)bc=0xFFFFFF-(rate-64)*4;
	            else bc=(255-rate)*512+255*256*256;
	            fc = 0x1CCCCCC;
			}
		} else return;
		setFontSmall();//フォント選択
		// The label sits at car 0's screen point, so it follows the head car.
		s_tug.drawStringEx(g_putTrainRS,0,l,getSXfromRX(Train.getRCX(i,0))+1,getPYfromRY(Train.getRCY(i,0))+1,65535,65535,bc,fc);
		setFontStandard();
    }
    public float get3DPosY() {
    	// Point on a circle of radius 13856 at the angle m_swa[3].
    	return (float)(FastMath.sin(m_swa[3])*13856d);
    }
    public float get3DPosX() {
    	return (float)(FastMath.cos(m_swa[3])*13856d);
    }
    public float get3DVY() {
    	// Integer division snaps the angle to the nearest multiple of 90: m_swa[3]=130 gives
    	// 175/90*90 = 90, so the vector is axis-aligned.
    	return FastMath.sin((m_swa[3] + 45) / 90*90);
    }
    public float get3DVX() {
    	return FastMath.cos((m_swa[3] + 45) / 90*90);
	}
    public int getRailColor(int rn) {
		return getRailColor_spd(Rail.m_spd[rn]);
	}
    public int getRailColor_spd(int spd) {
	  // Speed code packs three fields. Bits 0-1 set blue to 0, 0x55, 0xAA or 0xFF. Bits 2-3 set
	  // green to 0x33 plus n*0x44. The rest set red to 0x33 plus n*0x22. Example: spd 9 gives blue
	  // 0x55, green 0xBB, red 0x33, so 0x33BB55.
	  int color = (spd & 3) * 0x55;
	  spd >>= 2;
	  color += (spd & 3) * 0x4400 + 0x3300;
	  spd >>= 2;
	  color += spd * 0x220000 + 0x330000;
	  // Red fields of 7 or more carry past 24 bits; the mask keeps only the RGB part.
	  color &= 0xFFFFFF;
	  return color;
	}
    public int getSignalType_spd(int spd) {
		// Codes up to 9 give signal type 0, all higher ones type 1.
		if (spd <= 9) return 0;
		return 1;
	}
    public unsafe void putMsg(sbyte* s, int t) {
		putMsg(new J_String(s), t);
	}
    public void putMsg(J_String s, int t) {
		TUWnd.setString(m_iWndMsg, 0, new J_String(s));
	  m_iMsgWait = t;
	}
    public int getDiaY() {
    	// Top of the dia window plus one small-font line, leaving room for the header.
    	return TUWnd.m_iaY[m_iWndDiaM]+getFontSizeSmall();
	}
	//ダイヤ時刻文字描画
    public int getDiaX() {
    	// Left margin of 9/4 small-font widths leaves space for the hour labels drawn by
    	// putDiaMain.
    	return (getFontSizeSmall() * 9) / 4;
	}
    public void putDiaData(sbyte[] asb) {
        J_String js=null;
        byte narrow;
        int py;
        int x, y, px;
        int l, start, si;
		// asb holds Sub.getDiaCount() slots per object, so the block of object m_iIdx starts at
		// m_iIdx times that count.
		start=m_iIdx*Sub.getDiaCount();
        y=getDiaY();
        x=getDiaX();
        for(l=0;l<Sub.getDiaCount();++l){
            // Slot l sits in row l / column count and column l % column count.
            py=y+l/Sub.getDiaColumn()*m_iDiaSizeY;
            px=x+l%Sub.getDiaColumn()*m_iDiaSizeX;
            // Bit 0x20 asks for a narrow box; the low five bits choose the color, and codes above
            // 7 draw nothing.
            narrow=((((byte)asb[l+start])&0x20)!=0?(byte)1:(byte)0);
            switch((byte)asb[l+start]&0x1F){
            case 0x00:putDiaData_fill(px,py,0x00FF00,narrow);break;
            //緑（停車）
            case 0x01:putDiaData_fill(px,py,0xFF00FF,narrow);break;
            //紫（通過）
            case 0x02:putDiaData_fill(px,py,0x00FFFF,narrow);break;
            //水色（通表）
            case 0x03:putDiaData_fill(px,py,0xFFFFCC,narrow);break;//行先
            case 0x04:putDiaData_fill(px,py,0xFFFF00,narrow);break;//黄（入線）
            case 0x05:putDiaData_fill(px,py,0xFFAA00,narrow);break;//出線
            case 0x06:putDiaData_fill(px,py,0xFF5500,narrow);break;//着発
            case 0x07:putDiaData_fill(px,py,0xFF0000,narrow);break;//赤（入換）
            }
        }

        //現在地表示
        s_tug.setColor(0x000066);
        // m_iDiaPF of -1 means no plan is being set. Then only the current slot is outlined and
        // its start time shown, with the range fields cleared. Otherwise the range from m_iDiaPF
        // to m_iDiaPos is filled.
        if(m_iDiaPF==-1){
            //現時刻黄色
            py=y+(m_iDiaPos)/Sub.getDiaColumn()*m_iDiaSizeY;
            px=x+(m_iDiaPos)%Sub.getDiaColumn()*m_iDiaSizeX;
            s_tug.m_g.drawRect(px+1,py+4,m_iDiaSizeX-2,m_iDiaSizeY-7);
            //時刻表示
            createTimeString(ref js,Sub.getDiaHour(m_iDiaPos),Sub.getDiaMinutes(m_iDiaPos));
            TUWnd.setString(m_iWndDiaTime,0,js);
            TUWnd.setString(m_iWndDiaTime,1,"");
            TUWnd.setString(m_iWndDiaTime,2,"");
        }else{
            //計画範囲黄色
            start=m_iDiaPF;//≪計画開始地点≫
            si=m_iDiaPos;//≪計画現在地点≫
            // The range may wrap past the last slot. With 144 slots, start 140 and position 3, si
            // becomes 147, so slots 0-3 are filled and then 140-143.
            if(si<start)si+=Sub.getDiaCount();
            if(si>=Sub.getDiaCount()){
                putDiaData_plan(0,si-Sub.getDiaCount());
                si=Sub.getDiaCount()-1;
            }
            putDiaData_plan(start,si);

            //開始終了地点時刻表示
            TUWnd.setString(m_iWndDiaTime,1,"-");
            // End time is the slot minute plus the unit minus one: minute 20 with unit 10 is
            // passed as 29.
            createTimeString(ref js,Sub.getDiaHour(m_iDiaPos),Sub.getDiaMinutes(m_iDiaPos)+m_sba[24]-1);
            TUWnd.setString(m_iWndDiaTime,2,js);
        }
        setFontSmall();//フォント選択
        TUWnd2.put(m_iWndDiaTime);
        setFontStandard();//フォント戻す
		return;
    }
    public void putDiaData_fill(int x, int y, int c, byte e) {
        int a;
        a=m_iDiaSizeX;
        // A narrow slot is two pixels thinner, so neighbouring narrow slots show a gap.
        if(e!=0)a-=2;//recursiveであれば、‖にする
        s_tug.setColor(c);
        s_tug.m_g.fillRect(x,y+3,a,m_iDiaSizeY-5);
        return;
    }
    public void putDiaData_plan(int f, int t) {
        int k, a;
        k=Sub.getDiaColumn();
        // Splits slot range f..t into one piece per row. With 12 columns, f=5 and t=30 gives 5-11,
        // 12-23 and 24-30.
        for(a=f/k;t/k-a>=0;++a){
            int tt,tf;
            if(a*k+k-1<t)tt=a*k+k-1;else tt=t;
            if(a*k>f)tf=a*k;else tf=f;
            putDiaData_plan_main(tf,tt);
        }
    }
    public void putDiaData_plan_main(int f, int t) {
        int y, px, cnt;
        y=getDiaY();
        px=getDiaX();
        // f and t must lie on the same row. The row offset moves y down, and both become column
        // indices.
        cnt=f/Sub.getDiaColumn();
        if(cnt>0){
            f-=cnt*Sub.getDiaColumn();
            t-=cnt*Sub.getDiaColumn();
            y+=cnt*m_iDiaSizeY;
        }
        // The fill spans every slot in the piece, minus two pixels at the right end.
        s_tug.m_g.fillRect(px+f*m_iDiaSizeX,y+1,m_iDiaSizeX*(t-f+1)-2,m_iDiaSizeY-2);
    }
    public void putDiaGraduation() {
        int i, j, x, y;
        y=TUWnd.m_iaY[m_iWndDiaM];
        x=getDiaX()-1;
        // Draws column count plus one lines, one at each slot boundary, running from the dia
        // window top to the screen bottom.
        for(i=0;i<=Sub.getDiaColumn();++i){
            j=x+m_iDiaSizeX*i;
            int minute=i*m_sba[24]%60;
            if(minute==0)s_tug.setColor(0xFFFF00);
            else if(minute==30)s_tug.setColor(0xCCCC99);
            else if(minute%10==0)s_tug.setColor(0x9999CC);
            else if(minute%5==0)s_tug.setColor(0x666699);
            else s_tug.setColor(0x0000CC);
            s_tug.m_g.drawLine(j,y,j,getHeight()-1);
        }
    }
    public void putDiaMain() {
        int i,y;
        string js=null;
        TUWnd2.put(m_iWndDiaM);
        setFontSmall();//フォント選択
        // First label line is one small-font height below the window top, centred vertically in
        // its row.
        y=(TUWnd.m_iaY[m_iWndDiaM]+getFontSizeSmall())+(m_iDiaSizeY-getFontSizeSmall())/2;
        // One hour label per row, in steps of 24 / m_sba[25]: with 8 lines the labels are 0, 3, …,
        // 21.
        for(i=0;i<24;i+=24/m_sba[25]){
            js=""+i+"時";
            s_tug.drawString(js,getFontSizeSmall()/4,y,0xFFFFFF);
            y+=m_iDiaSizeY;
		}
		setFontStandard();//フォント戻す
        // Minute lines are drawn after the labels.
        putDiaGraduation();
    }
    public void putPointDia() {
        putDiaMain();
        putDiaData(Bunki.m_sbaDia);

        // Either the point command window or the straight/branch choice window is shown, depending
        // on m_bBunkiDia.
        if(m_bBunkiDia==0) TUWnd2.put(m_iWndPointCmd);else TUWnd2.put(m_iWndBunkiDia);
    }
    public void putFormDia() {
        putDiaMain();
        putDiaData(Form.m_DD);
        // The station of platform m_iIdx fills the short station-name window and the station state
        // rows.
        putStationState(m_iWndStationNameS,Form.m_st[m_iIdx]);
        putFormState();

        //ウィンドウ表示
        TUWnd2.put(m_iWndStationNameS);
        TUWnd2.put(m_iWndForm_p);
        if(m_bFormDia==0) TUWnd2.put(m_iWndFormCmd);else TUWnd2.put(m_iWndFormDia);
    }
    public void putStation() {
        putStationState(m_iWndStationName,m_iIdx);
        TUWnd2.put(m_iWndStationName);
        TUWnd2.put(m_iWndStation_p);
        TUWnd2.put(m_iWndStationCmd);
    }
    /// <summary>
    /// Returns 1 when (y, x) lies inside the canvas, else 0.
    /// </summary>
    public byte isScreen(int y, int x) {
        byte result;
        if(y<  0          ){result=0;}
        else if(y>=getHeight() ){result=0;}
        else if(x<  0         ){result=0;}
        else if(x>=getWidth() ){result=0;}
        else                          {result=1;}
        return result;
    }
    public void putRail(int fz,int fy,int fx,int tz,int ty,int tx, int c, byte el) {
        // View mode 0 draws the thin style and mode 1 the thick style at once. Mode 2 or higher
        // only stores the end points and color and sets m_bPutRail3D.
        if(m_sba[5]<2){
            byte hs;
            if(m_sba[5]==0)hs=1;else hs=0;
            putRail2D(fy, fx, ty, tx, c, el, hs);
            putRailGrid2D(fy,fx,ty,tx);
        }else{
            m_bPutRail3D=1;
            m_iPutRailFZ=fz;
            m_iPutRailFY=fy;
            m_iPutRailFX=fx;
            m_iPutRailTZ=tz;
            m_iPutRailTY=ty;
            m_iPutRailTX=tx;
            m_iPutRailCol=c;
        }
    }
    /// <summary>
    /// Draws rail rn, then its grid marks.
    /// </summary>
    public void putRail2D(int rn,int c, byte el, byte hs) {
        putRail2D_main(rn,c,el,hs);
        putRailGrid2D(Rail.m_iFY[rn],Rail.m_iFX[rn],Rail.m_iTY[rn],Rail.m_iTX[rn]);
    }
    public void putRail2D(int fy,int fx,int ty,int tx,int c, byte el, byte hs) {
        int fy_scr,fx_scr,ty_scr,tx_scr;
        fy_scr=getPYfromRY(fy);
        fx_scr=getSXfromRX(fx);
        ty_scr=getPYfromRY(ty);
        tx_scr=getSXfromRX(tx);
        // In the thin style an electrified rail gets black 13, colored 9 and black 7 pixel lines.
        // This leaves two colored edges around a 3-pixel core line in color c.
        if(hs!=0){
            if(el!=0){
                s_tug.setColor(0);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,13.0f);
                s_tug.setColor(c);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,9.0f);
                s_tug.setColor(0);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,7.0f);
            }
            s_tug.setColor(c);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,3.0f);
        }else{
            // In the thick style the widths follow the block size within limits. Block 20 gives a
            // 13-pixel brown band, a 12-pixel rail and a 6-pixel black centre.
            if(el!=0){
                s_tug.setColor(0xAA4422);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(28,Math.Max(6,m_iBlockSize*2/3)));
            }
            s_tug.setColor(c);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(24,Math.Max(4,m_iBlockSize*3/5)));
            s_tug.setColor(0);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(12,Math.Max(3,m_iBlockSize*3/10)));
        }
    }
    public void putRail2D(int idx) {
        // A put-list record is read at offsets 0, 1, 2, 4, 5, 7 and 8 as el, speed code, block
        // index, fy, fx, ty and tx; offsets 3 and 6 are skipped.
        putRail2D_main(Rail.m_iaPutList[idx], Rail.m_iaPutList[idx+1], Rail.m_iaPutList[idx+2], Rail.m_iaPutList[idx+4], Rail.m_iaPutList[idx+5], Rail.m_iaPutList[idx+7], Rail.m_iaPutList[idx+8]);
        return;
    }
    public void putRail2D_main(int rn, int c, byte el, byte hs) {
        if(Rail.isValid(rn)==0)return;
        // Only the default white is replaced by the speed color; any other passed color is kept.
        if(m_sba[14]!=0 && c==0xFFFFFF){
            c=getRailColor(rn);
        }
        if(hs!=0){
            // In the thin style a train in the rail's block replaces the rail color outright.
            if(m_sba[12]!=0 && Rail.m_iHS[rn]>=0){
                int t=Heisoku.m_ti[Rail.m_iHS[rn]];
                if(t>=0){
                    c=Train.m_Clr[t];
                }
            }
            putRail2D(Rail.m_iFY[rn],Rail.m_iFX[rn],Rail.m_iTY[rn],Rail.m_iTX[rn],c,el,hs);
        }else{
            putRail2D(Rail.m_iFY[rn],Rail.m_iFX[rn],Rail.m_iTY[rn],Rail.m_iTX[rn],c,el,hs);
            // In the thick style the occupying train's color is drawn as a stripe over the
            // finished rail.
            if(m_sba[12]!=0 && Rail.m_iHS[rn]>=0){
                int t=Heisoku.m_ti[Rail.m_iHS[rn]];
                if(t>=0){
                    s_tug.setColor(Train.m_Clr[t]);
                    s_tug.drawLineD(getSXfromRX(Rail.m_iFX[rn]),getPYfromRY(Rail.m_iFY[rn]),getSXfromRX(Rail.m_iTX[rn]),getPYfromRY(Rail.m_iTY[rn]),Math.Max(2,m_iBlockSize*3/10));
                }
            }
        }
    }
    public void putRail2D_main(int el, int rt, int hi, int fy, int fx, int ty, int tx) {
        int fx_scr,tx_scr;
        int fy_scr,ty_scr;
        fy_scr=getPYfromRY(fy);
        fx_scr=getSXfromRX(fx);
        ty_scr=getPYfromRY(ty);
        tx_scr=getSXfromRX(tx);
        int c, data;
        // Mode 0 draws the thin look; any other mode draws the thick look.
        if(m_sba[5]==0){
            c=0xFFFFFF;
            if(m_sba[14]!=0){
                c=getRailColor_spd(rt);
            }
            if(m_sba[12]!=0 && hi>=0){
                data=Heisoku.m_ti[hi];
                if(data>=0){
                    //列車の上書き
                    c=Train.m_Clr[data];
                }
            }
            // el above zero adds the black-colored-black edging around the 7-pixel black bed.
            if(el>0){
                s_tug.setColor(0);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,7.0f+6.0f);
                s_tug.setColor(c);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,7.0f+2.0f);
                s_tug.setColor(0);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,7.0f);
            }else{
                s_tug.setColor(0);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,7.0f);
            }
            s_tug.setColor(c);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,3);
            putRailGrid2D(fy, fx, ty, tx);

        }else{
            if(el>0){
                s_tug.setColor(0xAA4422);
                s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(24,Math.Max(5,m_iBlockSize*2/3)));
            }
            c=0xFFFFFF;
            if(m_sba[14]!=0){
                c=getRailColor_spd(rt);
            }
            s_tug.setColor(c);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(20,Math.Max(3,m_iBlockSize*3/6)));
            // Centre stripe stays black (0) unless block coloring is on and a train holds block
            // hi.
            data=0;
            if(m_sba[12]!=0 && hi>=0){
                int t=Heisoku.m_ti[hi];
                if(t>=0){
                    data=Train.m_Clr[t];
                }
            }
            s_tug.setColor(data);
            s_tug.drawLineD(fx_scr,fy_scr,tx_scr,ty_scr,Math.Min(10,Math.Max(2,m_iBlockSize*3/12)));
            putRailGrid2D(fy, fx, ty, tx);
        }
    }
    public void putRailGrid2D(int fy, int fx, int ty, int tx) {
        if(m_bRailGrid==0)return;
        int c,i;
        int dy,dx,gcd,burst;
        // Steps along the rail in the smallest lattice step (dy/gcd, dx/gcd). Points whose y and x
        // are both multiples of m_swa[7] get a red double square. From (0,0) to (6,4) the step is
        // (3,2); with m_swa[7]=2, (0,0) and (6,4) are marked and (3,2) is not.
        dy=ty-fy;
        dx=tx-fx;
        gcd=TUJLib.getGCD(dy,dx);
        burst=dy/gcd;
        i=dx/gcd;
        s_tug.setColor(0xFF0000);
        int y,x;
        for(c=0;;c+=1){
            y=fy+burst*c;
            x=fx+i*c;
            if(y/m_swa[7]*m_swa[7]==y && x/m_swa[7]*m_swa[7]==x){
                int cy, cx;
                cy=getPYfromRY(y);
                cx=getSXfromRX(x);
                s_tug.m_g.drawRect(cx-2,cy-2,5,5);
                s_tug.m_g.drawRect(cx-1,cy-1,3,3);
            }
            // The loop ends only on reaching the end point exactly.
            if(y==ty && x==tx)break;
        }
    }
    public void putSignal2D(int rn) {
        int i, cry, csx, data;
        long ryxq;

        data = Rail.getSignal(rn);
        // A rail without a signal draws nothing.
        if (data == -1)return;
        ryxq = Rail.getStartRYXq(rn);
        cry = TUJLib.toInt(ryxq, 0);
        csx = TUJLib.toInt(ryxq, 1);
        // Moves from the start point 1/8 block along the rail direction, then 1/5 block to one
        // side (angle plus 270).
        i = 360 - (int)Rail.getAngle(rn);
        cry = getPYfromRY(cry) + (int)((double)FastMath.sin(i) * m_iBlockSize / 8.0);
        csx = getSXfromRX(csx) + (int)((double)FastMath.cos(i) * m_iBlockSize / 8.0);
        i = (i + 270) % 360;
        cry = cry + (int)((double)FastMath.sin(i) * m_iBlockSize / 5.0);
        csx = csx + (int)((double)FastMath.cos(i) * m_iBlockSize / 5.0);

        i = Signal.m_st[data];
        // State 0 is red, 1 yellow and 5 green; any other state keeps the color set before.
        switch (i) {
            case 0:s_tug.setColor(0xFF0000); break;
            case 1:s_tug.setColor(0xFFFF00); break;
            case 5:s_tug.setColor(0x00FF00); break;
        }
        int h;
        // Square side is 1/6 of a block, at least one pixel.
        h=Math.Max(1, m_iBlockSize / 6);
        s_tug.m_g.fillRect(csx - m_iBlockSize / 10, cry - m_iBlockSize / 10, h, h);
    }
    public void createTrainList() {
        int i;
        string[] s = null;
		s=new string[Train.m_max];
        // Each train number from 0 to m_max-1 gets a row: three digits, then dashes if not bought,
        // 未配置 if not placed, or car 0's position divided by m_swa[6]. The name, up to 32, follows.
        for (i = 0; i < Train.m_max; ++i) {
            s[i] = IntToString(i, 3, "0") + " ";
            if (Train.isNonPurchaseFromNo(i) != 0) {
                s[i] = s[i] + " --------- ";
            } else if (Train.isNonPlacementFromNo(i) != 0) {
                s[i] = s[i] + "  未配置   ";
            } else {
                int b = Train.toIndex(i);
                s[i] = s[i] + ("(" + IntToString(Train.getRX(b,0) / m_swa[6],4," ") + "," + IntToString(Train.getRY(b, 0) / m_swa[6],4, " ") + ")");
            }
            s[i] = s[i] + " " + Train.getNameFromNo(i,32);
        }

		// The list view keeps the scroll start and cursor from m_iTLStart and m_iTLPos.
		m_app.m_lvTrainList = createListView(s, m_iTLStart, m_iTLPos);
		return;
    }
    public void putTravelerPrm() {
    	J_String js=null;
        int i, di;
        if(Traveler.obj[m_iIdx].isValid()==0)return;
        di=Traveler.obj[m_iIdx].m_swDI;
        // Row 0 is the start. Rows 1-6 hold route station names until a negative index: that row
        // gets the end point and the rows after it are blanked. With two stops, rows 1-2 are
        // names, row 3 the end and rows 4-6 empty.
        for(i=0;i<7;++i){
            if(i==0){
            	Destination.getSXY(ref js, di);
                TUWnd.setString(m_iWndTravelerPrm,i,js);
                continue;
            }
            int dstsi;
            dstsi=Destination.getStationIndex(di,1,i-1);
            if(dstsi<0){
            	Destination.getEXY(ref js, di);
                TUWnd.setString(m_iWndTravelerPrm,i,js);
                // Running i to 7 here also ends the outer loop.
                for(++i;i<7;++i){
                    TUWnd.setString(m_iWndTravelerPrm,i,"");
                }
            }else{
                TUWnd.setString(m_iWndTravelerPrm,i,Station.getName(dstsi));
                continue;
            }
        }
    }
    public void putCarPrm() {
        int i;
        Car car;
        car = Car.getObj(m_iIdx);
        if(car == null)return;
        int di = car.getDI();
        // Row 0 is the start; each transfer string fills row i+1 until getTransferEXY returns
        // null, so up to row 7 is written.
        for(i=0;i < 7;++i) {
            if(i == 0) {
                J_String js=null;
				Destination.getSXY(ref js, di);
                TUWnd.setString(m_iWndCarPrm, i, js);
            }
            String data;
            data = Destination.getTransferEXY(di, i);
            if(data == null)break;
            TUWnd.setString(m_iWndCarPrm, i + 1, data);
        }
    }
    public int getMainHeight() {
    	// Canvas height less three big-font lines.
    	return getHeight() - getFontSizeBig()*3;
    }
    public void setTakeTrainInf() {
        int pi;
        // With no train selected the previous list and count stay as they are.
        if (m_iTrainIdx < 0)return;
        m_iaTakeTrain = Traveler.getTakeTrainList(m_iTrainIdx);
        m_iTakeTrainNum = 0;
        // Sums m_swNP of every traveler on the train to get the rider count.
        for (pi = m_iaTakeTrain.Length -1; pi >= 0; --pi) {
            m_iTakeTrainNum += Traveler.obj[m_iaTakeTrain[pi]].m_swNP;
        }
    }
    public long getAssets() {
    	// Sum of four money entries of m_la.
    	return m_la[4]+m_la[6]+m_la[8]+m_la[10];
    }
    public void setCursorTrain() {
        // Cursor (m_sdwa 15/16) and its copy (13/14) go to car 0. Height and the m_la positions
        // are kept in thousandths.
        m_sdwa[15] = Train.getRCY(m_iTrainIdx, 0);
        m_sdwa[16] = Train.getRCX(m_iTrainIdx, 0);
        m_sdwa[13] = m_sdwa[15];
        m_sdwa[14] = m_sdwa[16];
        m_lMCZ = Train.getRZ(m_iTrainIdx, 0) * 1000L;
        m_la[17] = m_sdwa[15] * 1000L;
        m_la[15] = m_la[17];
        m_la[18] = m_sdwa[16] * 1000L;
        m_la[16] = m_la[18];
        // Position over 10 and twice over m_swa[6], truncated to short: ry 500 with m_swa[6]=10
        // gives 500000/10/10/10 = 500.
        m_swa[4] = (short)((int)(m_la[15] / 10L / m_swa[6] / m_swa[6]));
        m_swa[5] = (short)((int)(m_la[16] / 10L / m_swa[6] / m_swa[6]));
    }
    public byte setCursorTraveler() {
        int[] ryx = null;

        int idx;
        // A merged traveler is followed to its target first, so m_iIdx can change even when 0 is
        // returned.
        idx = Traveler.getMerge(m_iIdx);
        if (idx >= 0) m_iIdx = idx;
        ryx = Traveler.getRYX(m_iIdx);
        // With no position the cursor is left as it is and 0 is returned.
        if (ryx == null) return 0;
        m_sdwa[15] = ryx[0];
        m_sdwa[16] = ryx[1];
        m_sdwa[13] = m_sdwa[15];
        m_sdwa[14] = m_sdwa[16];
        // Height comes from the map at the traveler's point, in thousandths.
        m_lMCZ = (long)(Map.getZ_RYX(ryx[0], ryx[1]) * 1000d);
        m_la[15] = m_sdwa[15] * 1000;
        m_la[16] = m_sdwa[16] * 1000;
        m_swa[4] = (short)((int)(m_la[15] / 10L / m_swa[6] / m_swa[6]));
        m_swa[5] = (short)((int)(m_la[16] / 10L / m_swa[6] / m_swa[6]));
        return 1;
    }
    public void setCursorCar() {
        int[] ryx = null;

        // Same cursor setup as for a traveler, with the car's position.
        ryx = Car.obj[m_iIdx].getRYX();
        m_sdwa[15] = ryx[0];
        m_sdwa[16] = ryx[1];
        m_sdwa[13] = m_sdwa[15];
        m_sdwa[14] = m_sdwa[16];
        m_lMCZ = (long)(Map.getZ_RYX(ryx[0], ryx[1]) * 1000.0);
        m_la[15] = m_sdwa[15] * 1000;
        m_la[16] = m_sdwa[16] * 1000;
        m_swa[4] = (short)((int)(m_la[15] / 10L / m_swa[6] / m_swa[6]));
        m_swa[5] = (short)((int)(m_la[16] / 10L / m_swa[6] / m_swa[6]));
    }
    //DiaUnit(分)に反応してダイヤは更新される
    public void renewDiaUnit() {
        // Re-applies the current unit, which also rebuilds the per-slot arrays.
        setDiaUnit(m_sba[24]);
    }
    public void setDiaUnit(int du) {
        // The unit is stored in Sub before Sub.getDiaCount() is read, so both arrays are sized
        // after the new unit is in place. Their old contents are dropped.
        m_sba[24]=(sbyte)du;
        Sub.s_sbDiaUnit=(sbyte)du;
        m_sbaDiaForm=new sbyte[Sub.getDiaCount()];
        m_sbaDiaBunki=new sbyte[Sub.getDiaCount()];
    }
    public byte createSavedata_0() {
		DataOutputStream dos=null;
		byte byRes;
		try {
	        // Creates save slot 0 holding one zero byte; returns 1 on success, 0 on any exception.
	        dos=openSavedataOutput(0);
	        dos.writeByte(0);
	        dos.close();
			byRes=1;
		} catch (Exception) {
			byRes=0;
		}
		return byRes;
    }
    public DataInputStream openSavedata_0() {
		DataInputStream dis=null;
		
		for (;;) {
			try {dis=openSavedataInput(0);} catch (IOException) {;}
			// A missing file is created and the loop opens it again; null is returned only when
			// creation fails.
			if (dis==null && createSavedata_0()==0) {
				return null;
			}
			if (dis!=null) return dis;
		}
    }
    public void loadGameProcess() {
        //初期化の呼び出し
        Train.resizeDia();
        Train.init_ary();
        Rail.init_ary();
        Form.init_ary();
        FoBuild.init_ary();
        Building.init_ary();

        Rail.renewFormRIRP();
        Traveler.renewStationWaitingRide();
        Traveler.renewTrainPassenger();
        Destination.renewBlockDestination();

        Building.renewOwner();

        Station.renewMesh();
        Crossing.setRoadCrossingAll();


        renewDiaUnit();


        m_iaUseMesh = null;


        //建物系呼び出し
        clearGroundID();
        Building.clearDL();//m_baDLクリア

        // Builds the string "1" or "0": primitive buildings are used when view mode m_sba[5] is
        // above 2.
        setPrimitiveBuilding(byte.Parse(""+(m_sba[5] > 2 ? 1 : 0)));
        int i;
        // Each valid building is added again at its map block (position divided by Map.m_bms).
        for(i=0;i<Building.size();++i){
            if(Building.isValid(i)!=0){
                addBlockP(Building.obj[i].m_my/Map.m_bms,Building.obj[i].m_mx/Map.m_bms,Building.obj[i].m_type);
            }
        }
        renewSumLv();
        // Only bit 0 of m_sba[2] survives loading.
        m_sba[2]&=1;
        m_bLoad=1;

        // A dia unit or line count of zero or less falls back to 10 minutes and 8 lines.
        if(m_sba[24]<=0)setDiaUnit(10);
        if(m_sba[25]<=0)setDiaLines(8);
        else setDiaLines(m_sba[25]);
        renewBlockSize(0);
    }
    public void renewSumLv() {
        int i;
        m_iSumHouseLv=0;
        m_iSumOfficeLv=0;
        for(i=0;i<Building.size();++i){
            if(Building.isValid(i)==0)continue;
            int t=Building.obj[i].m_type;
            // House levels count from type 28 and office levels from type 40: house type 30 adds
            // 3.
            if(isHouse(t)!=0)m_iSumHouseLv+=(t-28+1);
            if(isOffice(t)!=0)m_iSumOfficeLv+=(t-40+1);
        }
    }
    public int readDIS(FileDataInput fdi,ref J_String s) {
        int i;
        sbyte[] sba=new sbyte[4096];
        i=0;
        try{
            // The first byte caps how many bytes are read. Reading stops after a zero byte, which
            // is kept and counted, or when 4096 bytes are in the buffer. Length 5 followed by 'A',
            // 'B', 0 gives a 3-byte string and returns 3.
            for(var j=fdi.readByte();j>0;--j){
                sba[i]=fdi.readByte();
                if(sba[i++]==0)break;
                if(i>=sba.Length)break;
            }
            // After an exception s keeps its old value; the count read so far is still returned.
            s=new J_String(sba,0,i);
        }catch(Exception){}
        return i;
    }
    public int readDIS(DataInputStream dis,ref J_String s) {
        int i;
        sbyte[] buf=new sbyte[4096];
        i=0;
        try{
            // Same rules as the FileDataInput overload, for a DataInputStream.
            for(var j=dis.readByte();j>0;--j){
                buf[i]=dis.readByte();
                if(buf[i++]==0)break;
                if(i>=buf.Length)break;
            }
            s=new J_String(buf,0,i);
        }catch(Exception){}
        return i;
    }
	/// <summary>
	/// The name of station st goes to window w, its waiting people and its riders of this and the
	/// last month to m_iWndStationState.
	/// </summary>
	public void putStationState(int w, int st)
	{
		TUWnd.setString(w, 0, Station.getName(st));
		TUWnd.setString(m_iWndStationState, 1, IntToString(Station.getWaitingNum(st), 7, " ") + "人");
		TUWnd.setString(m_iWndStationState, 3, IntToString(Station.m_PTM[st], 7, " ") + "人");
		TUWnd.setString(m_iWndStationState, 5, IntToString(Station.m_PLM[st], 7, " ") + "人");
	}
	/// <summary>
	/// Platform m_iIdx: its number, its setting in the dia slot now, and the train stopping there.
	/// </summary>
	public void putFormState()
	{
		// Reads platform m_iIdx's setting in the current slot. The low five bits index the names
		// in m_iWndFormDia, and codes above 7 show nothing.
		int c = Form.m_DD[m_iIdx * Sub.getDiaCount() + Sub.getDiaIndex()] & 0x1f;
		TUWnd.setString(m_iWndFormState, 1, IntToString(Form.m_no[m_iIdx], 2, " ") + "番線");
		TUWnd.setString(m_iWndFormState, 3, (c > 7) ? "" : TUWnd.getText(m_iWndFormDia, c).m_s);
		TUWnd.setString(m_iWndFormState, 5, "");
		// Every placed, stopped train at this platform overwrites row 5, so the last one by index
		// is shown.
		for (int i = 0; i < Train.size(); i++)
			if (Train.isArrange(i) != 0 && Train.m_NF[i] == m_iIdx && Train.m_SP[i] < 0)
				TUWnd.setString(m_iWndFormState, 5, IntToString(Train.m_n[i], 3, "0") + " " + Train.getNameFromNo(Train.m_n[i], 18));
	}
	/// <summary>
	/// Train m_iTrainIdx: number and name, type and cars, state, speed, passengers, income of the
	/// day, month and business year, and its value now.
	/// </summary>
	public void putTrainPrm()
	{
		int ti = m_iTrainIdx;
		int w = m_iWndTrainPrm;
		string s;
		TUWnd.setString(w, 1, IntToString(Train.m_n[ti], 3, "0") + " " + Train.getNameFromNo(Train.m_n[ti], 18));
		TUWnd.setString(w, 3, TrainSpec.s_o[Train.m_Typ[ti]].m_sName + " " + Train.obj[ti].m_rc + "両");
		// The first match wins: not placed, stopped (negative speed), waiting at a signal at zero
		// speed, else running.
		if (Train.isArrange(ti) == 0)
			s = "未配置";
		else if (Train.m_SP[ti] < 0)
			s = Station.getName(Form.m_st[Train.m_NF[ti]]).ToString() + " 停車中";
		else if (Train.m_SP[ti] == 0 && Train.m_Signal[ti] != 0)
			s = "信号待ち";
		else
			s = "走行中";
		if (Train.isArrange(ti) != 0 && Train.isTestRun(ti) != 0)
			s = s + " 試運転";
		TUWnd.setString(w, 5, s);
		// m_SP は [um/カウント]、60 カウントで1秒
		TUWnd.setString(w, 7, IntToString((int)(((long)Math.Max(0, Train.m_SP[ti]) * 216 + 500000) / 1000000), 3, " ") + "km/h");
		// Capacity is per car, multiplied by the train's car count.
		TUWnd.setString(w, 9, IntToString(Train.getTakeP(ti), 5, " ") + "/" + TrainSpec.s_o[Train.m_Typ[ti]].m_capacity * Train.obj[ti].m_rc + "人");
		TUWnd.setString(w, 11, LongToFundString(Train.m_IncomeD[ti], 11));
		TUWnd.setString(w, 13, LongToFundString(Train.m_IncomeM[ti], 11));
		TUWnd.setString(w, 15, LongToFundString(Train.m_IncomeY[ti], 11));
		TUWnd.setString(w, 17, LongToFundString(Train.getValue(ti, getYM()), 11));
	}
	/// <summary>
	/// Makes the windows of trains, stations, platforms and the dia (boot calls it): labels in the
	/// even entries, values (written by putTrainPrm, putStationState, putFormState,
	/// putBuyTrainPrm) beside them.
	/// </summary>
	public void createTrainWnd()
	{
		int fs = getFontSize();
		int i;
		m_iWndTrainPrm = createTableWnd(new string[] { "列車", "種類", "状態", "速度", "乗客", "本日収入", "今月収入", "今期収入", "資産価値" }, fs * 9 / 2, 0, 10);
		m_iWndTrainStateC = TUWnd2.add(0, 0, 0, 0, 0xffffff);
		m_iWndStationName = TUWnd2.add(fs * 3, 0, 0, 0, 0xffffff);
		m_iWndStationNameS = TUWnd2.add(fs * 3, 0, 0, 0, 0xffffff);
		m_iWndStationState = createTableWnd(new string[] { "待ち客", "今月の乗車", "先月の乗車" }, fs * 9 / 2, 0, 10);
		m_iWndFormState = createTableWnd(new string[] { "番線", "設定", "停車中" }, fs * 9 / 2, 0, 8);
		// 番線の設定の名前と色は putDiaData の色分けと同じ順
		string[] s = { "停車", "通過", "通表", "行先", "入線", "出線", "着発", "入換" };
		int[] c = { 0x00FF00, 0xFF00FF, 0x00FFFF, 0xFFFFCC, 0xFFFF00, 0xFFAA00, 0xFF5500, 0xFF0000 };
		m_iWndFormDia = TUWnd2.add(fs * 3, getWidth() / 2, 0, 0, 0xffffff);
		for (i = 0; i < s.Length; i++) {
			TUWnd.setString(m_iWndFormDia, i, s[i]);
			TUWnd.setTextFC(m_iWndFormDia, i, c[i]);
		}
		m_iWndBunkiDia = TUWnd2.add(fs * 3, getWidth() / 2, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndBunkiDia, 0, "直進");
		TUWnd.setString(m_iWndBunkiDia, 1, "分岐");
		// ダイヤの表は画面の下半分（putDiaMain, renewBlockSize）。時刻はその上の右
		m_iWndDiaM = TUWnd2.add(getHeight() / 2, 0, 0, 0, -1);
		// The time window sits above the dia table at the right, seven font widths from the edge.
		m_iWndDiaTime = TUWnd2.add(getHeight() / 2 - fs * 3 / 2, getWidth() - fs * 7, 0, 0, 0xffffff);
		// Entry 0 (start time), entry 1 ("-") at column 5 and entry 2 (end time) at column 6 share
		// row 0, matching what putDiaData writes.
		TUWnd.getText(m_iWndDiaTime, 1).m_iCol = 5;
		TUWnd.getText(m_iWndDiaTime, 2).m_iCol = 6;
		for (i = 0; i < 3; i++)
			TUWnd.getText(m_iWndDiaTime, i).m_iRow = 0;
		// 列車の購入: 0 両数, 1〜3 色の赤緑青, 4 決定, 5 取消（checkBuyTrainPrmKey の順）。
		// 値は 4 文字目と 7 文字目の「－」「＋」のあいだ、6 は色見本、11 は値段
		s = new string[] { "両数", "赤", "緑", "青", "決定", "取消" };
		m_iWndBuyTrainPrm = TUWnd2.add(fs * 3, fs, 0, 0, 0xffffff);
		for (i = 0; i < s.Length; i++) {
			TUWnd.setString(m_iWndBuyTrainPrm, i, s[i]);
			// Labels take rows 0-3. 決定 and 取消 share row 5, with 取消 at column 6.
			TUWnd.getText(m_iWndBuyTrainPrm, i).m_iRow = (i < 4) ? i : 5;
			TUWnd.getText(m_iWndBuyTrainPrm, i).m_iCol = (i == 5) ? 6 : 0;
		}
		TUWnd.setString(m_iWndBuyTrainPrm, 6, "　　");
		TUWnd.getText(m_iWndBuyTrainPrm, 6).m_iRow = 4;
		for (i = 0; i < 4; i++) {
			// Entries 7-10 are the value fields of rows 0-3.
			TUWnd.getText(m_iWndBuyTrainPrm, 7 + i).m_iRow = i;
			TUWnd.getText(m_iWndBuyTrainPrm, 7 + i).m_iCol = 10;
		}
		TUWnd.getText(m_iWndBuyTrainPrm, 11).m_iRow = 4;
		TUWnd.getText(m_iWndBuyTrainPrm, 11).m_iCol = 6;
		// Row i has its minus sign at entry 12+2i, column 8, and its plus sign at entry 13+2i,
		// column 14.
		for (i = 0; i < 4; i++) {
			TUWnd.setString(m_iWndBuyTrainPrm, 12 + i * 2, "－");
			TUWnd.getText(m_iWndBuyTrainPrm, 12 + i * 2).m_iRow = i;
			TUWnd.getText(m_iWndBuyTrainPrm, 12 + i * 2).m_iCol = 8;
			TUWnd.setString(m_iWndBuyTrainPrm, 13 + i * 2, "＋");
			TUWnd.getText(m_iWndBuyTrainPrm, 13 + i * 2).m_iRow = i;
			TUWnd.getText(m_iWndBuyTrainPrm, 13 + i * 2).m_iCol = 14;
		}
	}
	/// <summary>
	/// Save data n is the file savedataN.bin beside the program.
	/// </summary>
	public string getSavedataPath(int n)
	{
		return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(typeof(MainCanvas).Assembly.Location), "savedata" + n + ".bin");
	}
	public DataInputStream openSavedataInput(int n)
	{
		try {
			// A System.IO.IOException, a missing file included, is rethrown as the IOException
			// type that openSavedata_0 catches.
			return new DataInputStream(new InputStream(System.IO.File.OpenRead(getSavedataPath(n))));
		} catch (System.IO.IOException) {
			throw new IOException();
		}
	}
	public DataOutputStream openSavedataOutput(int n)
	{
		// File.Create truncates an existing file of the same slot.
		return new DataOutputStream(System.IO.File.Create(getSavedataPath(n)));
	}
}
