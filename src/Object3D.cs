
// 3Dオブジェクトの基底（DoJa の Object3D に当たる）
// MainCanvas.m_texPlugin がこの型で持つ。
internal class Object3D : JObject
{
}
