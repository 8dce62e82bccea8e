
// Put3D の残り
partial class Put3D{

// 地面の種類 0..10 の色（2D の地図と同じ）: 水、浅瀬、自社の土地、空き地、草むら、田、林、線路、ホーム、ヤード、堀割
static int[] s_iaGroundColor = {0x000099, 0x99ffff, 0xddcc66, 0xaa9933, 0x55bb44, 0x66dd33, 0x449955, 0xc0b890, 0xcccccc, 0xaacccc, 0x998877};

/// <summary>
/// ブロック (by, bx) の地面を m_3dg に加える。マスごとに s_3dGround の形の四角（角の高さは地図の
/// 角の高さ、色は種類の色。道路は灰色、駅舎・建物の下は空き地）を1つのモデルの行にまとめ、
/// 道路のマスにはつながり方で s_3dRoadH（直線）、L（曲がり）、T（三叉）、C（十字）を向きを付けて置く。
/// </summary>
public void addObject3DGround(byte nor, int by, int bx){
	int n = s_iBlockSize/Map.m_ms;
	int s = Map.m_ms;
	float[][] ve = new float[n*n][];
	int[] cl = new int[n*n];
	for(int y=0; y<n; y++){
	for(int x=0; x<n; x++){
		int my = by*n+y, mx = bx*n+x;
		int t = Map.getTyp(my, mx);
		// s_3dGround と同じ (0,0) (s,0) (0,s) (s,s) の帯
		ve[y*n+x] = new float[]{x*s, y*s, Map.getSLv(my, mx), x*s+s, y*s, Map.getSLv(my, mx+1),
			x*s, y*s+s, Map.getSLv(my+1, mx), x*s+s, y*s+s, Map.getSLv(my+1, mx+1)};
		cl[y*n+x] = (t>=0&&t<=10) ? s_iaGroundColor[t] : (t<=26) ? 0xaaaaaa : 0xaa9933;
		if(t<11||t>26){
			continue;
		}
		// 隣のビット b (1 +x, 2 +y, 4 -x, 8 -y) を、形の基本のビットを90度ずつ回して探す
		int b = t-11, bb;
		int c = (b&1)+(b>>1&1)+(b>>2&1)+(b>>3&1);
		TU3D r;
		if(c==4){
			r = s_3dRoadC; bb = 15;
		}else if(c==3){
			r = s_3dRoadT; bb = 7;
		}else if(c<2||b==5||b==10){
			// 行き止まりは直線にする
			b = (b|b<<2|b>>2)&15;
			r = s_3dRoadH; bb = 5;
		}else{
			r = s_3dRoadL; bb = 3;
		}
		int d;
		for(d=0; d<4&&bb!=b; d++){
			bb = ((bb<<1)|(bb>>3))&15;
		}
		// 道路のモデルは光を当てない (light 0)。Mesa はリストの中で前と同じ glMaterial を省くので、光を当てる
		// 白いモデルの間に色の配列で描くもの（地面・駅舎）が挟まると、後のモデルが違う色になる
		m_3dg.addElement(r, nor, Map.getZ_RYX(my*s+s/2, mx*s+s/2), y*s+s/2, x*s+s/2, (d&3)*90);
	}
	}
	m_3dg.addElement(new TU3D(ve, cl, -1), nor, 0, 0, 0, 0);
}

}
