/// <summary>
/// 窓の中の文字列1個。位置は窓の中の行と半角の桁。
/// </summary>
internal class TUW_Text
{
    public static TUGrph m_tug;

    public string m_s = "";
    public int m_iFC = 0xffffff;
    public int m_iBC = -1;
    public int m_iRow;
    public int m_iCol;

    public static void swapColor(TUW_Text t)
    {
        int c = t.m_iFC;
        t.m_iFC = t.m_iBC < 0 ? 0 : t.m_iBC;
        t.m_iBC = c;
    }

    public int getWidth()
    {
        return new J_String(m_s).getBytes().Length;
    }

    /// <summary>
    /// fcに0x2000000が立っていれば、文字ではなくその色の四角を描く。
    /// </summary>
    public void put(int y, int x, int fs)
    {
        int w = getWidth() * fs / 2;
        if (m_iBC >= 0)
        {
            m_tug.setColor(m_iBC);
            m_tug.m_g.fillRect(x, y, w, fs);
        }
        if ((m_iFC & 0x2000000) != 0)
        {
            m_tug.setColor(m_iFC);
            m_tug.m_g.fillRect(x, y + 1, w, fs - 2);
            return;
        }
        m_tug.drawString(m_s, x, y + fs, m_iFC & 0xffffff);
    }
}
