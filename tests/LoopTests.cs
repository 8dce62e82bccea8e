/*
 * Drives the game clock through Game's key presses and ticks, and through nextFrame with the time
 * set just before a day, month or business-year boundary. It then checks the clock, the speed, the
 * fund window's place and the figures booked in m_la, m_sdwa and the fund and assets windows.
 */
using Xunit;

public class LoopTests
{
    /// <summary>
    /// Counts in one game day: 60 counts a second, times 3600 seconds, times 24 hours, which is
    /// 5,184,000.
    /// </summary>
    const long DAY = 60L * 60 * 60 * 24;

    [Fact]
    public void The_clock_runs_F1_stops_and_restarts_it_and_F3_F2_change_the_speed()
    {
        MainCanvas mc = Game.generated(0);
        long t = mc.m_la[0];
        Game.tick();
        Game.tick();
        Assert.True(mc.m_la[0] > t);
        // Slot 11 is F1: it stops the clock here, and pressed again below it restarts it.
        Game.key(11);
        t = mc.m_la[0];
        Game.tick();
        Assert.Equal(t, mc.m_la[0]);
        Game.key(11);
        Game.tick();
        Assert.True(mc.m_la[0] > t);
        int s = mc.m_sba[3];
        Game.key(13);
        Assert.Equal(s + 1, mc.m_sba[3]);
        Game.key(12);
        Game.key(12);
        Assert.Equal(s - 1, mc.m_sba[3]);
    }

    [Fact]
    public void F7_moves_the_fund_window_as_its_button_does()
    {
        MainCanvas mc = Game.flat();
        int y = TUWnd.m_iaY[mc.m_iWndFund];
        int s = mc.m_sba[4];
        // Slot 17 is F7: the window's position index steps through 0 to 3 and wraps back to 0.
        Game.key(17);
        Assert.Equal((s + 1) & 3, mc.m_sba[4]);
        Assert.NotEqual(y, TUWnd.m_iaY[mc.m_iWndFund]);
    }

    [Fact]
    public void Day_and_month_closes_book_upkeep_running_costs_and_interest_and_the_year_closes_after_March()
    {
        MainCanvas mc = Game.generated(0);
        // Zero lets the clock run (Game.flat sets 1 to stop it), so nextFrame's 20 counts carry
        // the time 10 counts past midnight.
        mc.m_sba[2] = 0;
        mc.m_la[0] = DAY * 30 - 10;         // 30 January 23:59
        mc.putDT();
        mc.m_la[2] = 3000;                  // running costs gathered (addExpense)
        mc.nextFrame(20, 0);                // 31 January: a day close pays none of them
        Assert.Equal(3000, mc.m_la[2]);
        mc.setFund(-50000);
        mc.m_sdwa[0] = 700;
        mc.m_la[0] = DAY * 31 - 10;
        long expense = mc.m_la[12];
        mc.nextFrame(20, 0);                // 1 February: the day and the month close
        Assert.Equal(700, mc.m_sdwa[3]);
        Assert.Equal(0, mc.m_la[2]);
        Assert.Equal(3000, mc.m_la[11]);
        // -50000 less the 3000 of running costs is -53000, and the 530 on top is one percent of
        // that.
        Assert.Equal(-53000 - 530, mc.m_la[1]);
        Assert.Equal(expense + 530, mc.m_la[12]);   // the interest is an expense of the year
        Assert.Equal("前日利益           ", TUWnd.getText(mc.m_iWndFund, 4).m_s);
        Assert.Equal("   -53,530", TUWnd.getText(mc.m_iWndFund, 1).m_s.Substring(1));
        mc.m_la[0] = DAY * 89;              // 31 March, then 1 April: the business year closes
        mc.putDT();
        mc.setFund(0);
        mc.m_sdwa[2] = 9000;
        mc.m_sdwa[8] = 1000;
        mc.m_la[0] = DAY * 90;
        Assert.Equal(1, mc.putDT());
        Assert.Equal(1, mc.m_bCStatus);
        // 8,000 is the 9000 set in m_sdwa[2] less the 1000 in m_sdwa[8].
        Assert.Equal("8,000", TUWnd.getText(mc.m_iWndAssets, 9).m_s.Trim());
        Assert.Equal(0, mc.m_sdwa[2]);
    }
}
