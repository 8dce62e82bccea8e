/*
 * Builds a pixel-sized font whose height comes from the screen height and a size code, and uses
 * the first installed family with "Gothic" in its name, or the generic sans-serif family if none
 * has it.
 */
using SD = System.Drawing;

/// <summary>
/// フォント。getFontの種類コードは 0x70100000 に大きさ(0x100 小, 0x200 中, 0x400 大)を足したもの。
/// 大きさは画面の高さから決める。
/// </summary>
internal class DJFont
{
    public SD.Font m_font;
    public int m_iHeight;

    public DJFont(int h)
    {
        m_iHeight = h;
        // The glyph size is three quarters of the line height: h = 20 gives a 15-pixel font, and
        // integer division rounds down.
        m_font = new SD.Font(getFamily(), h * 3 / 4, SD.FontStyle.Regular, SD.GraphicsUnit.Pixel);
    }

    static string getFamily()
    {
        foreach (SD.FontFamily f in SD.FontFamily.Families)
            if (f.Name.IndexOf("Gothic") >= 0)
                return f.Name;
        return SD.FontFamily.GenericSansSerif.Name;
    }

    public static DJFont getFont(int type, int a, int b)
    {
        // A 600-pixel screen gives 20; small makes it 15, large makes it 30. The minimum of 8 is
        // applied after scaling.
        int h = TUBase.s_iHeight / 30;
        if ((type & 0xf00) == 0x100) h = h * 3 / 4;
        if ((type & 0xf00) == 0x400) h = h * 3 / 2;
        if (h < 8) h = 8;
        return new DJFont(h);
    }

    public int getHeight() { return m_iHeight; }
}
