/// <summary>
/// 画面下の機能ボタン1個。キー名と機能名を持つ。
/// </summary>
internal class TUBtn
{
    public int m_iX;
    public int m_iY;
    public int m_iW;
    public int m_iH;
    public string m_sKey = "";
    public string m_sName = "";

    public void put(TUGrph tug)
    {
        // The border is drawn with width and height minus 1 so it stays inside the m_iW × m_iH
        // box.
        tug.setColor(0x333333);
        tug.m_g.fillRect(m_iX, m_iY, m_iW, m_iH);
        tug.setColor(0x999999);
        tug.m_g.drawRect(m_iX, m_iY, m_iW - 1, m_iH - 1);
        // The baseline is centred using the font height. For example, m_iY 400, m_iH 20 and height
        // 12 give 416. The name starts after the key plus one space.
        int y = m_iY + (m_iH + tug.m_font.getHeight()) / 2;
        tug.drawString(m_sKey, m_iX + 2, y, 0xffff66);
        tug.drawString(m_sName, m_iX + 2 + tug.getStringWidth(m_sKey + " "), y, 0xffffff);
    }
}
