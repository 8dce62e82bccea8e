
// 座標変換（DoJa の Transform に当たる）
// Graphics3D.reflectTransform が 移動→回転→拡大 の順に掛ける。
internal class Transform : JObject
{
	public float m_fTranslateX, m_fTranslateY, m_fTranslateZ;
	public float[] m_fRotate = new float[0];	// 回転 4つずつ (角度, x, y, z)
	public float m_fScaleX = 1, m_fScaleY = 1, m_fScaleZ = 1;
}
