partial class Put3D{

/// <summary>
/// Block caches for block sizes 1, 2, 4 and 8, with 32×32, 16×16, 8×8 and 4×4 slots. getIndex wraps
/// block coordinates modulo the side length, so each array is a window whose slots are reused as
/// the view moves.
/// </summary>
public static Put3D[] obj, ob2, ob4, ob8;
public static byte s_bNormal;
public static Graphics3D s_g3;
public static TUTexture s_tex;
public static int[] s_exclusion;
/// <summary>
/// s_iBlockSize is the side of a size-1 block in render units. s_iCY and s_iCX are the view centre
/// and s_iScope the half-width of the view, all counted in size-1 blocks.
/// </summary>
public static int s_iBlockSize, s_iCX, s_iCY, s_iScope;
public static byte s_bRepaint, s_iCreate;
public static TU3D s_3dGround, s_3dHoriwari, s_3dStBuild, s_3dTanbo, s_3dWoods, s_3dRoadH, s_3dRoadL, s_3dRoadT, s_3dRoadC;
public static TU3D s_3dPoleH, s_3dPoleL;
public static TU3D[] s_3dHouse, s_3dOffice;
/// <summary>
/// Pending-creation lists, one per block size, with the same slot layout as the caches. Each entry
/// is a global block ID from getID that waits to be built, or -1 when nothing is pending.
/// </summary>
public static int[] s_iaCreate1, s_iaCreate2, s_iaCreate4, s_iaCreate8;

/// <summary>
/// Merged geometry of everything in this block; its display list is released whenever the block is
/// rebuilt or leaves its cache slot.
/// </summary>
public TU3DGroup m_3dg;
/// <summary>
/// Row, column and size of the block, with row and column counted in blocks of this size; a size-4
/// block at row 1 covers size-1 rows 4 to 7.
/// </summary>
public int m_iBY, m_iBX, m_iBS;

/// <summary>
/// Builds the geometry at once with the normal flag currently held in s_bNormal.
/// </summary>
public Put3D(int by, int bx, int bs){
	create(s_bNormal, by, bx, bs);
}

//========
// Static
//========
public static void clear(byte nor){
	// Every slot of all four caches is emptied through setObj, so later frames rebuild each block
	// with the new normal flag.
	s_bNormal = nor;
	for(int i=obj.Length-1; i>=0; i--){
		setObj(i, 1, null);
	}
	for(int i=ob2.Length-1; i>=0; i--){
		setObj(i, 2, null);
	}
	for(int i=ob4.Length-1; i>=0; i--){
		setObj(i, 4, null);
	}
	for(int i=ob8.Length-1; i>=0; i--){
		setObj(i, 8, null);
	}
	setScope(s_iScope);
}

/// <summary>
/// Fills this size-1 block with the ground, then the s_3dStBuild, s_3dTanbo and s_3dWoods models,
/// then houses and offices. Building kinds 28 to 39 map to s_3dHouse[0..11] and kinds 40 to 51 map
/// to s_3dOffice[0..11].
/// </summary>
public void addObject3D(byte nor){
	addObject3DGround(nor, m_iBY, m_iBX);
	addObject3D(s_3dStBuild, nor, StBuild.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion));
	addObject3D(s_3dTanbo, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 5));
	addObject3D(s_3dWoods, nor, BaseBuildEx.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, 6));
	for(int i=0; i<12;i++){
		addObject3D(s_3dHouse[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i+28));
	}
	for(int i=0; i<12;i++){
		addObject3D(s_3dOffice[i], nor, Building.getListBYX(m_iBY, m_iBX, s_iBlockSize, s_exclusion, i+40));
	}
}

/// <summary>
/// Adds one copy of t3 per building in ol, at the height Map.getZ_RYX gives for its cell and turned
/// by its angle. The block origin is subtracted so positions stay local to the group; an empty list
/// adds nothing.
/// </summary>
public void addObject3D(TU3D t3, byte nor, Vector ol){
	BaseBuild bb=null;
	for(int i=ol.size()-1; i>=0; i--){
		bb = (BaseBuild)(ol.elementAt(i));
		int by=bb.getRCY(), bx=bb.getRCX();
		m_3dg.addElement(t3, nor, Map.getZ_RYX(by, bx), by-getRY(), bx-getRX(), bb.getAngle());
	}
}

/// <summary>
/// A size-1 group is built from the map contents. A larger group is merged from the four child
/// blocks of half the size, which must already be cached; newObj checks this before calling.
/// </summary>
public void create(byte nor, int by, int bx, int bs){
	m_iBY = by;
	m_iBX = bx;
	m_iBS = bs;
	if(bs == 1){
		// The old display list is released before the group is replaced, so a rebuild does not
		// keep the previous one alive.
		if(m_3dg != null){
			m_3dg.deleteDList();
		}
		m_3dg = new TU3DGroup(getRX(), getRY(), 0, s_tex);
		addObject3D(nor);
	}else{
		by = by*2;
		bx = bx*2;
		// Block (by, bx) of size bs covers children (2by..2by+1, 2bx..2bx+1) of size bs/2. For
		// example, size-4 block (1, 3) merges size-2 blocks (2,6), (2,7), (3,6) and (3,7).
		bs = bs/2;
		if(m_3dg != null){
			m_3dg.deleteDList();
		}
		m_3dg = new TU3DGroup(getObj(by, bx, bs).m_3dg);
		m_3dg.add(getObj(by, bx, bs).m_3dg);
		m_3dg.add(getObj(by, bx+1, bs).m_3dg);
		m_3dg.add(getObj(by+1, bx, bs).m_3dg);
		m_3dg.add(getObj(by+1, bx+1, bs).m_3dg);
	}
}
/// <summary>
/// Stores the new block in its slot, replacing whatever block held it. For sizes above 1, newObj
/// gives null when a child is missing, and the slot is then emptied.
/// </summary>
public static void create(int by, int bx, int bs){
	setObj(getIndex(by, bx, bs), bs, newObj(by, bx, bs));
}

/// <summary>
/// Walks the pending list for size bs from its end. An entry is reset to -1 only when its block was
/// really built, so blocks whose children are still missing stay pending. Returns the unspent
/// budget and stops as soon as it reaches 0; a budget of 3 with two successful builds returns 1.
/// </summary>
public static int create(int bs, int cnt){
	int[] ia = getCreate(bs);
	for(int i=ia.Length-1; i>=0; i--){
		int id = ia[i];
		if((0<=id)&&(create_id(bs, id)!=0)){
			setCreate_i(i, bs, -1);
			if(--cnt<=0){
				return cnt;
			}
		}
	}
	return cnt;
}

/// <summary>
/// The budget goes to the smallest size that has buildable work, and the method returns 1 as soon
/// as any size builds something. Larger sizes therefore wait until no smaller size can build
/// anything; 0 means nothing was built.
/// </summary>
public static byte create(int cnt){
	int cnt2;
	if((cnt2=create(1, cnt))!=cnt){		//small
		return 1;
	}
	cnt=cnt2;
	if((cnt2=create(2, cnt))!=cnt){		//small+
		return 1;
	}
	cnt=cnt2;
	if((cnt2=create(4, cnt))!=cnt){		//normal
		return 1;
	}
	cnt=cnt2;
	if(create(8, cnt)!=cnt2){			//big
		return 1;
	}
	return 0;
}

/// <summary>
/// Returns 1 when the block was built and stored, and 0 when newObj gave null.
/// </summary>
public static byte create_id(int bs, int id){
	return setObj(getIndex(bs, id), bs, newObj(bs, id));
}

/// <summary>
/// Removes the size-1 block at these coordinates, then the size-2, 4 and 8 blocks that contain it,
/// since their merged geometry includes it. Stops at the first level whose slot is empty and
/// returns 0 only when no size-1 block was cached there.
/// </summary>
public static byte deleteObject(int by, int bx){
	int i = getIndex(by, bx, 1);
	if((i<0)||(obj[i]==null)){
		return 0;
	}
	setObj(i, 1, null);
	i = getIndex(by/2, bx/2, 2);
	if((i<0)||(ob2[i]==null)){
		return 1;
	}
	setObj(i, 2, null);
	i = getIndex(by/4, bx/4, 4);
	if((i<0)||(ob4[i]==null)){
		return 1;
	}
	setObj(i, 4, null);
	i = getIndex(by/8, bx/8, 8);
	if((i<0)||(ob8[i]==null)){
		return 1;
	}
	setObj(i, 8, null);
	return 1;
}

/// <summary>
/// myx holds map cell pairs (row, column), read two at a time from the end; a null array does
/// nothing.
/// </summary>
public static void deleteObject_myx(int[] myx){
	if(myx == null){
		return;
	}
	for(int i=myx.Length-2; i>=0; i-=2){
		deleteObject_myx(myx[i], myx[i+1]);
	}
}
/// <summary>
/// Converts map cell coordinates to size-1 block coordinates by integer division; with a cell size
/// of 64 and a block size of 256, cell 10 gives 640/256 = 2.
/// </summary>
public static byte deleteObject_myx(int my, int mx){
	return deleteObject(my*Map.m_ms/s_iBlockSize, mx*Map.m_ms/s_iBlockSize);
}

/// <summary>
/// Global IDs are row-major, id = by*getBXMax(bs) + bx, so getBY and getBX invert getID.
/// </summary>
public static int getBY(int bs, int id){
	return id/getBXMax(bs);
}
public static int getBX(int bs, int id){
	return id%getBXMax(bs);
}
/// <summary>
/// Counts the blocks of size bs that fit across the map; the division truncates, so a partial block
/// at the edge is not counted.
/// </summary>
public static int getBYMax(int bs){
	return Map.getRYMax()/s_iBlockSize/bs;
}
public static int getBXMax(int bs){
	return Map.getRXMax()/s_iBlockSize/bs;
}

public static int[] getCreate(int bs){
	if(bs == 1){
		return s_iaCreate1;
	}else if(bs == 2){
		return s_iaCreate2;
	}else if(bs == 4){
		return s_iaCreate4;
	}else{
		return s_iaCreate8;
	}
}

/// <summary>
/// Blocks whose coordinates differ by a multiple of the slot side share a slot, so a stored block
/// is returned only when its own coordinates match. Coordinates outside the map give null.
/// </summary>
public static Put3D getObj(int by, int bx, int bs){
	Put3D o=null;
	int i = getIndex(by, bx, bs);
	if(i<0){
		return null;
	}
	o = getObj(i, bs);
	if((o!=null)&&((o.m_iBY != by)||(o.m_iBX != bx))){
		return null;
	}
	return o;
}
/// <summary>
/// Reads a slot with no bounds or coordinate check; any bs other than 1, 2 or 4 reads the size-8
/// cache.
/// </summary>
public static Put3D getObj(int i, int bs){
	if(bs == 1){
		return obj[i];
	}else if(bs == 2){
		return ob2[i];
	}else if(bs == 4){
		return ob4[i];
	}else{
		return ob8[i];
	}
}

/// <summary>
/// Unique over the whole map, unlike getIndex, which is unique only inside the wrapping window.
/// </summary>
public static int getID(int by, int bx, int bs){
	return by*getBXMax(bs)+bx;
}
/// <summary>
/// Returns -1 outside the map and otherwise wraps on a side of 32/bs. For size 2 the side is 16, so
/// block (20, 3) goes to slot 4*16+3 = 67.
/// </summary>
public static int getIndex(int by, int bx, int bs){
	if((by<0)||(bx<0)||(by>=getBYMax(bs))||(bx>=getBXMax(bs))){
		return -1;
	}
	int lb = 32/bs;
	return (by%lb)*lb+(bx%lb);
}
public static int getIndex(int bs, int id){
	return getIndex(getBY(bs, id), getBX(bs, id), bs);
}

public int getRY(){
	return m_iBY*s_iBlockSize;
}

public int getRX(){
	return m_iBX*s_iBlockSize;
}

/// <summary>
/// These four give the first and last block of size bs inside the view square around (s_iCY,
/// s_iCX), clamped to the map; centre row 5 with scope 2 and bs 1 gives rows 3 to 7.
/// </summary>
public static int getPFY(int bs){
	int py = 0>(s_iCY-s_iScope)/bs ? 0 : (s_iCY-s_iScope)/bs;
	return py;
}
public static int getPFX(int bs){
	int px = 0>(s_iCX-s_iScope)/bs ? 0 : (s_iCX-s_iScope)/bs;
	return px;
}
public static int getPTY(int bs){
	int py = getBYMax(bs)-1<(s_iCY+s_iScope)/bs ? getBYMax(bs)-1 : (s_iCY+s_iScope)/bs;
	return py;
}
public static int getPTX(int bs){
	int px = getBXMax(bs)-1<(s_iCX+s_iScope)/bs ? getBXMax(bs)-1 : (s_iCX+s_iScope)/bs;
	return px;
}

/// <summary>
/// Side and area of the view square in size-1 blocks; a scope of 2 gives a side of 5 and an area of
/// 25.
/// </summary>
public static int getScopeArea(){
	return getScopeLength()*getScopeLength();
}

public static int getScopeLength(){
	return s_iScope*2+1;
}

/// <summary>
/// Returns the centre of map cell my or mx in coordinates local to this block.
/// </summary>
public int getY_my(int my){
	return my*Map.m_ms+Map.m_ms/2-getRY();
}
public int getX_mx(int mx){
	return mx*Map.m_ms+Map.m_ms/2-getRX();
}
/// <summary>
/// Averages the heights of the four vertices of face 0, whose z values sit at float indices 2, 5, 8
/// and 11.
/// </summary>
public static float getZAvr(TU3D t3d){
	return (float)(t3d.m_ve[0][2]+t3d.m_ve[0][5]+t3d.m_ve[0][8]+t3d.m_ve[0][11])/4;
}

/// <summary>
/// Must run before any other call. It allocates the caches and pending lists, stores the block
/// size, scope and normal flag, and builds the shared models that addObject3D places.
/// </summary>
public static void init(int bs, int sc, byte nor){
	obj = new Put3D[32*32];
	ob2 = new Put3D[16*16];
	ob4 = new Put3D[8*8];
	ob8 = new Put3D[4*4];
	s_iBlockSize = bs;
	setScope(sc);
	s_bNormal = nor;

	s_iaCreate1 = new int[32*32];
	s_iaCreate2 = new int[16*16];
	s_iaCreate4 = new int[8*8];
	s_iaCreate8 = new int[4*4];
	// Every pending entry starts at -1, meaning nothing to build.
	TUJLib.fillArray(s_iaCreate1, -1);
	TUJLib.fillArray(s_iaCreate2, -1);
	TUJLib.fillArray(s_iaCreate4, -1);
	TUJLib.fillArray(s_iaCreate8, -1);

	// Ground quad covering one map cell, from 0 to Map.m_ms on both axes, at height 0.
	float[][] vGround;
	vGround = new float[1][];
	vGround[0] = new float[12];
	vGround[0][ 0] = 0;vGround[0][ 1] = 0         ;vGround[0][ 2] = 0;
	vGround[0][ 3] = Map.m_ms;vGround[0][ 4] = 0         ;vGround[0][ 5] = 0;
	vGround[0][ 6] = 0        ;vGround[0][ 7] = Map.m_ms;vGround[0][ 8] = 0;
	vGround[0][ 9] = Map.m_ms;vGround[0][10] = Map.m_ms;vGround[0][11] = 0;
	int[] cGround = {0};
	s_3dGround = new TU3D(vGround, cGround, -1);
	// Half a cell, used for the s_3dHoriwari quad from -i to i along x; the same variable later
	// serves as a loop counter.
	int i =Map.m_ms/2;
	float[][] vHoriwari;
	vHoriwari = new float[1][];
	vHoriwari[0] = new float[12];
	vHoriwari[0][ 0] =-i;vHoriwari[0][ 1] = 0       ;vHoriwari[0][ 2] = 0;
	vHoriwari[0][ 3] =-i;vHoriwari[0][ 4] = 0       ;vHoriwari[0][ 5] = 0;
	vHoriwari[0][ 6] = i;vHoriwari[0][ 7] = 0       ;vHoriwari[0][ 8] = 0;
	vHoriwari[0][ 9] = i;vHoriwari[0][10] = 0       ;vHoriwari[0][11] = 0;
	int[] cHoriwari = {0x998877};
	s_3dHoriwari = new TU3D(vHoriwari, cHoriwari, -1);
	
	// Face 0 is a triangle on the ground, faces 1 to 4 are the walls of an 80 by 80 square rising
	// to 39, and face 5 is the roof at 39; cStBuild gives one colour per face.
	float[][] vStBuild;
	vStBuild = new float[6][];
	vStBuild[0] = new float[9];
	vStBuild[0][ 0] =-40;vStBuild[0][ 1] =-40;vStBuild[0][ 2] = 0;
	vStBuild[0][ 3] = 40;vStBuild[0][ 4] =-40;vStBuild[0][ 5] = 0;
	vStBuild[0][ 6] = 40;vStBuild[0][ 7] = 40;vStBuild[0][ 8] = 0;
	vStBuild[1] = new float[12];
	vStBuild[1][ 0] = 40;vStBuild[1][ 1] = 40;vStBuild[1][ 2] = 0;
	vStBuild[1][ 3] =-40;vStBuild[1][ 4] = 40;vStBuild[1][ 5] = 0;
	vStBuild[1][ 6] = 40;vStBuild[1][ 7] = 40;vStBuild[1][ 8] =39;
	vStBuild[1][ 9] =-40;vStBuild[1][10] = 40;vStBuild[1][11] =39;
	vStBuild[2] = new float[12];
	vStBuild[2][ 0] =-40;vStBuild[2][ 1] = 40;vStBuild[2][ 2] = 0;
	vStBuild[2][ 3] =-40;vStBuild[2][ 4] =-40;vStBuild[2][ 5] = 0;
	vStBuild[2][ 6] =-40;vStBuild[2][ 7] = 40;vStBuild[2][ 8] =39;
	vStBuild[2][ 9] =-40;vStBuild[2][10] =-40;vStBuild[2][11] =39;
	vStBuild[3] = new float[12];
	vStBuild[3][ 0] =-40;vStBuild[3][ 1] =-40;vStBuild[3][ 2] = 0;
	vStBuild[3][ 3] = 40;vStBuild[3][ 4] =-40;vStBuild[3][ 5] = 0;
	vStBuild[3][ 6] =-40;vStBuild[3][ 7] =-40;vStBuild[3][ 8] =39;
	vStBuild[3][ 9] = 40;vStBuild[3][10] =-40;vStBuild[3][11] =39;
	vStBuild[4] = new float[12];
	vStBuild[4][ 0] = 40;vStBuild[4][ 1] =-40;vStBuild[4][ 2] = 0;
	vStBuild[4][ 3] = 40;vStBuild[4][ 4] = 40;vStBuild[4][ 5] = 0;
	vStBuild[4][ 6] = 40;vStBuild[4][ 7] =-40;vStBuild[4][ 8] =39;
	vStBuild[4][ 9] = 40;vStBuild[4][10] = 40;vStBuild[4][11] =39;
	vStBuild[5] = new float[12];
	vStBuild[5][ 0] = 40;vStBuild[5][ 1] = 40;vStBuild[5][ 2] =39;
	vStBuild[5][ 3] =-40;vStBuild[5][ 4] = 40;vStBuild[5][ 5] =39;
	vStBuild[5][ 6] = 40;vStBuild[5][ 7] =-40;vStBuild[5][ 8] =39;
	vStBuild[5][ 9] =-40;vStBuild[5][10] =-40;vStBuild[5][11] =39;
	int[] cStBuild = {0x000000, 0xffffff, 0xffffff, 0xffffff, 0xffffff, 0xeeeeee};
	s_3dStBuild = new TU3D(vStBuild, cStBuild, -1);

	// Six floats per face give two end points, so these are segments 50 high; s_3dPoleH has two at
	// y = -35 and 35, and s_3dPoleL has one at the origin.
	float[][] vPoleH;
	vPoleH = new float[2][];
	vPoleH[0] = new float[6];
	vPoleH[0][ 0] = 00;vPoleH[0][ 1] =-35;vPoleH[0][ 2] = 0;
	vPoleH[0][ 3] = 00;vPoleH[0][ 4] =-35;vPoleH[0][ 5] =50;
	vPoleH[1] = new float[6];
	vPoleH[1][ 0] = 00;vPoleH[1][ 1] = 35;vPoleH[1][ 2] = 0;
	vPoleH[1][ 3] = 00;vPoleH[1][ 4] = 35;vPoleH[1][ 5] =50;
	int[] cPoleH = {0xcccccc,0xcccccc};
	s_3dPoleH = new TU3D(vPoleH, cPoleH, 0);

	float[][] vPoleL;
	vPoleL = new float[1][];
	vPoleL[0] = new float[6];
	vPoleL[0][ 0] = 00;vPoleL[0][ 1] = 00;vPoleL[0][ 2] = 0;
	vPoleL[0][ 3] = 00;vPoleL[0][ 4] = 00;vPoleL[0][ 5] =50;
	int[] cPoleL = {0xcccccc};
	s_3dPoleL = new TU3D(vPoleL, cPoleL, 0);

	// Houses 3, 4 and 5 stack their a, b and c parts 4, 5 and 6 times, stepping the second
	// argument of addTU3DBase by 30. Part d replaces c in the last repeat.
	s_3dHouse = new TU3D[12];
	s_3dHouse[0] = new TU3D("building/house1", 0,   0);
	s_3dHouse[1] = new TU3D("building/house2", 0,  64);
	s_3dHouse[2] = new TU3D("building/house3", 0, 128);
	TU3D hs0a = new TU3D("building/house4a", 0, 192);
	TU3D hs0b = new TU3D("building/house4b", 0, 192);
	TU3D hs0c = new TU3D("building/house4c", 0, 192);
	TU3D hs0d = new TU3D("building/house4d", 0, 192);
	s_3dHouse[3] = new TU3D(hs0a);
	s_3dHouse[3].addTU3DBase(hs0b, 0, 0, 0); s_3dHouse[3].addTU3DBase(hs0c, 0, 0, 0);
	s_3dHouse[3].addTU3DBase(hs0a, 30, 0, 0); s_3dHouse[3].addTU3DBase(hs0b, 30, 0, 0); s_3dHouse[3].addTU3DBase(hs0c, 30, 0, 0);
	s_3dHouse[3].addTU3DBase(hs0a, 60, 0, 0); s_3dHouse[3].addTU3DBase(hs0b, 60, 0, 0); s_3dHouse[3].addTU3DBase(hs0c, 60, 0, 0);
	s_3dHouse[3].addTU3DBase(hs0a, 90, 0, 0); s_3dHouse[3].addTU3DBase(hs0b, 90, 0, 0); s_3dHouse[3].addTU3DBase(hs0d, 90, 0, 0);
	s_3dHouse[4] = new TU3D(hs0a);
	s_3dHouse[4].addTU3DBase(hs0b, 0, 0, 0); s_3dHouse[4].addTU3DBase(hs0c, 0, 0, 0);
	s_3dHouse[4].addTU3DBase(hs0a, 30, 0, 0); s_3dHouse[4].addTU3DBase(hs0b, 30, 0, 0); s_3dHouse[4].addTU3DBase(hs0c, 30, 0, 0);
	s_3dHouse[4].addTU3DBase(hs0a, 60, 0, 0); s_3dHouse[4].addTU3DBase(hs0b, 60, 0, 0); s_3dHouse[4].addTU3DBase(hs0c, 60, 0, 0);
	s_3dHouse[4].addTU3DBase(hs0a, 90, 0, 0); s_3dHouse[4].addTU3DBase(hs0b, 90, 0, 0); s_3dHouse[4].addTU3DBase(hs0c, 90, 0, 0);
	s_3dHouse[4].addTU3DBase(hs0a,120, 0, 0); s_3dHouse[4].addTU3DBase(hs0b,120, 0, 0); s_3dHouse[4].addTU3DBase(hs0d,120, 0, 0);
	s_3dHouse[5] = new TU3D(hs0a);
	s_3dHouse[5].addTU3DBase(hs0b, 0, 0, 0); s_3dHouse[5].addTU3DBase(hs0c, 0, 0, 0);
	s_3dHouse[5].addTU3DBase(hs0a, 30, 0, 0); s_3dHouse[5].addTU3DBase(hs0b, 30, 0, 0); s_3dHouse[5].addTU3DBase(hs0c, 30, 0, 0);
	s_3dHouse[5].addTU3DBase(hs0a, 60, 0, 0); s_3dHouse[5].addTU3DBase(hs0b, 60, 0, 0); s_3dHouse[5].addTU3DBase(hs0c, 60, 0, 0);
	s_3dHouse[5].addTU3DBase(hs0a, 90, 0, 0); s_3dHouse[5].addTU3DBase(hs0b, 90, 0, 0); s_3dHouse[5].addTU3DBase(hs0c, 90, 0, 0);
	s_3dHouse[5].addTU3DBase(hs0a,120, 0, 0); s_3dHouse[5].addTU3DBase(hs0b,120, 0, 0); s_3dHouse[5].addTU3DBase(hs0c,120, 0, 0);
	s_3dHouse[5].addTU3DBase(hs0a,150, 0, 0); s_3dHouse[5].addTU3DBase(hs0b,150, 0, 0); s_3dHouse[5].addTU3DBase(hs0d,150, 0, 0);
	TU3D hs1 = new TU3D("building/house7", 128, 96);
	s_3dHouse[6] = new TU3D(hs1); s_3dHouse[6].addTU3DBase(hs1, 100, 0, 0);
	// Each of houses 7 to 11 copies the previous house and adds one more house7 piece at
	// i*100-500, from 200 for house 7 up to 600 for house 11, so house 11 holds seven pieces.
	for(i = 7; i < 12; i++){
		s_3dHouse[i] = new TU3D(s_3dHouse[i-1]);
		s_3dHouse[i].addTU3DBase(hs1, i*100-500, 0, 0);
	}
	
	// Offices 3 to 10 stack their a part 4 to 11 times, stepping by 30, and end with the b part at
	// the last step; office 11 holds four office12 pieces spaced 100 apart.
	s_3dOffice = new TU3D[12];
	s_3dOffice[0] = new TU3D("building/office1",  64,   0);
	s_3dOffice[1] = new TU3D("building/office2",  64,  64);
	s_3dOffice[2] = new TU3D("building/office3",  64, 128);
	TU3D of3a = new TU3D("building/office4a", 22, 192);
	TU3D of3b = new TU3D("building/office4b", 22, 192);
	s_3dOffice[3] = new TU3D(of3a);
	s_3dOffice[3].addTU3DBase(of3a,  30, 0, 0); s_3dOffice[3].addTU3DBase(of3a,  60, 0, 0); s_3dOffice[3].addTU3DBase(of3a,  90, 0, 0); s_3dOffice[3].addTU3DBase(of3b,  90, 0, 0);
	s_3dOffice[4] = new TU3D(of3a);
	s_3dOffice[4].addTU3DBase(of3a,  30, 0, 0); s_3dOffice[4].addTU3DBase(of3a,  60, 0, 0); s_3dOffice[4].addTU3DBase(of3a,  90, 0, 0); s_3dOffice[4].addTU3DBase(of3a, 120, 0, 0); s_3dOffice[4].addTU3DBase(of3b, 120, 0, 0);
	TU3D of6a = new TU3D("building/office6a", 35, 192);
	TU3D of6b = new TU3D("building/office6b", 35, 192);
	s_3dOffice[5] = new TU3D(of6a);
	s_3dOffice[5].addTU3DBase(of6a,  30, 0, 0); s_3dOffice[5].addTU3DBase(of6a,  60, 0, 0); s_3dOffice[5].addTU3DBase(of6a,  90, 0, 0); s_3dOffice[5].addTU3DBase(of6a, 120, 0, 0); s_3dOffice[5].addTU3DBase(of6a, 150, 0, 0); s_3dOffice[5].addTU3DBase(of6b, 150, 0, 0);
	s_3dOffice[6] = new TU3D(of6a);
	s_3dOffice[6].addTU3DBase(of6a,  30, 0, 0); s_3dOffice[6].addTU3DBase(of6a,  60, 0, 0); s_3dOffice[6].addTU3DBase(of6a,  90, 0, 0); s_3dOffice[6].addTU3DBase(of6a, 120, 0, 0); s_3dOffice[6].addTU3DBase(of6a, 150, 0, 0); s_3dOffice[6].addTU3DBase(of6a, 180, 0, 0); s_3dOffice[6].addTU3DBase(of6b, 180, 0, 0);
	TU3D of8a = new TU3D("building/office8a", 61, 192);
	TU3D of8b = new TU3D("building/office8b", 61, 192);
	s_3dOffice[7] = new TU3D(of8a);
	s_3dOffice[7].addTU3DBase(of8a,  30, 0, 0); s_3dOffice[7].addTU3DBase(of8a,  60, 0, 0); s_3dOffice[7].addTU3DBase(of8a,  90, 0, 0); s_3dOffice[7].addTU3DBase(of8a, 120, 0, 0); s_3dOffice[7].addTU3DBase(of8a, 150, 0, 0); s_3dOffice[7].addTU3DBase(of8a, 180, 0, 0); s_3dOffice[7].addTU3DBase(of8a, 210, 0, 0); s_3dOffice[7].addTU3DBase(of8b, 210, 0, 0);
	s_3dOffice[8] = new TU3D(of8a);
	s_3dOffice[8].addTU3DBase(of8a,  30, 0, 0); s_3dOffice[8].addTU3DBase(of8a,  60, 0, 0); s_3dOffice[8].addTU3DBase(of8a,  90, 0, 0); s_3dOffice[8].addTU3DBase(of8a, 120, 0, 0); s_3dOffice[8].addTU3DBase(of8a, 150, 0, 0); s_3dOffice[8].addTU3DBase(of8a, 180, 0, 0); s_3dOffice[8].addTU3DBase(of8a, 210, 0, 0); s_3dOffice[8].addTU3DBase(of8a, 240, 0, 0); s_3dOffice[8].addTU3DBase(of8b, 240, 0, 0);
	TU3D of10a = new TU3D("building/office10a", 48, 192);
	TU3D of10b = new TU3D("building/office10b", 48, 192);
	s_3dOffice[9] = new TU3D(of10a);
	s_3dOffice[9].addTU3DBase(of10a,  30, 0, 0); s_3dOffice[9].addTU3DBase(of10a,  60, 0, 0); s_3dOffice[9].addTU3DBase(of10a,  90, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 120, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 150, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 180, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 210, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 240, 0, 0); s_3dOffice[9].addTU3DBase(of10a, 270, 0, 0); s_3dOffice[9].addTU3DBase(of10b, 270, 0, 0);
	s_3dOffice[10] = new TU3D(of10a);
	s_3dOffice[10].addTU3DBase(of10a,  30, 0, 0); s_3dOffice[10].addTU3DBase(of10a,  60, 0, 0); s_3dOffice[10].addTU3DBase(of10a,  90, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 120, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 150, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 180, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 210, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 240, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 270, 0, 0); s_3dOffice[10].addTU3DBase(of10a, 300, 0, 0); s_3dOffice[10].addTU3DBase(of10b, 300, 0, 0);
	TU3D of12 = new TU3D("building/office12", 160, 96);
	s_3dOffice[11] = new TU3D(of12);
	s_3dOffice[11].addTU3DBase(of12, 100, 0, 0); s_3dOffice[11].addTU3DBase(of12, 200, 0, 0); s_3dOffice[11].addTU3DBase(of12, 300, 0, 0);
	
	s_3dTanbo   = new TU3D("building/tanbo",   128,   0);
	s_3dWoods   = new TU3D("building/woods",   128, 128);
	s_3dRoadH   = new TU3D("building/road",    192,   0);
	s_3dRoadL   = new TU3D("building/road",    192,  64);
	s_3dRoadT   = new TU3D("building/road",    192, 128);
	s_3dRoadC   = new TU3D("building/road",    192, 192);

}

/// <summary>
/// Returns 1 only when a block of exactly this position and size is cached.
/// </summary>
public static byte isObj(int by, int bx, int bs){
	Put3D o=null;
	o = getObj(by, bx, bs);
	return ((o!=null)&&(o.m_iBY==by)&&(o.m_iBX==bx)) ? (byte)1 : (byte)0;
}
/// <summary>
/// A size-1 block is always built. A larger block is built only when all four children of half its
/// size are cached; otherwise the result is null.
/// </summary>
public static Put3D newObj(int by, int bx, int bs){
	if(bs == 1){
		return new Put3D(by, bx, bs);
	}
	int bs2 = bs/2;
	for(int by2 = by*2; by2 < by*2+2; by2++){
	for(int bx2 = bx*2; bx2 < bx*2+2; bx2++){
		if(isObj(by2, bx2, bs2) == 0){
			return null;
		}
	}
	}
	return new Put3D(by, bx, bs);
}
public static Put3D newObj(int bs, int id){
	return newObj(getBY(bs, id), getBX(bs, id), bs);
}

/// <summary>
/// With force set, a missing block is built on the spot before drawing instead of waiting in the
/// pending queue.
/// </summary>
public static byte render(int by, int bx, int bs, byte force){
	if((force != 0)&&(getObj(by, bx, bs) == null)){
		create(by, bx, bs);
	}
	return render(by, bx, bs);
}
/// <summary>
/// Returns 1 when a cached block was drawn. A missing size-1 block is drawn as one coloured quad
/// and 0 is returned; a missing larger block draws nothing and also returns 0.
/// </summary>
public static byte render(int by, int bx, int bs){
	Put3D o=null;
	int x, y;
	o = getObj(by, bx, bs);
	if(o != null){
		o.render();
		return 1;
	}else if(bs == 1){
		// Flag 512 is added only when normals are on, matching the createNormalArrayFace call
		// below.
		PrimitiveEx p = new PrimitiveEx(4
			, 2048
			| (s_bNormal!=0 ? 512 : 0), 1);
		y = by*s_iBlockSize;
		x = bx*s_iBlockSize;
	
		int[] ia = p.getVertexArray();
		// Corners run (x,y), (x+B,y), (x+B,y+B), (x,y+B) with B the block size, and each height
		// comes from Map.getZ at that corner's map cell.
		ia[0] = x;                 ia[1] = y;                    ia[2] = Map.getZ((y               )/Map.m_ms, (x               )/Map.m_ms);
		ia[3] = x+s_iBlockSize;    ia[4] = y+0;                  ia[5] = Map.getZ((y               )/Map.m_ms, (x+s_iBlockSize)/Map.m_ms);
		ia[6] = x+s_iBlockSize;    ia[7] = y+s_iBlockSize;       ia[8] = Map.getZ((y+s_iBlockSize)/Map.m_ms, (x+s_iBlockSize)/Map.m_ms);
		ia[9] = x;                 ia[10]= y+s_iBlockSize;       ia[11]= Map.getZ((y+s_iBlockSize)/Map.m_ms, (x               )/Map.m_ms);
	
		p.getColorArray()[0] = 0x88bb33;
		if(s_bNormal != 0)
			TU3D.createNormalArrayFace(p);
		s_g3.renderObject3D(p, null);

		return 0;
	}else{
		return 0;
	}
}

public byte render(){
	return m_3dg.render(s_g3);
}

/// <summary>
/// A cached block is drawn at once and 1 is returned. Otherwise the block is queued for creation
/// and its four children are tried, so the area is still covered by smaller blocks or placeholder
/// quads; 0 is returned.
/// </summary>
public static byte put(int by, int bx, int bs, byte force){
	if(render(by, bx, bs, force)!=0){
		return 1;
	}
	setCreate(by, bx, bs);
	if(bs == 1){
		return 0;
	}
	bs /= 2;
	by=by*2;
	bx=bx*2;
	put(by, bx, bs, force);
	put(by, bx+1, bs, force);
	put(by+1, bx, bs, force);
	put(by+1, bx+1, bs, force);
	return 0;
}
/// <summary>
/// Visits every size-1 block in the view window and returns how many were not drawn from the cache
/// and were queued instead.
/// </summary>
public static int putAll(byte force){
	int cnt=0;
	for(int y=getPFY(1); y<=getPTY(1); y++){
	for(int x=getPFX(1); x<=getPTX(1); x++){
		if(put(y, x, 1, force)==0){
			cnt++;
		}
	}
	}
	return cnt;
}

/// <summary>
/// Queues the block under its global ID; a later block that maps to the same slot overwrites the
/// earlier entry.
/// </summary>
public static void setCreate(int by, int bx, int bs){
	setCreate_i(getIndex(by, bx, bs), bs, getID(by, bx, bs));
	
}
public static void setCreate_i(int i, int bs, int v){
	if(bs == 1){
		s_iaCreate1[i] = v;
	}else if(bs == 2){
		s_iaCreate2[i] = v;
	}else if(bs == 4){
		s_iaCreate4[i] = v;
	}else{
		s_iaCreate8[i] = v;
	}
}

/// <summary>
/// Converts the view centre from render units to size-1 block units, truncating.
/// </summary>
public static void setCYX(int cy, int cx){
	cy/=s_iBlockSize;
	cx/=s_iBlockSize;
	s_iCY = cy;
	s_iCX = cx;
}

/// <summary>
/// Returns 1 when the slot now holds a block.
/// </summary>
public static byte setObj(int i, int bs, Put3D ob){
	// The block that leaves the slot gives back its display list.
	Put3D o = getObj(i, bs);
	if((o != null)&&(o != ob)){
		o.m_3dg.deleteDList();
	}
	if(bs == 1){
		obj[i] = ob;
	}else if(bs == 2){
		ob2[i] = ob;
	}else if(bs == 4){
		ob4[i] = ob;
	}else{
		ob8[i] = ob;
	}
	return (byte)((ob != null) ? 1 : 0);
}

/// <summary>
/// Once the caches exist, an unchanged scope returns early.
/// </summary>
public static void setScope(int sc){
	if((s_iScope == sc)&&(obj!=null))
		return;
	s_iScope = sc;
}

/// <summary>
/// Stores the renderer, texture and exclusion list used by later calls. A changed normal flag
/// empties every cache, because the cached groups were built with the old flag.
/// </summary>
public static void start(Graphics3D g3, TUTexture tex, int[] ex, byte nor){
	s_g3 = g3;
	s_tex = tex;
	s_exclusion = ex;
	if(s_bNormal != nor){
		clear(nor);
	}
}

}
