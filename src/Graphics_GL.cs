/// <summary>
/// Draws 2D lines and filled rectangles through TUOGL in window pixels, flipping y so callers
/// measure from the top. Each draw reloads a pixel-sized orthographic projection and takes the next
/// m_iDSCnt value as its command number; lock and unlock reset that counter to -2000, and unlock
/// also flushes and swaps the window's buffers.
/// </summary>
internal class Graphics_GL : Graphics
{
	private const uint GL_MODELVIEW = 0x1700;
	private const uint GL_PROJECTION = 0x1701;

	public static uint[] m_glia = new uint[65535];
	public int m_iDSCnt;

	public void initOGL()
	{
		Module1.glMatrixMode(GL_PROJECTION);
		Module1.glLoadIdentity();
		Module1.glOrtho(0, TUBase.s_iWidth - 1, 0, TUBase.s_iHeight - 1, 0, 32767);
		Module1.glMatrixMode(GL_MODELVIEW);
		Module1.glLoadIdentity();
	}

	public override void drawLine(int x1, int y1, int x2, int y2)
	{
		initOGL();
		int cmd = m_iDSCnt++;
		TUOGL.drawLine(x1, TUBase.s_iHeight - y1, cmd, x2, TUBase.s_iHeight - y2, m_iColor);
	}

	public override void fillRect(int x, int y, int width, int height)
	{
		initOGL();
		int cmd = m_iDSCnt++;
		TUOGL.fillRect(x, TUBase.s_iHeight - y, cmd, width, -height, m_iColor);
	}

	/// <summary>
	/// Swaps the low and high bytes: 0x112233 becomes 0x332211.
	/// </summary>
	public int toGLColor(int c)
	{
		int c1, c2, c3;
		c1 = c >> 16;
		c2 = (c >> 8) & 0xff;
		c3 = c & 0xff;
		int cgl = (c3 << 16) | (c2 << 8) | c1;
		return cgl;
	}

	public override void drawRect(int x, int y, int width, int height)
	{
		drawLine(x, y, x + width, y);
		drawLine(x, y, x, y + height);
		drawLine(x + width, y, x + width, y + height);
		drawLine(x, y + height, x + width, y + height);
	}

	public override void @lock()
	{
		m_iDSCnt = -2000;
	}

	public override unsafe void unlock(byte a)
	{
		Module1.glFlush();
		Module1.SwapBuffers(Module1.wglGetCurrentDC());
		m_iDSCnt = -2000;
	}
}
