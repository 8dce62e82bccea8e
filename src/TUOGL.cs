
// OpenGL の描画の下請け（Graphics3D, Graphics_GL から呼ぶ）
internal class TUOGL : JObject
{
	private const uint GL_LIGHTING = 0x0B50;
	private const uint GL_BLEND = 0x0BE2;
	private const uint GL_SRC_ALPHA = 0x0302;
	private const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
	private const uint GL_FRONT_AND_BACK = 0x0408;
	private const uint GL_AMBIENT_AND_DIFFUSE = 0x1602;

	public static int s_iMaterial = -1;		// 最後に設定した材質の色（-1:未設定）

	/// <summary>1 で半透明の合成を有効、0 で無効にする。</summary>
	public static void setBlend(byte b)
	{
		if (b != 0)
		{
			Module1.glEnable(GL_BLEND);
			Module1.glBlendFunc(GL_SRC_ALPHA, GL_ONE_MINUS_SRC_ALPHA);
		}
		else
		{
			Module1.glDisable(GL_BLEND);
		}
	}

	/// <summary>1 で光源計算を有効、0 で無効にする。</summary>
	public static void setLighting(byte b)
	{
		if (b != 0)
			Module1.glEnable(GL_LIGHTING);
		else
			Module1.glDisable(GL_LIGHTING);
	}

	/// <summary>
	/// 材質の色 0xRRGGBB を設定する。s_iMaterial と同じ色なら何もしない。
	/// </summary>
	public static void m_glMaterialfv(int c)
	{
		if (c == s_iMaterial)
			return;
		s_iMaterial = c;
		float[] f = new float[4];
		f[0] = ((c >> 16) & 0xff) / 255.0f;
		f[1] = ((c >> 8) & 0xff) / 255.0f;
		f[2] = (c & 0xff) / 255.0f;
		f[3] = 1.0f;
		Module1.glMaterialfv(GL_FRONT_AND_BACK, GL_AMBIENT_AND_DIFFUSE, f);
	}

	/// <summary>
	/// mode で頂点を描く。normal, tex, color は null なら渡さない（色は頂点ごとの rgb）。
	/// </summary>
	public static void drawArrays(uint mode, float[] vertex, float[] normal, float[] tex, float[] color)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// 画面座標（左下が原点）で線を引く。cmd は Graphics_GL が描くたびに進める番号。
	/// </summary>
	public static void drawLine(int x1, int y1, int cmd, int x2, int y2, int color)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// 画面座標（左下が原点）で矩形を塗る。height が負なら下へ伸びる。
	/// </summary>
	public static void fillRect(int x, int y, int cmd, int width, int height, int color)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>ディスプレイリスト list を1つ消す。</summary>
	public static void _glDeleteLists(int list)
	{
		Module1.glDeleteLists((uint)list, 1);
	}

	public static void _glPixelTransferi(int v)
	{
		throw new System.NotImplementedException();
	}
}
