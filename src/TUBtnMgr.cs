/// <summary>
/// 画面下の機能ボタンの並び。i番目からn個のボタンに位置と大きさを付ける。
/// </summary>
internal class TUBtnMgr
{
    /// <summary>
    /// init replaces the whole array. The setters index it directly, so i+n must not exceed the
    /// count given to init.
    /// </summary>
    public static TUBtn[] s_btn = new TUBtn[0];

    public static void init(int n)
    {
        s_btn = new TUBtn[n];
        for (int i = 0; i < n; i++)
            s_btn[i] = new TUBtn();
    }

    public static void setString(int i, string key, string name)
    {
        s_btn[i].m_sKey = key;
        s_btn[i].m_sName = name;
    }

    public static void setWidth(int i, int w, int n)
    {
        // setWidth, setY and setHeight all give one value to buttons i..i+n-1.
        for (int j = i; j < i + n; j++)
            s_btn[j].m_iW = w;
    }

    /// <summary>
    /// Places n buttons in a row with step w. For example, i 2, x 10, n 3, w 80 put buttons 2, 3
    /// and 4 at 10, 90 and 170. w is only the step and does not set the widths.
    /// </summary>
    public static void setX(int i, int x, int n, int w)
    {
        for (int j = 0; j < n; j++)
            s_btn[i + j].m_iX = x + w * j;
    }

    public static void setY(int i, int y, int n)
    {
        for (int j = i; j < i + n; j++)
            s_btn[j].m_iY = y;
    }

    public static void setHeight(int i, int h, int n)
    {
        for (int j = i; j < i + n; j++)
            s_btn[j].m_iH = h;
    }

    public static void put(TUGrph tug)
    {
        // Draws every button in index order, including ones never given a position or size.
        for (int i = 0; i < s_btn.Length; i++)
            s_btn[i].put(tug);
    }
}
