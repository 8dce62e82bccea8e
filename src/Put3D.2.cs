
// Put3D の残り
partial class Put3D{

/// <summary>
/// ブロック (by, bx) の地面（マスごとの s_3dGround と道路・堀割など）を m_3dg に加える。
/// </summary>
public void addObject3DGround(byte nor, int by, int bx){
	throw new System.NotImplementedException();
}

}
