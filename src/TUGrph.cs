/*
 * Draws text, filled polygons, polylines and thick lines onto the Graphics held in m_g. Each shape
 * is wrapped in m_g.beginShape and m_g.endShape, and the System.Drawing surface that beginShape
 * returns for the covered area is what actually receives the drawing. Colours are 0xRRGGBB ints.
 * setColor stores the low 24 bits on m_g, and polygons and lines read that colour back through
 * m_g.getColor(), while drawString takes its own colour argument. Text width is estimated as half
 * the font height per byte of the J_String encoding. That estimate sizes both the background fill
 * and the shape area.
 */
using SD = System.Drawing;

/// <summary>
/// 描画の道具。m_g(Graphics)に色、フォント、文字、多角形を描く。文字のyはベースライン。
/// 文字・多角形・太い線は m_g.beginShape の描画先に描く（3D の窓では画像にして貼られる）。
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
        int h = m_font.getHeight();
        // The shape area starts one font height above the baseline y and reaches h extra pixels to
        // the right and h/2 below the baseline.
        SD.Graphics g = m_g.beginShape(x, y - h, getStringWidth(s) + h, h + h / 2);
        using (SD.SolidBrush b = new SD.SolidBrush(SD.Color.FromArgb(255, (c >> 16) & 255, (c >> 8) & 255, c & 255)))
            g.DrawString(s, m_font.m_font, b, x, y - h);
        m_g.endShape(g);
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
        SD.Graphics g = m_g.beginShape(new SD.PointF[] { new SD.PointF(x1, y1), new SD.PointF(x2, y2) }, w);
        using (SD.Pen p = new SD.Pen(m_g.getColor(), w))
            g.DrawLine(p, x1, y1, x2, y2);
        m_g.endShape(g);
    }

    static SD.PointF[] toPoints(int[] pia)
    {
        SD.PointF[] pa = new SD.PointF[pia.Length / 2];
        for (int i = 0; i < pa.Length; i++)
            pa[i] = new SD.PointF(pia[i * 2 + 1], pia[i * 2]);
        return pa;
    }

    /// <summary>
    /// piaは y, x の組の並び。
    /// </summary>
    public void fillPolygon(int[] pia)
    {
        SD.PointF[] pa = toPoints(pia);
        SD.Graphics g = m_g.beginShape(pa, 1);
        using (SD.SolidBrush b = new SD.SolidBrush(m_g.getColor()))
            g.FillPolygon(b, pa);
        m_g.endShape(g);
    }

    public void drawPolyline(int[] pia)
    {
        SD.PointF[] pa = toPoints(pia);
        SD.Graphics g = m_g.beginShape(pa, 1);
        using (SD.Pen p = new SD.Pen(m_g.getColor()))
            g.DrawLines(p, pa);
        m_g.endShape(g);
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
