using SD = System.Drawing;

/// <summary>
/// 描画の道具。m_g(Graphics)に色、フォント、文字、多角形を描く。文字のyはベースライン。
/// </summary>
internal class TUGrph
{
    public Graphics m_g;
    public DJFont m_font;

    public void setColor(int c)
    {
        m_g.m_iColor = c & 0xffffff;
    }

    public void setFont(DJFont f)
    {
        m_font = f;
    }

    public int getStringWidth(string s)
    {
        return new J_String(s).getBytes().Length * m_font.getHeight() / 2;
    }

    public void drawString(string s, int x, int y, int c)
    {
        using (SD.SolidBrush b = new SD.SolidBrush(SD.Color.FromArgb(255, (c >> 16) & 255, (c >> 8) & 255, c & 255)))
            m_g.m_g.DrawString(s, m_font.m_font, b, x, y - m_font.getHeight());
    }

    /// <summary>
    /// ca[off]からlen文字を描く。fcに0x1000000が立っていれば、文字の後ろをbcで塗る。
    /// </summary>
    public void drawStringEx(char[] ca, int off, int len, int x, int y, int mw, int mh, int bc, int fc)
    {
        string s = new string(ca, off, len);
        if ((fc & 0x1000000) != 0)
        {
            setColor(bc);
            m_g.fillRect(x, y - m_font.getHeight(), getStringWidth(s), m_font.getHeight());
        }
        drawString(s, x, y, fc & 0xffffff);
    }

    public void drawStringEx(char[] ca, int x, int y, int mw, int mh, int bc, int fc)
    {
        drawStringEx(ca, 0, ca.Length, x, y, mw, mh, bc, fc);
    }

    public void drawLineD(float x1, float y1, float x2, float y2, float w)
    {
        using (SD.Pen p = new SD.Pen(m_g.getColor(), w))
            m_g.m_g.DrawLine(p, x1, y1, x2, y2);
    }

    static SD.Point[] toPoints(int[] pia)
    {
        SD.Point[] pa = new SD.Point[pia.Length / 2];
        for (int i = 0; i < pa.Length; i++)
            pa[i] = new SD.Point(pia[i * 2 + 1], pia[i * 2]);
        return pa;
    }

    /// <summary>
    /// piaは y, x の組の並び。
    /// </summary>
    public void fillPolygon(int[] pia)
    {
        using (SD.SolidBrush b = new SD.SolidBrush(m_g.getColor()))
            m_g.m_g.FillPolygon(b, toPoints(pia));
    }

    public void drawPolyline(int[] pia)
    {
        using (SD.Pen p = new SD.Pen(m_g.getColor()))
            m_g.m_g.DrawLines(p, toPoints(pia));
    }

    public void setPixel(int x, int y, int c)
    {
        setColor(c);
        setPixel(x, y);
    }

    public void setPixel(int x, int y)
    {
        m_g.fillRect(x, y, 1, 1);
    }
}
