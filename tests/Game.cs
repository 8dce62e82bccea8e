using System.Threading;
using System.Windows.Forms;

/// <summary>
/// Starts the program as Main does (without Application.Run) and ticks its timer.
/// </summary>
static class Game
{
    public static Activity start()
    {
        for (int i = 0; i < CanvasEx.KEYS; i++)
            CanvasEx.s_sbaKeyIn[i] = 0;
        if (Activity.s_o != null && !Activity.s_o.IsDisposed)
            Activity.s_o.destroy();
        TUScreen.s_va = new CanvasEx[0];
        Activity a = new Activity(new string[0]);
        a.m_timer.Stop();
        a.Show();
        for (int i = 0; i < 20 && MainCanvas.s_o.m_iState < 2; i++)
            tick();
        return a;
    }

    /// <summary>One timer tick after a frame has passed, with the window's messages (paint) handled.</summary>
    public static int tick()
    {
        Thread.Sleep(40);
        Application.DoEvents();
        int ms = ixnevel.s_o.wm_timer();
        Application.DoEvents();
        return ms;
    }

    /// <summary>Presses and releases key slot k, then ticks.</summary>
    public static void key(int k)
    {
        CanvasEx.s_sbaKeyIn[k] = 2;
        tick();
        tick();
    }

    /// <summary>A running game on a flat 64 x 64 map with time stopped.</summary>
    public static MainCanvas flat()
    {
        start();
        MainCanvas mc = MainCanvas.s_o;
        mc.setMeshSize(100);
        mc.setMapSize(64, 64);
        mc.setMapTypAll(5);
        mc.setFund(10000000L);
        mc.putDT();
        mc.startGame();
        mc.endCmdWnd();                     // the title menu
        mc.m_sba[2] = 1;
        tick();
        return mc;
    }
}
