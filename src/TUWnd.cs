/// <summary>
/// 文字の窓。窓は番号で呼び、位置(m_iaY, m_iaX 画面の左上)と文字列(TUW_Text)の並びを持つ。
/// </summary>
internal class TUWnd
{
    public static TUGrph m_tug;
    public static int[] m_iaY = new int[1];
    public static int[] m_iaX = new int[1];
    /// <summary>
    /// Indexed as [window][text]. Slot 0 exists from the start.
    /// </summary>
    public static TUW_Text[][] m_aText = new TUW_Text[1][];

    public static TUW_Text getText(int w, int i)
    {
        // m_aText[w] must not be null. Missing texts are added one at a time, each with its row
        // set to its index, so setString(w, 3, …) on an empty window creates rows 0 to 3.
        while (m_aText[w].Length <= i)
        {
            TUW_Text t = new TUW_Text();
            t.m_iRow = m_aText[w].Length;
            TUW_Text[] a = new TUW_Text[m_aText[w].Length + 1];
            System.Array.Copy(m_aText[w], a, m_aText[w].Length);
            a[a.Length - 1] = t;
            m_aText[w] = a;
        }
        return m_aText[w][i];
    }

    public static void setString(int w, int i, string s)
    {
        getText(w, i).m_s = s;
    }

    public static void setString(int w, int i, J_String s)
    {
        // The J_String is stored through its ToString().
        setString(w, i, s.ToString());
    }

    public static void setString(int w, int i, char[] ca)
    {
        setString(w, i, new string(ca));
    }

    public static void setString(int w, int i, char[] ca, int off, int len)
    {
        setString(w, i, new string(ca, off, len));
    }

    public static void setTextFC(int w, int i, int c)
    {
        getText(w, i).m_iFC = c;
    }

    public static void swapTextColor(int w, int i)
    {
        TUW_Text.swapColor(getText(w, i));
    }
}
