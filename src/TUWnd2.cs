/// <summary>
/// 枠付きの窓とコマンド窓。add で作り、put で描く。コマンド窓は startCmd から endCmd まで見え、
/// m_ia2Pos が選ばれている文字列の番号。窓0は使わない。
/// </summary>
internal class TUWnd2 : TUWnd
{
    public static int[] m_iaF = new int[1];
    public static int[] m_ia2Pos = new int[1];
    public static sbyte[] m_sbaCmd = new sbyte[1];
    public static int s_iFontSize = 16;

    public static void init()
    {
        // Resets every parallel array to a single slot 0, which drops all windows.
        m_iaY = new int[1];
        m_iaX = new int[1];
        m_aText = new TUW_Text[1][];
        m_iaF = new int[1];
        m_ia2Pos = new int[1];
        m_sbaCmd = new sbyte[1];
    }

    /// <summary>
    /// 空いた番号に窓を作る。fは枠の色(-1で枠なし)。
    /// </summary>
    public static int add(int y, int x, int h, int w, int f)
    {
        int i;
        // Reuses the first erased slot from 1 upward, so window 0 is never handed out.
        for (i = 1; i < m_aText.Length; i++)
            if (m_aText[i] == null)
                break;
        if (i == m_aText.Length)
        {
            // All parallel arrays grow together so that index i is valid in each one. The new
            // entries start as 0.
            m_iaY = TUJLib.arrayresize(m_iaY, i + 1);
            m_iaX = TUJLib.arrayresize(m_iaX, i + 1);
            m_iaF = TUJLib.arrayresize(m_iaF, i + 1);
            m_ia2Pos = TUJLib.arrayresize(m_ia2Pos, i + 1);
            m_sbaCmd = TUJLib.arrayresize(m_sbaCmd, i + 1);
            TUW_Text[][] a = new TUW_Text[i + 1][];
            System.Array.Copy(m_aText, a, i);
            m_aText = a;
        }
        m_iaY[i] = y;
        m_iaX[i] = x;
        m_iaF[i] = f;
        m_ia2Pos[i] = 0;
        m_sbaCmd[i] = 0;
        m_aText[i] = new TUW_Text[0];
        return i;
    }

    public static void erase(int w)
    {
        // Clearing the texts frees the slot for add, and put and searchTextIndex then skip the
        // window.
        m_aText[w] = null;
        m_sbaCmd[w] = 0;
    }

    public static void _wm_size(int h, int w, int fs)
    {
        s_iFontSize = fs;
    }

    public static int getHeight(int w)
    {
        int n = 0;
        for (int i = 0; i < m_aText[w].Length; i++)
            n = System.Math.Max(n, m_aText[w][i].m_iRow + 1);
        // Rows times font size plus a 2-pixel margin on each side. Texts on rows 0 and 2 at font
        // size 16 give 3 × 16 + 4 = 52.
        return n * s_iFontSize + 4;
    }

    public static int getWidth(int w)
    {
        int n = 0;
        for (int i = 0; i < m_aText[w].Length; i++)
            n = System.Math.Max(n, m_aText[w][i].m_iCol + m_aText[w][i].getWidth());
        // The widest row is measured in half-width columns as column plus byte count. For example,
        // col 2 with 6 bytes at size 16 gives 8 × 8 + 4 = 68.
        return n * s_iFontSize / 2 + 4;
    }

    public static void put(int w)
    {
        if (m_aText[w] == null)
            return;
        if (m_iaF[w] >= 0)
        {
            // The window is filled black first, and then the frame is drawn in colour f.
            m_tug.setColor(0);
            m_tug.m_g.fillRect(m_iaX[w], m_iaY[w], getWidth(w), getHeight(w));
            m_tug.setColor(m_iaF[w]);
            m_tug.m_g.drawRect(m_iaX[w], m_iaY[w], getWidth(w), getHeight(w));
        }
        for (int i = 0; i < m_aText[w].Length; i++)
        {
            TUW_Text t = m_aText[w][i];
            // A text cell's top-left is the window corner plus the 2-pixel margin, with rows fs
            // high and columns fs/2 wide.
            t.put(m_iaY[w] + 2 + t.m_iRow * s_iFontSize, m_iaX[w] + 2 + t.m_iCol * s_iFontSize / 2, s_iFontSize);
        }
    }

    /// <summary>
    /// 見えているコマンド窓か。
    /// </summary>
    public static byte isCmd(int w)
    {
        return (byte)(m_sbaCmd[w] != 0 ? 1 : 0);
    }

    public static void startCmd(int w)
    {
        m_sbaCmd[w] = 1;
        m_ia2Pos[w] = 0;
        // The window needs at least one text. The highlight is shown by swapping that text's
        // colours.
        swapTextColor(w, 0);
    }

    public static void endCmd(int w)
    {
        if (m_sbaCmd[w] == 0)
            return;
        // Swaps the selected text back only while the command window is active, so a second call
        // does nothing.
        swapTextColor(w, m_ia2Pos[w]);
        m_sbaCmd[w] = 0;
    }

    static void setPos(int w, int p)
    {
        // The old selection is unswapped before the new one is swapped. When p equals the current
        // index, the two swaps cancel and the text stays highlighted.
        swapTextColor(w, m_ia2Pos[w]);
        m_ia2Pos[w] = p;
        swapTextColor(w, p);
    }

    public static void cmdUp(int w)
    {
        int n = m_aText[w].Length;
        // Adding n keeps the value non-negative before the modulo, so position 0 of 3 texts moves
        // to 2.
        setPos(w, (m_ia2Pos[w] + n - 1) % n);
    }

    public static void cmdDown(int w)
    {
        // Moving down from the last text wraps to text 0.
        setPos(w, (m_ia2Pos[w] + 1) % m_aText[w].Length);
    }

    /// <summary>
    /// 画面の(y, x)にある文字列の番号。無ければ -1。
    /// </summary>
    public static int searchTextIndex(int w, int y, int x)
    {
        if (m_aText[w] == null)
            return -1;
        for (int i = 0; i < m_aText[w].Length; i++)
        {
            TUW_Text t = m_aText[w][i];
            int ty = m_iaY[w] + 2 + t.m_iRow * s_iFontSize;
            int tx = m_iaX[w] + 2 + t.m_iCol * s_iFontSize / 2;
            // The hit box is at least one column wide, so an empty string can still be picked.
            if (y >= ty && y < ty + s_iFontSize && x >= tx && x < tx + System.Math.Max(1, t.getWidth()) * s_iFontSize / 2)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// (y, x)の文字列を選ぶ。選びが動いたときだけ 1 を返す。
    /// </summary>
    public static int cmdSet(int w, int y, int x)
    {
        int i = searchTextIndex(w, y, x);
        // A miss or the already selected text leaves the selection as it is and returns 0.
        if (i < 0 || i == m_ia2Pos[w])
            return 0;
        setPos(w, i);
        return 1;
    }
}
