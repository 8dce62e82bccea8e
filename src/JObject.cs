/// <summary>
/// モデルクラスの基底。
/// </summary>
internal class JObject
{
}
