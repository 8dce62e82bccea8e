
//──────────────────────────────────────

// 地図に置かれる物 (建物・駅舎・田んぼ・林) の基底。Put3D が3Dで置くときに使う。
internal abstract class BaseBuild : JObject
{
	// [ry] 置く位置 (細単位)
	public abstract int getRCY();
	// [rx] 置く位置 (細単位)
	public abstract int getRCX();
	// 向き
	public abstract int getAngle();
}
