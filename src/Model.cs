
// プラグインのモデル（MainCanvas.m_modelPlugin がこの型で持つ）
internal class Model : JObject
{
}
