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

    /// <summary>A new game on a generated 256 x 256 map (1 the scenario's line, 0 the free game), running.</summary>
    public static MainCanvas generated(int scenario)
    {
        start();
        MainCanvas mc = MainCanvas.s_o;
        mc.endCmdWnd();                     // the title menu
        mc.startScenario(scenario);
        for (int i = 0; i < 50 && mc.m_iState != 21; i++)
            tick();
        return mc;
    }

    /// <summary>A size x size map of paddy (type 5) at z 80 with 10,000,000 in the fund and the date set.</summary>
    public static MainCanvas map(int size)
    {
        start();
        MainCanvas mc = MainCanvas.s_o;
        mc.setMeshSize(100);
        mc.setMapSize(size, size);
        mc.setMapTypAll(5);
        mc.setFund(10000000L);
        mc.m_iRailSpd = 9;
        mc.putDT();         // the date: purchase months count from it
        return mc;
    }

    /// <summary>A running game on a flat 64 x 64 map with time stopped.</summary>
    public static MainCanvas flat()
    {
        MainCanvas mc = map(64);
        mc.startGame();
        mc.endCmdWnd();                     // the title menu
        mc.m_sba[2] = 1;
        tick();
        return mc;
    }

    /// <summary>
    /// Track (ft 0 ground, 1 embankment…) from (fy,fx) to (ty,tx) laid as the rail command does:
    /// preview, then construct if it can be built. Returns the cost shown, -1 when it cannot.
    /// </summary>
    public static long lay(MainCanvas mc, int ft, int fy, int fx, int ty, int tx)
    {
        mc.m_iFT = ft;
        mc.m_iFZ = (int)Map.getZ_RYX(fy, fx);
        mc.m_iFY = fy;
        mc.m_iFX = fx;
        mc.m_sdwa[12] = (int)Map.getZ_RYX(ty, tx);
        mc.m_sdwa[13] = ty;
        mc.m_sdwa[14] = tx;
        mc.extendRail(0, ft);
        long shown = mc.m_sqwCost;
        if (shown >= 0)
            mc.constructRail();
        return shown;
    }
}
