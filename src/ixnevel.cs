

/// <summary>
/// Sends timer and mouse events to the screen on top of TUScreen's stack and records mouse button
/// states in TUBase. createListView builds a list view and pushes it, so it receives those later
/// events. With no current screen, wm_timer returns 300; otherwise it returns the screen's own
/// value and pops that screen once it sets s_bClose.
/// </summary>
internal class ixnevel : IApplication
{
    public ListViewEx createListView(string[] sa, DJFont font, int start, int pos) {
        ListViewEx lv = null;
        lv = new ListViewEx(font);
        lv.m_start = start;
        lv.m_pos = pos;
        lv.setAdapter(sa);
        setCurrentListView(lv);
        return lv;
    }

    public void setCurrentListView(ListViewEx lv) {
        TUScreen.pushCurrent(lv);
    }

    public unsafe void terminate() {
        Module1.SendMessage(Activity.s_hWnd, 2u, 0u, 0);
    }

    public int wm_timer() {
        if (TUScreen.s_vCurrent == null)
        {
            return 300;
        }
        int id = TUScreen.s_vCurrent.wm_timer();
        // The flag is reset before popping, so one close request removes exactly one screen.
        if (TUScreen.s_bClose != 0)
        {
            TUScreen.s_bClose = 0;
            TUScreen.popCurrent();
            TUScreen.s_vCurrent.m_bWaitingPaint = 0;
        }
        return id;
    }

    public void wm_LButtonDown() {
        TUBase.m_iMouseL = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_LButtonDown();
        }
    }

    public void wm_LButtonUp() {
        // A press stores 1 and a release stores -1.
        TUBase.m_iMouseL = -1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_LButtonUp();
        }
    }

    public void wm_MButtonDown() {
        TUBase.m_iMouseM = 1;
    }

    public void wm_RButtonDown() {
        TUBase.m_iMouseR = 1;
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_RButtonDown();
        }
    }

    public void wm_MouseMove() {
        if (TUScreen.s_vCurrent != null)
        {
            TUScreen.s_vCurrent.wm_MouseMove();
        }
    }

    public static ixnevel s_o;
    public ListViewEx m_lvTrainList;
    public ListViewEx m_lvBuyTrain;
}
