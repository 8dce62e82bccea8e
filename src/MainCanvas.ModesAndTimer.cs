/*
 * Turns player actions and the periodic timer into changes of the map, the money and the view.
 * Map-cell type changes keep per-block point totals in step by taking off the old type's share and
 * adding the new one's. Block land-value writes move the m_la[7] total for rail and type-2 cells.
 * Cost routines leave a price in m_sqwCost, or -1 when the action cannot be done, and the build,
 * remove and erase routines then charge that price. wm_timer takes the program from boot through
 * resource loading into the running game, converts clock time into game frames for wm_timer_main,
 * and switches between the 2D, quarter and 3D views.
 */
using System;
using j2me;

internal partial class MainCanvas:CanvasEx{

public unsafe void putBalanceName(){
	{
	// m_sba[15] picks the period for the labels: 0 gives day labels, 1 gives month labels, and any
	// other value gives term labels. Texts 4, 6, 8 and 10 are label cells, which boot places in
	// column 0 on rows 2 to 5.
	if(m_sba[15]==0){
		TUWnd.setString(m_iWndFund,4,"前日利益           ");
		TUWnd.setString(m_iWndFund,6,"本日利益           ");
		TUWnd.setString(m_iWndFund,8,"本日収益           ");
		TUWnd.setString(m_iWndFund,10,"本日費用           ");
	}else if(m_sba[15]==1){
		TUWnd.setString(m_iWndFund,4,"前月利益           ");
		TUWnd.setString(m_iWndFund,6,"今月利益           ");
		TUWnd.setString(m_iWndFund,8,"今月収益           ");
		TUWnd.setString(m_iWndFund,10,"今月費用           ");
	}else{
		TUWnd.setString(m_iWndFund,4,"前期利益           ");
		TUWnd.setString(m_iWndFund,6,"今期利益           ");
		TUWnd.setString(m_iWndFund,8,"今期収益           ");
		TUWnd.setString(m_iWndFund,10,"今期費用           ");
	}
	}
}
/// <summary>
/// Replaces type f with type t in the area that starts at (my,mx) and is w rows high and v columns
/// wide. Each cell goes through the three-argument overload, so cells off the map are skipped there
/// and the block points stay correct.
/// </summary>
public unsafe void setMapTyp(int my,int mx,int w,int v,int t,int f){
	int y=my;
	while(y<my+w){
		int x=mx;
		while(x<mx+v){
			if(getMapTyp(y,x)==f){
				setMapTyp(y,x,t);
			}
			x=x+1;
		}
		y=y+1;
	}
}
/// <summary>
/// The loop runs once, and break is its only exit. A cell off the map changes nothing; otherwise
/// the old type's block points are taken off before the new type's are added.
/// </summary>
public unsafe void setMapTyp(int y,int x,int t){
	while(true){
		if(y<0||y>=m_swa[0]||x<0||x>=m_swa[1]){
			break;
		}
		int d=Map.m_aTyp[y*m_swa[1]+x];
		int by;
		by=y/Map.m_bms;
		int bx;
		bx=x/Map.m_bms;
		// This is the exact reverse of addBlockP. Old type 30 gives addHP(28-30-1 = -3), and
		// addBlockP added 30-28+1 = 3 when the type was set; type 45 gives -6 against +6, and type
		// 27 gives -5 against +5.
		if(d>=28&&d<=39){
			Block.addHP(by,bx,28-d-1);
		}
		if(d>=40&&d<=51){
			Block.addOP(by,bx,40-d-1);
		}
		if(d==27){
			Block.addOP(by,bx,-5);
		}
		Map.m_aTyp[y*m_swa[1]+x]=(sbyte)t;
		addBlockP(by,bx,t);
		Put3D.deleteObject_myx(y,x);
		break;
	}
}
public unsafe void setMapTyp(int my,int mx,int t,byte tanbo){
	while(true){
		// checkTanbo runs before the cell's type is rewritten, so any read of the cell it makes
		// returns the old type.
		if(tanbo!=0){
			checkTanbo(my,mx);
		}
		setMapTyp(my,mx,t);
		break;
	}
}
/// <summary>
/// yx holds flat (y,x) pairs, so its length must be even; an odd length reads past the end at
/// yx[i+1].
/// </summary>
public unsafe void setMapTyp(int[]yx,int t,byte tanbo){
	int i=0;
	while(i<yx.Length){
		setMapTyp(yx[i],yx[i+1],t,tanbo);
		i=i+2;
	}
}
public unsafe void setMapTyp(int[]yx,int t){
	int i=0;
	while(i<yx.Length){
		setMapTyp(yx[i],yx[i+1],t);
		i=i+2;
	}
}
/// <summary>
/// Types 28 to 39 add 1 to 12 to HP, types 40 to 51 add 1 to 12 to OP, and type 27 adds 5 to OP.
/// Any other type adds nothing, so changing between such types leaves the block totals as they
/// were.
/// </summary>
public unsafe void addBlockP(int by,int bx,int t){
	if(t>=28&&t<=39){
		Block.addHP(by,bx,t-28+1);
	}
	if(t>=40&&t<=51){
		Block.addOP(by,bx,t-40+1);
	}
	if(t==27){
		Block.addOP(by,bx,5);
	}
}
/// <summary>
/// The update reads and then writes through setMapVal_byx, so a sum below zero is dropped there and
/// the old value stays.
/// </summary>
public unsafe void addMapVal_myx(int my,int mx,int a){
	setMapVal_myx(my,mx,getMapVal_myx(my,mx)+a);
}
public unsafe void addMapVal_byx(int by,int bx,int a){
	setMapVal_byx(by,bx,getMapVal_byx(by,bx)+a);
}
/// <summary>
/// Map cells are turned into block coordinates by integer division; with Map.m_bms 4, cell (9,3)
/// falls in block (2,0).
/// </summary>
public unsafe void setMapVal_myx(int my,int mx,int v){
	setMapVal_byx(my/Map.m_bms,mx/Map.m_bms,v);
}
/// <summary>
/// Nothing changes for a block off the map or a negative value. Otherwise m_la[7] is corrected once
/// for each type-2 or train cell in the block, and only after that does Block.setLandValue store v.
/// </summary>
public unsafe void setMapVal_byx(int by,int bx,int v){
	while(true){
		if(by<0||by>=Sub.m_iBY||bx<0||bx>=Sub.m_iBX){
			break;
		}
		if(v>=0){
			int e;
			int y=by*Map.m_bms;
			while(y<by*Map.m_bms+Map.m_bms){
				int x=bx*Map.m_bms;
				while(x<bx*Map.m_bms+Map.m_bms){
					e=getMapTyp(y,x);
					if(e==2||Map.isTrain(e)!=0){
						// Example: a 4 x 4 block with three rail cells, moving from land value a
						// to b, changes m_la[7] by 3 x (getLandValue(b) - getLandValue(a)).
						m_la[7]=m_la[7]-getLandValue_byx(by,bx);
						m_la[7]=m_la[7]+getLandValue(v);
					}
					x=x+1;
				}
				y=y+1;
			}
			Block.setLandValue(by*Sub.m_iBX+bx,v);
			break;
		}
		break;
	}
}
/// <summary>
/// ORs bits into the stored value without the m_la[7] correction that setMapVal_byx makes;
/// out-of-range blocks are ignored.
/// </summary>
public unsafe void setMapValBit_byx(int by,int bx,int v){
	if(by<0||by>=Sub.m_iBY||bx<0||bx>=Sub.m_iBX){
	}else{
		Block.orLandValue(by*Sub.m_iBX+bx,v);
	}
}

/// <summary>
/// Adds key (typ&lt;&lt;24)|c to m_iaTrainClr and grows m_texTrain by one slot. The new texture
/// goes to index iL, the key's own index, so both arrays stay parallel. Example: typ 2 with c
/// 0x00FF00 gives key 0x0200FF00; c must fit in 24 bits, or its top bits merge with typ.
/// </summary>
public unsafe void createTrainClr(int typ,int c){
	{
	int i;
	TUTexture[]texTrain2=null;
	int iL=m_iaTrainClr.Length;
	m_iaTrainClr=TUJLib.arrayadd(m_iaTrainClr,(typ<<24)|c);
	texTrain2=new TUTexture[iL+1];
	i=0;
	while(i<iL){
		texTrain2[i]=m_texTrain[i];
		i=i+1;
	}
	m_texTrain=texTrain2;
	m_texTrain[iL]=TrainSpec.getTexture(typ,c);
	}
}
/// <summary>
/// Searches linearly for the key. When the key is not found, idx stops at the old length, which is
/// the index where createTrainClr puts the new entry, so m_texTrain[idx] is filled either way.
/// </summary>
public unsafe void setPrimitiveTrainClr(int typ,int c){
	int idx=0;
	while(idx<m_iaTrainClr.Length){
		if(m_iaTrainClr[idx]==((typ<<24)|c)){
			break;
		}
		idx=idx+1;
	}
	if(idx==m_iaTrainClr.Length){
		createTrainClr(typ,c);
	}
	// The last argument is 1 for view modes 3 and above (quarter view 3 and 3D) and 0 otherwise.
	TrainSpec.setTexture(typ,m_texTrain[idx],(m_sba[5]>=3)?(byte)1:(byte)0);
}

/// <summary>
/// The whole stretch is charged once at the price in m_sqwCost, and then the cells are erased from
/// the last pair back to the first.
/// </summary>
public unsafe void eraseRoad(int[]myx){
	addFund(-m_sqwCost);
	int i=myx.Length-2;
	while(i>=0){
		eraseRoad_main(myx[i],myx[i+1]);
		i=i-2;
	}
}
/// <summary>
/// The cell becomes type 3 and its road extension is erased. Each of the four neighbours that is
/// still road is passed to createRoad_main again; by and bx here are map cells, not blocks.
/// </summary>
public unsafe void eraseRoad_main(int my,int mx){
	{
	setMapTyp(my,mx,3);
	RoadExtend.erase(my,mx);
	int i=0;
	while(i<4){
		int by=my+getVY4(i);
		int bx=mx+getVX4(i);
		if(isRoad(by,bx)!=0){
			createRoad_main(by,bx);
		}
		i=i+1;
	}
	}
}
public unsafe void eraseSignal(int z,int y,int x){
	Heisoku.eraseSignalAntennaHeisoku(z,y,x);
}
public unsafe void setSignal(int z,int y,int x){
	// The fixed charge of 1000 is only made when Heisoku reports that the signal was added.
	if(Heisoku.addSignalAntennaHeisoku(z,y,x,3)!=0){
		addFund(-1000);
	}
}
/// <summary>
/// Acts only for the selected train, a stop index of zero or more, and a stop different from the
/// one already shown.
/// </summary>
public unsafe void setTrainStateC(int ti,int fo){
	{
	if(ti==m_iTrainIdx&&m_iPutTrainStC!=fo&&fo>=0){
		m_bPutTrainStC=1;
		m_iPutTrainStC=fo;
		J_String sTrainStateC_TXT=Station.getName(Form.m_st[fo]);
		TUWnd.setString(m_iWndTrainStateC,0,sTrainStateC_TXT);
		// h counts sixths of the font size above the bottom edge. h = 6 puts the window one line
		// up; on screens narrower than 18 characters, (m_sba[4]&3) = 1 gives h = 19, which is
		// about 3.2 lines up.
		int h=6;
		if(getWidth()/getFontSize()<18){
			h=h+(m_sba[4]&3)*13;
		}
		// The window is right-aligned at 2 pixels from the edge, and each byte of the name counts
		// as half the font size wide.
		TUWnd.m_iaX[m_iWndTrainStateC]=getWidth()-2-getFontSize()*sTrainStateC_TXT.getBytes().Length/2;
		TUWnd.m_iaY[m_iWndTrainStateC]=getHeight()-getFontSize()*h/6;
	}
	}
}

/// <summary>
/// Looks for a rail that runs through both the start point (m_iFY,m_iFX) and the cursor. A shared
/// rail is skipped when FoBuild already lists it, when a Bunki lies at either end, or when
/// something crosses it between the ends. The first rail that passes sets m_iCmdPrm, m_iFZ and
/// m_iNZ and the price; when none passes, the price is -1.
/// </summary>
public unsafe void renewCostForm(byte yard){
	{
	int a;
	int[]ra1=Rail.getAll_RYX(m_sdwa[13],m_sdwa[14]);
	if(ra1.Length==0){
		m_sqwCost=-1;
	}else{
		int[]ra2=Rail.getAll_RZYX(m_iFZ,m_iFY,m_iFX);
		for(a=0;a<ra1.Length;a=a+1){
			int i;
			for(i=0;i<ra2.Length;i=i+1){
				if(ra1[a]==ra2[i]){
					int z2=Rail.getZ(ra1[a],m_iFY,m_iFX),z1=Rail.getZ(ra1[a],m_sdwa[13],m_sdwa[14]);
					if(FoBuild.searchIndex_rail(ra1[a])>=0){
						continue;
					}
					if(Bunki.searchIndex(z2,m_iFY,m_iFX)>=0||Bunki.searchIndex(z1,m_sdwa[13],m_sdwa[14])>=0){
						continue;
					}
					if(Rail.getAll_CrossZYX(z2,m_iFY,m_iFX,z1,m_sdwa[13],m_sdwa[14])!=null){
						continue;
					}
					m_iCmdPrm=ra1[a];
					m_iFZ=z2;
					m_iNZ=z1;
					// The price is 100 per unit of length, and a yard is charged one hundredth of
					// that: length 7 gives 700, or 7 for a yard.
					m_sqwCost=TUJLib.getLength(m_iFZ,m_iFY,m_iFX,m_sdwa[12],m_sdwa[13],m_sdwa[14])*100;
					if(yard!=0){
						m_sqwCost=m_sqwCost/100;
					}
					return;
				}
			}
		}
		m_sqwCost=-1;
	}
	}
}
/// <summary>
/// Takes the first FoBuild entry shared by the start point and the cursor and sets a flat price of
/// 1000. The price is -1 when the two points are the same, when either lookup gives null, or when
/// nothing is shared.
/// </summary>
public unsafe void renewCostRForm(){
	{
	int a;
	if(m_sdwa[13]==m_iFY&&m_sdwa[14]==m_iFX){
		m_sqwCost=-1;
	}else{
		int[]ra1=FoBuild.getAll_RYX(m_sdwa[13],m_sdwa[14]);
		if(ra1==null){
			m_sqwCost=-1;
		}else{
			int[]ra2=FoBuild.getAll_RYX(m_iFY,m_iFX);
			for(a=0;ra2!=null&&a<ra1.Length;a=a+1){
				int i;
				for(i=0;i<ra2.Length;i=i+1){
					if(ra1[a]==ra2[i]){
						m_iCmdPrm=ra1[a];
						m_sqwCost=1000;
						m_iFZ=FoBuild.getZ(ra2[i],m_iFY,m_iFX);
						m_iNZ=FoBuild.getZ(ra1[a],m_sdwa[13],m_sdwa[14]);
						return;
					}
				}
			}
			m_sqwCost=-1;
		}
	}
	}
}

/// <summary>
/// Charges the price set by renewCostBuildProp, then sets it to 0 so it is not charged a second
/// time.
/// </summary>
public unsafe void buildProp(){
	addFund(-m_sqwCost);
	constructBuilding(m_swa[4],m_swa[5],m_iIdx,0);
	m_sqwCost=0;
}
/// <summary>
/// The price is a positive tenth of the construction cost (see renewCostRemoveProp), and addFund
/// takes it off; the cell is left as type 3.
/// </summary>
public unsafe void removeProp(){
	addFund(-m_sqwCost);
	Building.remove(m_swa[4],m_swa[5]);
	setMapTyp(m_swa[4],m_swa[5],3);
}
/// <summary>
/// The price is worked out again only after the cursor leaves (m_iNY,m_iNX). An owned building
/// costs nothing unless its cell is type 2, and a train cell costs nothing; any other cell adds its
/// land price, so a 3000 building on 500 land costs 3500.
/// </summary>
public unsafe void renewCostBuildProp(){
if(m_swa[4]==m_iNY&&m_swa[5]==m_iNX){
}else{
	m_iNY=m_swa[4];
	m_iNX=m_swa[5];
	m_sqwCost=getConstructionCost(m_iIdx);
	if(Building.isOwner(m_swa[4],m_swa[5])!=0){
		if(getMapTyp(m_swa[4],m_swa[5])!=2){
			m_sqwCost=0;
		}
	}else if(Map.isTrain(getMapTyp(m_swa[4],m_swa[5]))!=0){
		m_sqwCost=0;
	}else{
		m_sqwCost=m_sqwCost+getPrice(m_swa[4],m_swa[5]);
	}
	setWndCost(m_sqwCost);
	m_bRepaint=1;
}
}
public unsafe void renewCostRemoveProp(){
if(m_swa[4]==m_iNY&&m_swa[5]==m_iNX){
}else{
	m_iNY=m_swa[4];
	m_iNX=m_swa[5];
	// A cell that is not owned cannot be removed (-1); removing one costs a tenth of its type's
	// construction cost, so 5000 gives 500.
	if(Building.isOwner(m_swa[4],m_swa[5])==0){
		m_sqwCost=-1;
	}else{
		m_sqwCost=getConstructionCost(getMapTyp(m_swa[4],m_swa[5]))/10;
	}
	setWndCost(m_sqwCost);
	m_bRepaint=1;
}
}

/// <summary>
/// Selects entry 0 and swaps its text colour, in the same way that setWndFormDia marks a selection.
/// </summary>
public unsafe void startWndYesNo(){
	m_bYesNo=1;
	TUWnd2.m_ia2Pos[m_iWndYesNo]=0;
	m_iYesNoY=0;
	TUWnd.swapTextColor(m_iWndYesNo,0);
}

public unsafe void clearDisplayList(){
	int i;
	// Counts down through all 2401 ground display lists. It deletes only lists that are nonzero
	// and sets each slot to 0, so no list is deleted twice.
	i=2400;
	while(i>=0){
		if(m_uiaGroundP_DL[i]!=0){
			TUOGL._glDeleteLists((int)m_uiaGroundP_DL[i]);
			m_uiaGroundP_DL[i]=0;
		}
		i=i-1;
	}
	Building.clearDL();
	m_uiDrawDL=null;
	m_uiDrawDL=new uint[2401];
}
/// <summary>
/// Both 2D modes switch GL off and set m_sdwa[15] and m_sdwa[16] to the cursor cell times m_swa[6].
/// to2DH sets mode 0; to2D sets mode 1 and also moves m_sdwa[13] and m_sdwa[14] to the same place.
/// </summary>
public unsafe void to2DH(){
	m_sba[5]=0;
	Activity.s_o.setGL(false);
	m_sdwa[15]=m_swa[6]*m_swa[4];
	m_sdwa[16]=m_swa[6]*m_swa[5];
}
public unsafe void to2D(){
	m_sba[5]=1;
	Activity.s_o.setGL(false);
	m_sdwa[15]=m_swa[6]*m_swa[4];
	m_sdwa[13]=m_sdwa[15];
	m_sdwa[16]=m_swa[6]*m_swa[5];
	m_sdwa[14]=m_sdwa[16];
}
/// <summary>
/// Does something only when the requested state differs from m_bBuNorNow. The ground IDs and
/// display lists are then cleared together with the building primitives.
/// </summary>
public unsafe void setNormal(byte nor){
	if(nor==0){
		if(m_bBuNorNow!=0){
			setPrimitiveBuilding(0);
			clearGroundID();
			clearDisplayList();
		}
	}else if(m_bBuNorNow==0){
		setPrimitiveBuilding(1);
		clearGroundID();
		clearDisplayList();
	}
}
public unsafe void toQV2(){
	// Polls every millisecond until m_bPaint is clear, so the GL state does not change while a
	// paint is running; this happens before every switch into a GL mode.
	while(m_bPaint!=0){
		try{
			Module1.Sleep(1);
		}catch(Exception e){
		}
	}
	setNormal(0);
	m_sba[5]=2;
	// Snaps the angle to the middle of its 45-degree sector: 100 gives 2 x 45 + 22 = 112, and 400
	// gives (8 % 8) x 45 + 22 = 22.
	m_swa[3]=(short)((m_swa[3]/45%8)*45+22);
	m_iVA=15000;
	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);
	Activity.s_o.setGL(true);
}
public unsafe void toQV3(){
	while(m_bPaint!=0){
		try{
			Module1.Sleep(1);
		}catch(Exception e){
		}
	}
	m_sba[5]=3;
	m_iVA=15000;
	setNormal(1);
	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);
	Activity.s_o.setGL(true);
}
public unsafe void to3D(){
	while(m_bPaint!=0){
		try{
			Module1.Sleep(1);
		}catch(Exception e){
		}
	}
	m_sba[5]=4;
	// Enlarges the view value by a third each time this runs; 15000 becomes 20000.
	m_iVA=m_iVA*4/3;
	setNormal(1);
	if(m_bBuNorNow==0){
		setPrimitiveBuilding(1);
	}
	Module1.wglMakeCurrent(Activity.s_gl.m_hDC,Module1.g_hRC);
	Activity.s_o.setGL(true);
}

/// <summary>
/// A type of 0 is treated as 1. m_iVR gives 0 for type 1 and 180 for type 2; the fixed camera
/// values are set after to3D, so they replace its m_iVA.
/// </summary>
public unsafe void startTrainView(int typ){
	if(typ==0){
		typ=1;
	}
	m_bTrainLock=1;
	m_iTrainView=typ;
	m_sba[5]=(sbyte)(m_sba[5]|8);
	to3D();
	m_iVA=9000;
	m_iVV=27;
	m_iVH=0;
	m_iVR=(typ-1)*180;
}
public unsafe void startTravelerView(){
	m_bTravelerLock=1;
	m_bTravelerView=1;
	m_sba[5]=(sbyte)(m_sba[5]|8);
	to3D();
	m_iVA=9000;
	m_iVV=12;
	m_iVH=0;
	m_iVR=0;
}

public unsafe void startCarView(){
	m_bCarLock=1;
	m_bCarView=1;
	m_sba[5]=(sbyte)(m_sba[5]|8);
	to3D();
	m_iVA=9000;
	m_iVV=14;
	m_iVH=0;
	m_iVR=0;
}

/// <summary>
/// When a follow view is on, a press ends it; the train view only turns negative, which keeps its
/// type. With no view on in mode 4, a set lock restarts its view, and -m_iTrainView gives back the
/// type. In every other case the mode moves 0 to 1 to 2 to 3 to 4, and 4 or any other value returns
/// to 0.
/// </summary>
public unsafe void change3D(){
	while(true){
		if(m_iTrainView>0){
			m_iTrainView=-m_iTrainView;
			break;
		}else if(m_bTravelerView!=0){
			m_bTravelerView=0;
			break;
		}else if(m_bCarView!=0){
			m_bCarView=0;
			break;
		}else{
			if(m_bTrainLock!=0&&m_sba[5]==4){
				startTrainView(-m_iTrainView);
				m_bRepaint=1;
				return;
			}else if(m_bTravelerLock!=0&&m_sba[5]==4){
				startTravelerView();
				m_bRepaint=1;
				return;
			}else if(m_bCarLock!=0&&m_sba[5]==4){
				startCarView();
				m_bRepaint=1;
				return;
			}
			break;
		}
		break;
	}
	if(m_sba[5]==0){
		to2D();
	}else if(m_sba[5]==1){
		toQV2();
	}else if(m_sba[5]==2){
		toQV3();
	}else if(m_sba[5]==3){
		to3D();
	}else{
		to2DH();
	}
	m_bRepaint=1;
}

/// <summary>
/// Gives the rails that getAll_StartEnd finds both at the start point and at the cursor. The result
/// is empty when either lookup is null, and a rail listed twice at the cursor is added twice.
/// </summary>
public unsafe int[]getAllRail_FR(){
	{
	int fr,sr;
	int[]ral1=null,ral2=null;
	int[]common=null;
	ral1=Rail.getAll_StartEnd(m_iFY,m_iFX);
	ral2=Rail.getAll_StartEnd(m_sdwa[13],m_sdwa[14]);
	common=new int[0];
	if(ral1!=null&&ral2!=null){
		for(fr=0;fr<ral1.Length;fr=fr+1){
			int r1=ral1[fr];
			for(sr=0;sr<ral2.Length;sr=sr+1){
				if(r1==ral2[sr]){
					common=TUJLib.arrayadd(common,r1);
				}
			}
		}
	}
	return common;
	}
}
/// <summary>
/// For each rail at (y,x), adds its id followed by what Rail.getCrossM gives for it there. No rails
/// gives an empty array, never null.
/// </summary>
public int[]getRailListM(int y,int x,byte be){
	{
	int[]rt;
	int i;
	int[]ram=null;
	rt=null;
	ram=Rail.getAllM(y,x,be);
	int len=0;
	if(ram!=null){
		len=ram.Length;
	}
	rt=new int[0];
	for(i=0;i<len;i=i+1){
		rt=TUJLib.arrayadd(rt,ram[i]);
		rt=TUJLib.arrayadd(rt,Rail.getCrossM(ram[i],y,x));
	}
	return rt;
	}
}
public int[]getRailListM(byte be){
	return getRailListM(m_swa[4],m_swa[5],be);
}
/// <summary>
/// With re set, visits every cell of the rectangle from the start point to the cursor, moving one
/// step at a time towards the cursor along each axis. For example, (3,5) to (1,5) visits rows 3, 2
/// and 1; the joined lists then go through TUJLib.eraseRepeatN.
/// </summary>
public unsafe int[]getRailListM(byte be,byte re){
	int x,y;
	int[]rt=null;
	if(re==0){
		return getRailListM(be);
	}
	y=m_iFY;
	while(true){
		x=m_iFX;
		while(true){
			rt=TUJLib.arrayadd(rt,getRailListM(y,x,be));
			if(x==m_swa[5]){
				break;
			}
			x=x+getSign(m_swa[5]-m_iFX);
		}
		if(y==m_swa[4]){
			break;
		}
		y=y+getSign(m_swa[4]-m_iFY);
	}
	return TUJLib.eraseRepeatN(rt,5);
}
public int[]getRailListR(int fy,int fx,int ty,int tx,byte be){
	return getRailListR_main(Rail.getAllR(fy,fx,ty,tx,be));
}
public int[]getRailListR(int y,int x,byte be){
	return getRailListR_main(Rail.getAllR(y,x,be));
}
public int[]getRailListR(byte be){
	return getRailListR(m_sdwa[13],m_sdwa[14],be);
}
public unsafe int[]getRailListRA(byte be){
	return getRailListR(m_iFY,m_iFX,m_sdwa[13],m_sdwa[14],be);
}
/// <summary>
/// Five ints per rail: the id, the from y and x, then the to y and x. Null input gives null, while
/// getRailListM gives an empty array.
/// </summary>
public unsafe int[]getRailListR_main(int[]ra){
	int i;
	int[]rt=null;
	if(ra==null){
		return null;
	}
	rt=new int[0];
	for(i=0;i<ra.Length;i=i+1){
		rt=TUJLib.arrayadd(rt,ra[i]);
		rt=TUJLib.arrayadd(rt,Rail.m_iFY[ra[i]]);
		rt=TUJLib.arrayadd(rt,Rail.m_iFX[ra[i]]);
		rt=TUJLib.arrayadd(rt,Rail.m_iTY[ra[i]]);
		rt=TUJLib.arrayadd(rt,Rail.m_iTX[ra[i]]);
	}
	return rt;
}

public unsafe void setArrowPoint(){
	int[]ra;
	int b,c;
	m_sdwa[13]=Bunki.m_y[m_iIdx];
	m_sdwa[14]=Bunki.m_x[m_iIdx];
	// Uses the first of ra[1] and ra[2] that has a connection on side 1, and ra[0] when neither
	// has one. The branch selected in m_iWndBunkiDia (the low bit of its position) then picks the
	// connection whose vector becomes the arrow.
	ra=Rail.searchRailEnd(Bunki.m_z[m_iIdx],m_sdwa[13],m_sdwa[14]);
	if(Rail.getConnect(ra[1],1)>=0){
		b=1;
	}else if(Rail.getConnect(ra[2],1)>=0){
		b=2;
	}else{
		b=0;
	}
	c=Rail.getConnect(ra[b],TUWnd2.m_ia2Pos[m_iWndBunkiDia]&1);
	m_iArrowY=Rail.getVectorY(c);
	m_iArrowX=Rail.getVectorX(c);
	m_iArrowR=-1;
}
public unsafe void execChoiceWnd(int n){
	// Entries are stored as pairs (type + 1, index). Types 0 to 5 open the train, platform,
	// station, branch point, traveler and car commands, and each of them turns off m_bCursorM; any
	// other type does nothing.
	int y=m_iaChoiceWnd[n<<1];
	int x=m_iaChoiceWnd[(n<<1)|1];
	int typ=y-1;
	switch(typ){
	case 0:
		m_iTrainIdx=x;
		m_iaTrainPassenger=null;
		m_bTrainCmd=1;
		m_bCursorM=0;
		putTrainPrm();
		break;
	case 1:
		m_iIdx=x;
		renewDiaPos();
		setWndFormDia();
		m_bFormCmd=1;
		m_bCursorM=0;
		m_iDiaPF=-1;
		m_iDiaPS=1;
		m_bDiaC=0;
		m_iWndForm_p=m_iWndFormState;
		break;
	case 2:
		m_iIdx=x;
		m_bStation=1;
		m_bCursorM=0;
		m_iWndStation_p=m_iWndStationWait;
		TUWnd2.startCmd(m_iWndStationCmd);
		break;
	case 3:
		m_iIdx=x;
		renewDiaPos();
		setWndBunkiDia();
		m_bBunkiCmd=1;
		m_bCursorM=0;
		m_iDiaPF=-1;
		m_iDiaPS=1;
		m_bDiaC=0;
		break;
	case 4:
		m_iIdx=x;
		m_bTravelerCmd=1;
		m_bCursorM=0;
		putTravelerPrm();
		break;
	case 5:
		m_iIdx=x;
		m_bCarCmd=1;
		m_bCursorM=0;
		putCarPrm();
		break;
	}
}

public int getFuncLines(){
	int rt;
	// Screens taller than 4:3 get two rows of function buttons. The 12 buttons are shared out over
	// the rows, so a 480-pixel-wide screen with two rows gets 6 buttons of 80 pixels per row.
	if(getHeight()*4>getWidth()*3){
		rt=2;
	}else{
		rt=1;
	}
	return rt;
}
public int getFuncHeight(){
	int rt=m_fontS.getHeight()*3/2;
	return rt;
}
public int getFuncWidth(){
	int rt=getWidth()/(12/getFuncLines());
	return rt;
}
public int getFuncY(){
	int rt=getHeight()-getFuncHeight()*getFuncLines();
	return rt;
}

/// <summary>
/// The font is set up again first, because the window layout and the button sizes are based on the
/// font size. Row i covers buttons i*w to i*w+w-1, and rows stack upward from getFuncY.
/// </summary>
public unsafe void wm_size(){
	{
	int i;
	initFont();
	TUWnd2._wm_size(getHeight(),getWidth(),getFontSize());
	int iLines=getFuncLines();
	int w=12/iLines;
	for(i=0;i<iLines;i=i+1){
		TUBtnMgr.setWidth(i*w,getFuncWidth(),w);
		TUBtnMgr.setX(i*w,0,w,getFuncWidth());
		TUBtnMgr.setY(i*w,getFuncY()+getFuncHeight()*i,w);
	}
	TUBtnMgr.setHeight(0,getFuncHeight(),12);
	if(m_bTrain!=0){
		createTrainList();
		m_bRepaint=1;
	}
	}
}
/// <summary>
/// Gives the next bit that is set in the 8-bit direction mask d after v, going round from 7 back to
/// 0. Example: with d having bits 2 and 5 set and v = 5, the steps are 6, 7, 0, 1, 2, and the
/// result is 2. If v is the only bit set, v comes back after eight steps; if none of bits 0 to 7 is
/// set, the loop never ends.
/// </summary>
public int nextVector(int d,int v){
	int rt;
	while(true){
		v=v+1;
		if(v==8){
			v=0;
		}
		if((1<<v&d)!=0){
			break;
		}
	}
	rt=v;
	return rt;
}
/// <summary>
/// State 18 makes the next wm_timer_main seed and create the map and then call startGame.
/// </summary>
public unsafe void startScenario(int st){
	m_sba[6]=(sbyte)st;
	m_iState=18;
	TUWnd2.endCmd(m_iWndTitleHajime);
	setMeshSize(100);
	setMapSize(256,256);
	setDiaUnit(10);
	m_bLoad=0;
	m_bRepaint=1;
}
public unsafe void createChoiceWnd(int y,int x){
	m_iaChoiceWnd=null;
	if(m_iWndChoice!=0){
		TUWnd2.erase(m_iWndChoice);
	}
	m_iWndChoice=TUWnd2.add(y,x,0x200C,0x200C,0);
	TUWnd2.m_iaF[m_iWndChoice]=0xffffff;
}
public unsafe void callNextFrame(int cnt){
	// The frame count is scaled by Sub.pow_2f of the speed setting m_sba[3] minus 1, and the
	// result is truncated to an int.
	nextFrame((int)(cnt*Sub.pow_2f(m_sba[3]-1)),0);
}
public unsafe void setDiaLines(int v){
	m_sba[25]=(sbyte)v;
	Sub.s_sbDiaLines=(sbyte)v;
	renewBlockSize(0);
}

/// <summary>
/// m_vWnd is a stack of command windows. startCmdWnd pushes one, endCmdWnd ends and pops the top
/// one, so the two calls must come in pairs.
/// </summary>
public unsafe void endCmdWnd(){
	TUWnd2.endCmd(m_vWnd.last());
	m_vWnd.pop();
	m_bRepaint=1;
}
public unsafe void startCmdWnd(int w){
	TUWnd2.startCmd(w);
	m_vWnd.push(w);
	m_bRepaint=1;
}
public unsafe ListViewEx createListView(string[]sa,int start,int pos){
	ListViewEx rt=m_app.createListView(sa,getDJFont(),start,pos);
	return rt;
}
public unsafe void terminate(){
	m_app.terminate();
}
public override unsafe int wm_timer(){
	int rt;
	while(true){
		if(m_sba[5]>1&&m_iPut3DCreate>0&&m_bWaitingPaint==0){
			// The batch size is m_iPut3DCreate - 64 held between 1 and 16: 70 gives 6, 200 gives
			// 16, and 10 gives 1.
			Put3D.create(Math.Max(1,Math.Min(16,m_iPut3DCreate-64)));
			m_bRepaint=1;
		}
		int wait=50;
		// IME state 1 waits until key 4 is released and then opens the IME with m_sIME. While
		// state 2 lasts, each tick does nothing else.
		if(m_b2IME==1){
			scanKey(1);
			if(CanvasEx.m_sbaKey[4]==0){
				m_b2IME=2;
				J_String text=new J_String(m_sIME);
				imeOn(text,0,1);
			}
			rt=wait;
			break;
		}else if(m_b2IME==2){
			rt=wait;
			break;
		}
		// Until boot succeeds, state 0 is tried again on every tick. State 1 keeps painting and
		// loading resources until loadResource reports that it is done.
		if(0==m_iState){
			try{
				if(boot()!=0){
					m_iState=1;
				}
				rt=wait;
			}catch(IOException e){
				terminate();
				rt=wait;
			}
			break;
		}
		if(2>m_iState){
			if(m_bRepaint!=0){
				m_bRepaint=0;
				callPaint();
			}
			if(1==m_iState){
				if(loadResource()!=0){
					m_iState=2;
					m_bRepaint=1;
				}
			}
			rt=wait;
			break;
		}
		// Setting the key to 2 stops the same press from being handled twice.
		if(1==CanvasEx.m_sbaKey[9]){
			CanvasEx.m_sbaKey[9]=2;
			if(wm_destroy()!=0){
				terminate();
			}
		}
		if(m_bRenewPutArea!=0){
			if(renewPutArea()==0){
				rt=wait;
				break;
			}
		}
		if(m_bWaitingPaint!=0){
			rt=wait;
			break;
		}
		if(m_b3DView!=0){
			if(TUBase.m_iMouseL==-1){
				TUBase.m_iMouseL=0;
				// Left-click release: the block under the cursor selects an entry of m_swa3DView,
				// and 0 there gives -1.
				m_i3DView=m_swa3DView[(m_sdwa[13]/m_swa[6])*Map.m_mx+(m_sdwa[14]/m_swa[6])]-1;
			}
			if(TUBase.m_iMouseL==1){
				TUBase.m_iMouseL=2;
			}
			if(TUBase.m_iMouseR==-1){
				TUBase.m_iMouseR=0;
				if(m_sba[5]==3){
					m_sba[5]=4;
					m_bCursorMap=0;
				}else{
					m_sba[5]=3;
					m_swa[3]=247;
					m_bCursorMap=1;
				}
			}
			// VK_SHIFT's high bit means Shift is down, and then the wheel is left unused. Each
			// notch changes the block size by m_swa[2]/8+1, which is 4 at the default size of 24.
			while(m_iMouseWheel>0&&!((Module1.GetKeyState(16)&0x8000)!=0)){
				m_iMouseWheel=m_iMouseWheel-1;
				renewBlockSize(-(m_swa[2]/8+1));
				m_bRepaint=1;
			}
			while(m_iMouseWheel<0&&!((Module1.GetKeyState(16)&0x8000)!=0)){
				m_iMouseWheel=m_iMouseWheel+1;
				renewBlockSize(m_swa[2]/8+1);
				m_bRepaint=1;
			}
		}
		// While the flag is still set, only the 16 ms wait is returned. wm_timer_main clears it at
		// the end of its tick.
		if(0!=m_bWM_TIMER){
			rt=16;
		}else{
			int iTaTS=0,iF=0;
			int iTMS=getFrameTMS();
			// Times are counted in thirds of a millisecond, so the 3000 cap allows at most one
			// second per tick, and millisec becomes real milliseconds. m_iWaitPassenger takes the
			// amount before the cap.
			iTaTS=(int)(getTMSFrame(iTMS)-getTMSFrame(m_iFrame));
			if(0==iTaTS){
				rt=wait;
				break;
			}
			iF=getCountFrame(iTMS-m_iFrame);
			m_iFrame=iTMS;
			m_bWM_TIMER=1;
			m_iWaitPassenger=m_iWaitPassenger-iTaTS;
			if(3000<iTaTS){
				iTaTS=3000;
			}
			int millisec=iTaTS/3;
			if(0<m_iMsgWait){
				m_iMsgWait=m_iMsgWait-millisec;
				if(0>=m_iMsgWait){
					m_iMsgWait=0;
					m_bRepaint=1;
				}
			}
			// At the top speed the wait ends at once. When it reaches zero, a visible account
			// display is hidden; a hidden one is shown for 20000 ms.
			if(0<m_iAccountWait){
				m_iAccountWait=m_iAccountWait-millisec;
				if(m_sba[3]==getMaxSpeed()){
					m_iAccountWait=0;
				}
				if(0>=m_iAccountWait){
					if(m_bAccount!=0){
						m_bAccount=0;
						m_bCStatus=0;
					}else{
						m_bAccount=1;
						m_iAccountWait=20000;
					}
					m_bRepaint=1;
				}
			}
			rt=wm_timer_main(millisec,iF);
		}
		break;
	}
	return rt;
}

public unsafe void extendMap(int w,int v){
	// The blocks keep what is saved of them (Block.m_sbC, m_swC, m_swLVC) at the same (by,bx);
	// their index by*Sub.m_iBX+bx changes with the width. The rest is made again by
	// loadGameProcess, which the caller runs after extending or merging.
	int ox=Sub.m_iBX;
	sbyte[] c=Block.m_sbC;
	short[] c2=Block.m_swC,lv=Block.m_swLVC;
	Map.extend(w,v);
	m_swa[0]=(short)Map.m_my;
	Sub.s_iMY=m_swa[0];
	m_swa[1]=(short)Map.m_mx;
	Sub.s_iMX=m_swa[1];
	Sub.init(m_swa[0],m_swa[1],m_swa[6],m_sba[17]);
	Block.init(Sub.m_iBY*Sub.m_iBX);
	// Copies every old block to the same (by,bx) under the new width. With an old width of 4 and a
	// new width of 6, old index 5 (row 1, column 1) moves to index 7.
	for(int i=0;i<lv.Length;i++){
		int j=i/ox*Sub.m_iBX+i%ox;
		Block.m_sbC[j]=c[i];
		Block.m_swC[j]=c2[i];
		Block.m_swLVC[j]=lv[i];
	}
	RoadCross.init();
}
public unsafe int getNextWait(){
{
	int wait;
	// Gives the time in thirds of a millisecond until the next frame starts; wm_timer_main divides
	// it by 3 to get milliseconds.
	long t3=Module1.timeGetTime()*3L;
	int f=getFrameTMS(t3)+1;
	wait=(int)(getTMSFrame(f)-t3);
	return wait;
}
}
public unsafe int getFrameTMS(long tms){
	// m_sba[22] is frames per second. One second is tms 3000, and at the default of 30 that gives
	// 3000 x 30 / 3000 = 30 frames.
	int rt=(int)((tms*m_sba[22])/3000);
	return rt;
}
public unsafe int getFrameTMS(){
	int rt=getFrameTMS(Module1.timeGetTime()*3L);
	return rt;
}
	/// <summary>
	/// Sets the defaults, makes the windows and shows the title menu. Returns 0 while the canvas
	/// has no size yet.
	/// </summary>
	public byte boot()
	{
		// initFont returns 0 while the canvas has no size. wm_timer then stays in state 0 and
		// calls boot again on the next tick.
		if (initFont() == 0)
			return 0;
		m_sba[3] = 9;
		m_sba[4] = 1;
		m_sba[17] = 5;
		m_sba[19] = 1;
		m_sba[22] = 30;
		m_sba[23] = 1;
		m_sba[25] = 8;
		Sub.s_sbDiaLines = 8;
		m_swa[2] = 24;
		loadStat();
		m_iFY = -1;
		m_iRailSpd = 9;
		// The 3D bookkeeping of the 49 x 49 draw blocks, which map changes clear.
		m_iaDraw = new int[2401];
		m_graDraw = new Group[2401];
		m_iaGroundID = new int[2401];
		m_uiaGroundP_DL = new uint[2401];
		m_baGroundP_DL = new byte[2401];
		m_uiDrawDL = new uint[2401];
		m_praGroundP = new Primitive[2401];
		m_praGroundN = new Primitive[2401];
		// Every one of the 2401 draw blocks gets its own pair of ground primitives.
		for (int i = 0; i < 2401; i++) {
			m_praGroundP[i] = new Primitive(4, 2048, 64);
			m_praGroundN[i] = new Primitive(4, 2560, 64);
		}
		clearGroundID();
		m_iWndCoordinateM = TUWnd2.add(0, 0, 0, 0, -1);
		m_iWndDate = TUWnd2.add(0, 0, 0, 0, -1);
		m_iWndTime = TUWnd2.add(getFontSize() * 5 / 4, 0, 0, 0, -1);
		m_iWndMsg = TUWnd2.add(getFontSize() * 3, 0, 0, 0, 0xffffff);
		m_iWndFund = TUWnd2.add(0, 0, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndFund, 0, "資金");
		TUWnd.setString(m_iWndFund, 2, "資本比率");
		putBalanceName();
		m_iWndCoordinateR = TUWnd2.add(0, 0, 0, 0, -1);
		m_iWndCoordinateH = TUWnd2.add(0, 0, 0, 0, -1);
		m_iWndAssets = createTableWnd(new string[] { "資産", "資金", "今期収益", "今期費用", "今期利益", "資本比率" }, getHeight() / 4, getWidth() / 4, 18);
		m_iWndAccount = createTableWnd(new string[] { "運行費", "維持・償却・利息", "車両", "駅", "土地", "線路" }, getHeight() / 4, getWidth() / 4, 18);
		m_iWndCost = TUWnd2.add(0, 0, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndCost, 0, "費用");
		// The fund window lays out its twelve texts two per row: even texts are labels in column 0
		// and odd texts are values in column 8. Texts 4 to 11 are the balance rows that
		// putBalanceName labels.
		for (int i = 0; i < 12; i++) {
			TUWnd.getText(m_iWndFund, i).m_iRow = i / 2;
			TUWnd.getText(m_iWndFund, i).m_iCol = i % 2 * 8;
		}
		TUWnd.getText(m_iWndCost, 1).m_iRow = 0;
		TUWnd.getText(m_iWndCost, 1).m_iCol = 8;
		setFund();
		m_iWndTitleMenu = TUWnd2.add(getHeight() / 3, getWidth() / 3, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndTitleMenu, 0, "はじめから");
		m_iWndTitleHajime = TUWnd2.add(getHeight() / 3 + getFontSize(), getWidth() / 3 + getFontSize() * 2, 0, 0, 0xffffff);
		TUWnd.setString(m_iWndTitleHajime, 0, "シナリオ");
		TUWnd.setString(m_iWndTitleHajime, 1, "自由に作る");
		TUWnd.setString(m_iWndTitleHajime, 2, "更地から");
		createTrainWnd();
		createCmdWnd();
		createPeopleWnd();
		// wm_size runs only after all the windows exist, because it lays them out and places the
		// function buttons.
		wm_size();
		startCmdWnd(m_iWndTitleMenu);
		return 1;
	}
	/// <summary>
	/// Keeps the settings; the program may then end.
	/// </summary>
	public byte wm_destroy()
	{
		saveStat();
		return 1;
	}
	/// <summary>
	/// One tick of the running screen: keys, then the work of the state. millisec -1 only handles
	/// the keys already set (a click on the function buttons).
	/// </summary>
	public int wm_timer_main(int millisec, int iF)
	{
		// An open train list or buy-train list view is closed at the start of each tick.
		if (m_bTrain != 0 || m_bBuyTrain != 0)
			closeListView();
		if (millisec >= 0)
			scanKey(millisec);
		if (m_iState == 2)
			checkTitleKey();
		if (m_iState == 18) {
			// Each new game gets its own map: the generator is seeded from the clock.
			RND_type = (int)(Module1.timeGetTime() % 4096);
			createMap(Sub.m_iBY, Sub.m_iBX);
			startGame();
		} else if (m_iState == 21) {
			// State 21 is the running game; iF frames are only advanced when clock time actually
			// moved forward.
			checkFunctionKey(millisec);
			checkCmdKey(millisec);
			if (iF > 0)
				callNextFrame(iF);
		}
		if (m_bRepaint != 0)
			prePaint();
		// A press counts its held time up from 1; a release (-1) is seen for one tick.
		if (TUBase.m_iMouseL == -1) {
			TUBase.m_iMouseL = 0;
			m_bMouseClick = 0;
		} else if (TUBase.m_iMouseL > 0) {
			// Max(1, millisec) keeps the held time growing even in a tick that only handles keys
			// (millisec -1).
			TUBase.m_iMouseL = TUBase.m_iMouseL + Math.Max(1, millisec);
		}
		if (TUBase.m_iMouseR == 1)
			TUBase.m_iMouseR = 2;
		m_bMouseMove = 0;
		m_bWM_TIMER = 0;
		// getNextWait is in thirds of a millisecond, so dividing by 3 gives the wait in
		// milliseconds.
		return getNextWait() / 3;
	}
	/// <summary>
	/// A window at (y, x) of labels, each with its value beside it in column col (texts 2i and 2i+1).
	/// </summary>
	public int createTableWnd(string[] sa, int y, int x, int col)
	{
		int w = TUWnd2.add(y, x, 0, 0, 0xffffff);
		// Example: six labels give texts 0 to 11 on rows 0 to 5, with odd texts in column col
		// holding the values.
		for (int i = 0; i < sa.Length; i++) {
			TUWnd.setString(w, i * 2, sa[i]);
			TUWnd.getText(w, i * 2).m_iRow = i;
			TUWnd.getText(w, i * 2 + 1).m_iRow = i;
			TUWnd.getText(w, i * 2 + 1).m_iCol = col;
		}
		return w;
	}
	/// <summary>
	/// The generated map becomes the running game, seen in the 2D view around the cursor that
	/// createMapMain put at the town centre.
	/// </summary>
	public void startGame()
	{
		to2D();
		m_bCursorM = 1;
		m_iState = 21;
		putDT();
		renewWndFundY();
		renewBlockSize(0);
		m_bRenewPutArea = 1;
		m_bRepaint = 1;
	}
	/// <summary>
	/// The title menu: its first entry opens m_iWndTitleHajime, whose entries start a game; ESC on
	/// the menu ends the program.
	/// </summary>
	public void checkTitleKey()
	{
		// checkWndKey gives the entry chosen, starting at 1, or a negative value for ESC.
		int w = m_vWnd.last();
		int c = checkWndKey(w);
		if (w == m_iWndTitleMenu) {
			if (c == 1)
				startCmdWnd(m_iWndTitleHajime);
			else if (c < 0 && wm_destroy() != 0)
				terminate();
		} else if (c > 0) {
			// The first entry starts scenario 1, and the other entries start 0. startScenario has
			// already ended m_iWndTitleHajime, so it is only popped here, and endCmdWnd then ends
			// and pops the title menu below it.
			startScenario(c == 1 ? 1 : 0);
			m_vWnd.pop();
			endCmdWnd();
		} else if (c < 0) {
			endCmdWnd();
		}
	}
	public void setWndCost(long l)
	{
		TUWnd.setString(m_iWndCost, 1, LongToFundString(l, 11));
	}
	/// <summary>
	/// Selects in m_iWndFormDia the setting that platform m_iIdx has in dia slot m_iDiaPos (call it
	/// after startCmd, which selects the first entry).
	/// </summary>
	public void setWndFormDia()
	{
		// Each platform has a row of getDiaCount dia slots, and the low 5 bits of a slot hold its
		// setting. Settings above 7 select entry 0.
		int c = Form.m_DD[m_iIdx * Sub.getDiaCount() + m_iDiaPos] & 0x1f;
		// The colour swap is taken off the old entry and put on the new one only while the window
		// is in command mode, so exactly one entry stays marked.
		if (TUWnd2.isCmd(m_iWndFormDia) != 0)
			TUWnd.swapTextColor(m_iWndFormDia, TUWnd2.m_ia2Pos[m_iWndFormDia]);
		TUWnd2.m_ia2Pos[m_iWndFormDia] = (c > 7) ? 0 : c;
		if (TUWnd2.isCmd(m_iWndFormDia) != 0)
			TUWnd.swapTextColor(m_iWndFormDia, TUWnd2.m_ia2Pos[m_iWndFormDia]);
	}
	/// <summary>
	/// Selects in m_iWndBunkiDia the branch that point m_iIdx takes in dia slot m_iDiaPos.
	/// </summary>
	public void setWndBunkiDia()
	{
		// Only the low bit is kept, so the selection is always entry 0 or entry 1.
		int c = Bunki.m_sbaDia[m_iIdx * Sub.getDiaCount() + m_iDiaPos] & 1;
		if (TUWnd2.isCmd(m_iWndBunkiDia) != 0)
			TUWnd.swapTextColor(m_iWndBunkiDia, TUWnd2.m_ia2Pos[m_iWndBunkiDia]);
		TUWnd2.m_ia2Pos[m_iWndBunkiDia] = c;
		if (TUWnd2.isCmd(m_iWndBunkiDia) != 0)
			TUWnd.swapTextColor(m_iWndBunkiDia, c);
	}
}
