/// <summary>
/// 画面の基底。大きさ、再描画、キーの表、IMEの入力、タイマーとマウスの受け口を持つ。
/// キーの表は番号ごとに、押された回で 1、押されたままキーの繰り返しが来た回で 2、
/// 押されたままでそれの無い回で 4 (& 3 で 0)、離れていれば 0。1回押すと 1 は1回だけ。
/// m_swaKeyは押されている時間(ms)。番号: 0上 1下 2左 3右 4決定 5取消 6[-] 7[+] 9終了
/// 11～19 F1～F9 (14,15はPageUp,PageDownも)。
/// </summary>
internal class CanvasEx
{
    public const int KEYS = 32;
    public static sbyte[] m_sbaKey = new sbyte[KEYS];
    public static short[] m_swaKey = new short[KEYS];
    /// <summary>窓が受けたキー。押されている間 1、前のscanKeyの後に押されたら 2、押されたままの繰り返しが来たら 4。</summary>
    public static sbyte[] s_sbaKeyIn = new sbyte[KEYS];
    public sbyte m_bWaitingPaint;

    public int getWidth()
    {
        return TUBase.s_iWidth;
    }

    public int getHeight()
    {
        return TUBase.s_iHeight;
    }

    /// <summary>
    /// 描き直しを頼む。描き終わるまでm_bWaitingPaintが立つ。
    /// </summary>
    public void repaint()
    {
        m_bWaitingPaint = 1;
        // Without a window, no paint will ever come to clear the flag, so it is cleared at once.
        if (Activity.s_o != null)
            Activity.s_o.requestPaint(this);
        else
            m_bWaitingPaint = 0;
    }

    /// <summary>
    /// 窓でキーiが押された。押されたままなら繰り返し。
    /// </summary>
    public static void keyDown(int i)
    {
        // The first press (bit 1 clear) ORs in 3, meaning held and new. A repeat while held ORs in
        // 4. So 0 becomes 3, and a repeat makes it 7.
        s_sbaKeyIn[i] |= (sbyte)(((s_sbaKeyIn[i] & 1) != 0) ? 4 : 3);
    }

    public static void keyUp(int i)
    {
        // Only the held bit is cleared. Bits 2 and 4 stay until scanKey, so a press and release
        // between two scans is still reported as 1.
        s_sbaKeyIn[i] &= ~1;
    }

    /// <summary>
    /// 窓が受けたキーをキーの表に写す。msは前の回からの時間。
    /// </summary>
    public void scanKey(int ms)
    {
        for (int i = 0; i < KEYS; i++)
        {
            int k = s_sbaKeyIn[i];
            // Only the held bit carries on to the next round; the new and repeat bits are used
            // once.
            s_sbaKeyIn[i] &= 1;
            if ((k & 2) != 0)
            {
                m_sbaKey[i] = 1;
                m_swaKey[i] = 0;
            }
            else if (k != 0)
            {
                // A key still held reads 2 if a repeat arrived since the last scan and 4 if not (k
                // = 1 gives 4). The held time is capped at 30000 ms so it fits in a short.
                m_sbaKey[i] = (sbyte)(((k & 4) != 0) ? 2 : 4);
                m_swaKey[i] = (short)System.Math.Min(30000, m_swaKey[i] + ms);
            }
            else
            {
                m_sbaKey[i] = 0;
                m_swaKey[i] = 0;
            }
        }
    }

    /// <summary>
    /// 文字入力を始める。入力された文字列はprocessIMEEventで返る。
    /// </summary>
    public void imeOn(J_String s, int a, int b)
    {
        Activity.s_o.startIME(this, s.ToString());
    }

    public virtual void wm_MouseMove() { }
    public virtual void wm_LButtonDown() { }
    public virtual void wm_LButtonUp() { }
    public virtual void wm_RButtonDown() { }
    public virtual void wm_MouseWheelDown() { }
    public virtual void wm_MouseWheelUp() { }
    /// <summary>
    /// The value returned is the delay in milliseconds before the window's timer calls wm_timer
    /// again.
    /// </summary>
    public virtual int wm_timer() { return 50; }
    public virtual unsafe void processIMEEvent(sbyte* s) { }
    public virtual void paint(Graphics g) { }
}
