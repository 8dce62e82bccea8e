
// OpenGL の描画の下請け（Graphics3D, Graphics_GL から呼ぶ）
internal class TUOGL : JObject
{
	private const uint GL_LIGHTING = 0x0B50;
	private const uint GL_BLEND = 0x0BE2;
	private const uint GL_SRC_ALPHA = 0x0302;
	private const uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
	private const uint GL_FRONT_AND_BACK = 0x0408;
	private const uint GL_AMBIENT_AND_DIFFUSE = 0x1602;
	private const uint GL_LINES = 0x0001;
	private const uint GL_QUADS = 0x0007;
	private const uint GL_FLOAT = 0x1406;
	private const uint GL_VERTEX_ARRAY = 0x8074;
	private const uint GL_NORMAL_ARRAY = 0x8075;
	private const uint GL_COLOR_ARRAY = 0x8076;
	private const uint GL_TEXTURE_COORD_ARRAY = 0x8078;
	private const uint GL_COLOR_MATERIAL = 0x0B57;
	private const uint GL_MAP_COLOR = 0x0D10;

	/// <summary>
	/// The value is shared by every caller. m_glMaterialfv skips the GL call while the requested
	/// colour equals it. Setting it back to -1 forces the next call through.
	/// </summary>
	public static int s_iMaterial = -1;		// 最後に設定した材質の色（-1:未設定）

	/// <summary>1 で半透明の合成を有効、0 で無効にする。</summary>
	public static void setBlend(byte b)
	{
		if (b != 0)
		{
			Module1.glEnable(GL_BLEND);
			// Output is source × alpha plus destination × (1 − alpha).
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
		// For example, 0xFF8000 becomes (1.0, 0.502, 0.0, 1.0). Alpha is always 1.
		f[0] = ((c >> 16) & 0xff) / 255.0f;
		f[1] = ((c >> 8) & 0xff) / 255.0f;
		f[2] = (c & 0xff) / 255.0f;
		f[3] = 1.0f;
		Module1.glMaterialfv(GL_FRONT_AND_BACK, GL_AMBIENT_AND_DIFFUSE, f);
	}

	/// <summary>
	/// mode で頂点を描く。normal, tex, color は null なら渡さない（色は頂点ごとの rgb）。
	/// 頂点の色は光源計算の材質にもなる（GL_COLOR_MATERIAL）。
	/// </summary>
	public static unsafe void drawArrays(uint mode, float[] vertex, float[] normal, float[] tex, float[] color)
	{
		// Pinning a null array gives a null pointer, which is what the null checks below test.
		fixed (float* v = vertex, n = normal, t = tex, c = color)
		{
			Module1.glEnableClientState(GL_VERTEX_ARRAY);
			Module1.glVertexPointer(3, GL_FLOAT, 0, v);
			if (n != null)
			{
				Module1.glEnableClientState(GL_NORMAL_ARRAY);
				Module1.glNormalPointer(GL_FLOAT, 0, n);
			}
			if (t != null)
			{
				Module1.glEnableClientState(GL_TEXTURE_COORD_ARRAY);
				Module1.glTexCoordPointer(2, GL_FLOAT, 0, t);
			}
			if (c != null)
			{
				Module1.glEnable(GL_COLOR_MATERIAL);
				Module1.glEnableClientState(GL_COLOR_ARRAY);
				Module1.glColorPointer(3, GL_FLOAT, 0, c);
			}
			// The vertex count is the float count divided by 3, so vertex must not be null.
			Module1.glDrawArrays(mode, 0, vertex.Length / 3);
			// Every client array and GL_COLOR_MATERIAL is switched off afterwards, whichever ones
			// were switched on, so the next call starts from the same state.
			Module1.glDisableClientState(GL_VERTEX_ARRAY);
			Module1.glDisableClientState(GL_NORMAL_ARRAY);
			Module1.glDisableClientState(GL_TEXTURE_COORD_ARRAY);
			Module1.glDisableClientState(GL_COLOR_ARRAY);
			Module1.glDisable(GL_COLOR_MATERIAL);
		}
	}

	/// <summary>
	/// 画面座標（左下が原点）で線を引く。cmd は Graphics_GL が描くたびに進める番号で、奥行き z
	/// になる（glOrtho の 0～-32767 の内側）。後に描いたものほど手前に来る。
	/// </summary>
	public static void drawLine(int x1, int y1, int cmd, int x2, int y2, int color)
	{
		Graphics3D.m_glColor3f(color);
		// Both ends use cmd as z, so the line lies at a single depth.
		float[] v = { x1, y1, cmd, x2, y2, cmd };
		drawArrays(GL_LINES, v, null, null, null);
	}

	/// <summary>
	/// 画面座標（左下が原点）で矩形を塗る。height が負なら下へ伸びる。cmd は drawLine と同じ奥行き。
	/// </summary>
	public static void fillRect(int x, int y, int cmd, int width, int height, int color)
	{
		// 裏向きの面は消される（GL_CULL_FACE）ので、下の辺から反時計回りに並べる
		int y1 = y + height;
		// A negative height swaps the edges. For example, y=10 and height=-5 give y=5 and y1=10.
		if (height < 0)
		{
			y1 = y;
			y += height;
		}
		Graphics3D.m_glColor3f(color);
		// The corners go (x,y), (x+w,y), (x+w,y1), (x,y1), which is counter-clockwise when y1 > y
		// and width is positive.
		float[] v = { x, y, cmd, x + width, y, cmd, x + width, y1, cmd, x, y1, cmd };
		drawArrays(GL_QUADS, v, null, null, null);
	}

	/// <summary>ディスプレイリスト list を1つ消す。</summary>
	public static void _glDeleteLists(int list)
	{
		// Deletes exactly one list, starting at the given name.
		Module1.glDeleteLists((uint)list, 1);
	}

	/// <summary>画素の転送で色の表引きをするか（GL_MAP_COLOR）。</summary>
	public static void _glPixelTransferi(int v)
	{
		Module1.glPixelTransferi(GL_MAP_COLOR, v);
	}
}
