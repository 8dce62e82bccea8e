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
        // A background of -1 (none) becomes black text. For example, white on none turns into
        // black text on a white background.
        t.m_iFC = t.m_iBC < 0 ? 0 : t.m_iBC;
        t.m_iBC = c;
    }

    public int getWidth()
    {
        return new J_String(m_s).getBytes().Length;
    }

    /// <summary>
    /// fcに0x2000000が立っていれば、その色の四角を描き、文字はその上に明るい色なら黒、暗ければ白で描く。
    /// </summary>
    public void put(int y, int x, int fs)
    {
        // Width is the byte count of the string times half the font size.
        int w = getWidth() * fs / 2;
        int fc = m_iFC & 0xffffff;
        if (m_iBC >= 0)
        {
            m_tug.setColor(m_iBC);
            m_tug.m_g.fillRect(x, y, w, fs);
        }
        if ((m_iFC & 0x2000000) != 0)
        {
            m_tug.setColor(fc);
            m_tug.m_g.fillRect(x, y + 1, w, fs - 2);
            // The weights sum to 10, so 1280 corresponds to an average channel of 128. 0x808080
            // gets black text and 0x7F7F7F gets white.
            fc = (((fc >> 16) & 0xff) * 3 + ((fc >> 8) & 0xff) * 6 + (fc & 0xff) >= 1280) ? 0 : 0xffffff;
        }
        // drawString takes a baseline, so the top y plus fs puts the text inside the cell.
        m_tug.drawString(m_s, x, y + fs, fc);
    }
}
