
// Graphics3D の残り（Graphics3D.cs が呼ぶ色の設定）
internal partial class Graphics3D
{
	/// <summary>色 0xRRGGBB を不透明で設定する。</summary>
	public static void m_glColor3f(int c)
	{
		Module1.glColor3f(((c >> 16) & 0xff) / 255.0f, ((c >> 8) & 0xff) / 255.0f, (c & 0xff) / 255.0f);
	}

	/// <summary>
	/// 色 0xRRGGBB を Primitive.setTransparency の透明度 tr と合わせて設定する（半透明描画）。
	/// tr は透ける割合の百分率で、25 なら不透明度 0.75 で重ねる。
	/// </summary>
	public static void m_glColor4f(int c, float tr)
	{
		Module1.glColor4f(((c >> 16) & 0xff) / 255.0f, ((c >> 8) & 0xff) / 255.0f, (c & 0xff) / 255.0f,
				1.0f - tr / 100.0f);
	}
}
