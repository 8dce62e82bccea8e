using SD = System.Drawing;

/// <summary>
/// 2Dの描画先。System.Drawingで裏画面(m_bmp)に描き、unlockで窓に出す。
/// m_hDCはGDI関数(Module1)に渡すこの描画先のハンドル。
/// </summary>
internal class Graphics
{
    public int m_iColor;
    public unsafe HDC__* m_hDC;
    public SD.Bitmap m_bmp;
    public SD.Graphics m_g;
    public System.Windows.Forms.Control m_ctl;

    public Graphics() { }

    public unsafe Graphics(System.Windows.Forms.Control ctl)
    {
        m_ctl = ctl;
        Module1.DC dc = new Module1.DC();
        dc.m_g = this;
        m_hDC = (HDC__*)Module1.addGDI(dc);
    }

    /// <summary>
    /// 裏画面を窓の大きさに合わせる。
    /// </summary>
    public void resize(int w, int h)
    {
        if (w < 1 || h < 1 || (m_bmp != null && m_bmp.Width == w && m_bmp.Height == h))
            return;
        if (m_g != null) m_g.Dispose();
        if (m_bmp != null) m_bmp.Dispose();
        m_bmp = new SD.Bitmap(w, h);
        m_g = SD.Graphics.FromImage(m_bmp);
    }

    public SD.Color getColor()
    {
        return SD.Color.FromArgb(255, (m_iColor >> 16) & 255, (m_iColor >> 8) & 255, m_iColor & 255);
    }

    public virtual void drawLine(int x1, int y1, int x2, int y2)
    {
        using (SD.Pen p = new SD.Pen(getColor()))
            m_g.DrawLine(p, x1, y1, x2, y2);
    }

    public virtual void drawLine(int x1, int y1, int x2, int y2, int width)
    {
        using (SD.Pen p = new SD.Pen(getColor(), width))
            m_g.DrawLine(p, x1, y1, x2, y2);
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
        SD.Point[] pa = new SD.Point[n];
        for (int i = 0; i < n; i++)
            pa[i] = new SD.Point(xa[i], ya[i]);
        using (SD.SolidBrush b = new SD.SolidBrush(getColor()))
            m_g.FillPolygon(b, pa);
    }

    public virtual void @lock()
    {
        if (m_ctl != null)
            resize(m_ctl.ClientSize.Width, m_ctl.ClientSize.Height);
    }

    public virtual void unlock(byte a)
    {
        if (m_ctl == null || m_bmp == null)
            return;
        using (SD.Graphics g = m_ctl.CreateGraphics())
            g.DrawImageUnscaled(m_bmp, 0, 0);
    }
}
