/*
 * Draws 2D output into an off-screen bitmap with System.Drawing and copies it to the control on
 * unlock, after lock has sized the bitmap to the client area. Thin lines and rectangles go
 * straight to m_g. Wide lines and polygons go through beginShape and endShape. In plain 2D those
 * just use m_g. In Graphics_GL the shape is drawn into a transparent bitmap of its bounds,
 * uploaded to one shared texture and drawn as a quad at the next depth. Each beginShape must be
 * closed by endShape before the next, because the shape bitmap and position are single fields.
 */
using SD = System.Drawing;

/// <summary>
/// 2Dの描画先。System.Drawingで裏画面(m_bmp)に描き、unlockで窓に出す。
/// m_hDCはGDI関数(Module1)に渡すこの描画先のハンドル。
/// 3D の窓の描画先 Graphics_GL もこれを継ぎ、文字や多角形は beginShape/endShape で画像にして貼る。
/// </summary>
internal class Graphics
{
    public int m_iColor;
    public unsafe HDC__* m_hDC;
    public SD.Bitmap m_bmp;
    public SD.Graphics m_g;
    public System.Windows.Forms.Control m_ctl;

    private const uint GL_TEXTURE_2D = 0x0DE1;
    private const uint GL_TEXTURE_MAG_FILTER = 0x2800;
    private const uint GL_TEXTURE_MIN_FILTER = 0x2801;
    private const int GL_NEAREST = 0x2600;
    // beginShape の画像とその画面の位置、貼るときに使い回す GL のテクスチャ
    SD.Bitmap m_bmpShape;
    int m_iShapeX, m_iShapeY;
    /// <summary>
    /// Shared by all instances and created on first use.
    /// </summary>
    static uint s_uiShapeTex;

    public Graphics() { }

    public unsafe Graphics(System.Windows.Forms.Control ctl)
    {
        m_ctl = ctl;
        Module1.DC dc = new Module1.DC();
        dc.m_g = this;
        // Registers a DC that refers back to this object with Module1 and keeps the returned
        // handle as m_hDC.
        m_hDC = (HDC__*)Module1.addGDI(dc);
    }

    /// <summary>
    /// 裏画面を窓の大きさに合わせる。
    /// </summary>
    public void resize(int w, int h)
    {
        // Nothing is done when the size is invalid or unchanged. Otherwise the old contents are
        // discarded, and the Graphics is disposed before its bitmap.
        if (w < 1 || h < 1 || (m_bmp != null && m_bmp.Width == w && m_bmp.Height == h))
            return;
        if (m_g != null) m_g.Dispose();
        if (m_bmp != null) m_bmp.Dispose();
        m_bmp = new SD.Bitmap(w, h);
        m_g = SD.Graphics.FromImage(m_bmp);
    }

    public SD.Color getColor()
    {
        // Alpha is forced to 255 and the top byte of m_iColor is ignored, so 0x80FF0000 is opaque
        // red.
        return SD.Color.FromArgb(255, (m_iColor >> 16) & 255, (m_iColor >> 8) & 255, m_iColor & 255);
    }

    public virtual void drawLine(int x1, int y1, int x2, int y2)
    {
        using (SD.Pen p = new SD.Pen(getColor()))
            m_g.DrawLine(p, x1, y1, x2, y2);
    }

    public virtual void drawLine(int x1, int y1, int x2, int y2, int width)
    {
        // The pen width is also the margin, so the ends of the stroke are not clipped from the
        // shape bitmap.
        SD.Graphics g = beginShape(new SD.PointF[] { new SD.PointF(x1, y1), new SD.PointF(x2, y2) }, width);
        using (SD.Pen p = new SD.Pen(getColor(), width))
            g.DrawLine(p, x1, y1, x2, y2);
        endShape(g);
    }

    public virtual void fillRect(int x, int y, int width, int height)
    {
        using (SD.SolidBrush b = new SD.SolidBrush(getColor()))
            m_g.FillRectangle(b, x, y, width, height);
    }

    public virtual void drawRect(int x, int y, int width, int height)
    {
        using (SD.Pen p = new SD.Pen(getColor()))
            m_g.DrawRectangle(p, x, y, width, height);
    }

    public void fillPolygon(int[] xa, int[] ya, int n)
    {
        SD.PointF[] pa = new SD.PointF[n];
        for (int i = 0; i < n; i++)
            pa[i] = new SD.PointF(xa[i], ya[i]);
        SD.Graphics g = beginShape(pa, 1);
        using (SD.SolidBrush b = new SD.SolidBrush(getColor()))
            g.FillPolygon(b, pa);
        endShape(g);
    }

    /// <summary>
    /// 文字・多角形・太い線を描く System.Drawing の描画先。2D では裏画面 m_g。
    /// GL の描画先 (Graphics_GL) では画面の (x, y) から w×h の透明な画像を返す（座標は画面のまま）。
    /// 描いたら endShape に渡す。
    /// </summary>
    public SD.Graphics beginShape(int x, int y, int w, int h)
    {
        // In 2D, returning m_g makes endShape return at once.
        if (!(this is Graphics_GL))
            return m_g;
        m_bmpShape = new SD.Bitmap(System.Math.Max(1, w), System.Math.Max(1, h));
        m_iShapeX = x;
        m_iShapeY = y;
        SD.Graphics g = SD.Graphics.FromImage(m_bmpShape);
        // The translation lets callers keep drawing in screen coordinates.
        g.TranslateTransform(-x, -y);
        return g;
    }

    /// <summary>点 pa を m 画素の余白つきで囲む beginShape。</summary>
    public SD.Graphics beginShape(SD.PointF[] pa, float m)
    {
        float x0 = pa[0].X, y0 = pa[0].Y, x1 = x0, y1 = y0;
        // The first point seeds the bounds. For example, (10,20) and (30,5) with m = 1 give x 8, y
        // 3, width 25 and height 20, and the extra pixels cover rounding.
        for (int i = pa.Length - 1; i > 0; i--)
        {
            x0 = System.Math.Min(x0, pa[i].X);
            y0 = System.Math.Min(y0, pa[i].Y);
            x1 = System.Math.Max(x1, pa[i].X);
            y1 = System.Math.Max(y1, pa[i].Y);
        }
        return beginShape((int)(x0 - m) - 1, (int)(y0 - m) - 1, (int)(x1 - x0 + m * 2) + 3, (int)(y1 - y0 + m * 2) + 3);
    }

    /// <summary>
    /// beginShape の画像を GL のテクスチャにして、Graphics_GL が矩形と同じく描くたびに進める奥行き
    /// m_iDSCnt の四角形として貼る（透明なところは下が見える）。2D では何もしない。
    /// </summary>
    public unsafe void endShape(SD.Graphics g)
    {
        // Recognizes the 2D case set up by beginShape.
        if (g == m_g)
            return;
        g.Dispose();
        Graphics_GL gl = (Graphics_GL)this;
        int w = m_bmpShape.Width, h = m_bmpShape.Height;
        if (s_uiShapeTex == 0)
        {
            uint t;
            Module1.glGenTextures(1, &t);
            s_uiShapeTex = t;
        }
        Module1.glBindTexture(GL_TEXTURE_2D, s_uiShapeTex);
        // Nearest filtering keeps the 1:1 pixels unblurred.
        Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MIN_FILTER, GL_NEAREST);
        Module1.glTexParameteri(GL_TEXTURE_2D, GL_TEXTURE_MAG_FILTER, GL_NEAREST);
        // 32bppArgb の1行は w*4 バイトで、メモリ上 B, G, R, A の順。上の行が t=0
        SD.Imaging.BitmapData bd = m_bmpShape.LockBits(new SD.Rectangle(0, 0, w, h), SD.Imaging.ImageLockMode.ReadOnly,
                SD.Imaging.PixelFormat.Format32bppArgb);
        Module1.glTexImage2D(GL_TEXTURE_2D, 0, 0x1908 /*GL_RGBA*/, w, h, 0, 0x80E1 /*GL_BGRA*/, 0x1401 /*GL_UNSIGNED_BYTE*/, (int*)bd.Scan0);
        m_bmpShape.UnlockBits(bd);
        m_bmpShape.Dispose();
        m_bmpShape = null;
        gl.initOGL();
        int z = gl.m_iDSCnt++;
        // Converts from top-down bitmap y to bottom-up GL y. With height 480, y 100 and h 20, the
        // quad spans 360 to 380.
        int y = TUBase.s_iHeight - m_iShapeY;
        // 左下から反時計回り（裏向きの面は消される）
        float[] v = { m_iShapeX, y - h, z, m_iShapeX + w, y - h, z, m_iShapeX + w, y, z, m_iShapeX, y, z };
        // The bottom vertices take t = 1 because bitmap row 0 is the top.
        float[] tc = { 0, 1, 1, 1, 1, 0, 0, 0 };
        Module1.glEnable(GL_TEXTURE_2D);
        Graphics3D.m_glColor3f(0xffffff);
        // Blending is on only for this quad, so transparent pixels leave what is underneath.
        TUOGL.setBlend(1);
        TUOGL.drawArrays(0x0007 /*GL_QUADS*/, v, null, tc, null);
        TUOGL.setBlend(0);
        Module1.glDisable(GL_TEXTURE_2D);
    }

    public virtual void @lock()
    {
        if (m_ctl != null)
            resize(m_ctl.ClientSize.Width, m_ctl.ClientSize.Height);
    }

    public virtual void unlock(byte a)
    {
        // Nothing is shown without a control or before the first resize.
        if (m_ctl == null || m_bmp == null)
            return;
        using (SD.Graphics g = m_ctl.CreateGraphics())
            g.DrawImageUnscaled(m_bmp, 0, 0);
    }
}
