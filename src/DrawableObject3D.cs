
// 描画できる3Dオブジェクトの基底（DoJa の DrawableObject3D に当たる）
// Graphics3D.renderObject3D が m_iType で振り分ける: 6 = Primitive(PrimitiveEx), 7 = Group
internal class DrawableObject3D : Object3D
{
	public int m_iType;						// 種類 6:Primitive 7:Group
}
