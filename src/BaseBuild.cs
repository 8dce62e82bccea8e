
//──────────────────────────────────────

// 地図に置かれる物 (建物・駅舎・田んぼ・林) の基底。Put3D が3Dで置くときに使う。
internal abstract class BaseBuild : JObject
{
	public short m_my;						// マス
	public short m_mx;

	// [ry] 置く位置 (細単位): マスの中心
	public int getRCY()
	{
		return m_my * Map.m_ms + Map.m_ms / 2;
	}
	// [rx] 置く位置 (細単位)
	public int getRCX()
	{
		return m_mx * Map.m_ms + Map.m_ms / 2;
	}
	// 向き
	public abstract int getAngle();
}
