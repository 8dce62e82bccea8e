/// <summary>
/// 文字列の一覧の画面。上下で選び(m_pos)、決定か取消で閉じる。m_startは一番上に見える行。
/// </summary>
internal class ListViewEx : CanvasEx
{
    public DJFont m_font;
    public string[] m_sa = new string[0];
    public int m_start;
    public int m_pos;

    public ListViewEx(DJFont font)
    {
        m_font = font;
    }

    public void setAdapter(string[] sa)
    {
        m_sa = sa;
    }

    public int getLines()
    {
        // Gives at least one row even when the canvas is shorter than a font line, so the
        // scrolling arithmetic never works with zero rows.
        return System.Math.Max(1, getHeight() / m_font.getHeight());
    }

    public override int wm_timer()
    {
        scanKey(50);
        int p = m_pos;
        // Key slots 1 and 0 move the selection down and up, held inside the list bounds; slots 4
        // and 5 close the view without a repaint.
        if (m_sbaKey[1] == 1 && m_pos < m_sa.Length - 1)
            m_pos++;
        if (m_sbaKey[0] == 1 && m_pos > 0)
            m_pos--;
        if (m_pos < m_start)
            m_start = m_pos;
        // Scrolls so the selection becomes the last visible row, e.g. m_pos 12 with 10 lines gives
        // m_start 3.
        if (m_pos >= m_start + getLines())
            m_start = m_pos - getLines() + 1;
        if (m_sbaKey[4] == 1 || m_sbaKey[5] == 1)
            TUScreen.s_bClose = 1;
        else if (p != m_pos)
            repaint();
        return 50;
    }

    public override void wm_LButtonUp()
    {
        // Maps the clicked row to an item; a click below the last item changes nothing and keeps
        // the view open.
        int i = m_start + TUBase.m_iMouseY / m_font.getHeight();
        if (i < m_sa.Length)
        {
            m_pos = i;
            TUScreen.s_bClose = 1;
        }
    }

    public override void paint(Graphics g)
    {
        g.@lock();
        TUGrph tug = new TUGrph();
        tug.m_g = g;
        tug.setFont(m_font);
        tug.setColor(0);
        g.fillRect(0, 0, getWidth(), getHeight());
        int h = m_font.getHeight();
        for (int i = m_start; i < m_sa.Length && i < m_start + getLines(); i++)
        {
            int y = (i - m_start) * h;
            if (i == m_pos)
            {
                tug.setColor(0x335577);
                g.fillRect(0, y, getWidth(), h);
            }
            tug.drawString(m_sa[i], 2, y + h, 0xffffff);
        }
        g.unlock(1);
        // Clears the pending-paint flag only after the frame is unlocked.
        m_bWaitingPaint = 0;
    }
}
