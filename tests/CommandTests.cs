using Xunit;

/// <summary>
/// The commands of the running game (state 21), keyed as a player does: Enter (4) on an empty cell
/// opens the command window, Down (1) moves the selection, ESC (5) goes back; a tool takes its
/// points from the cursor and asks yes/no with the cost. A flat 64 x 64 map of paddy at z 80,
/// time stopped; rail positions in fine units (100 a cell).
/// </summary>
public class CommandTests
{
    // One press of key slot k, ticked until the game has seen it go down and up again.
    static void key(int k)
    {
        CanvasEx.s_sbaKeyIn[k] = 2;
        for (int i = 0; i < 30 && (CanvasEx.s_sbaKeyIn[k] != 0 || CanvasEx.m_sbaKey[k] != 0); i++)
            Game.tick();
    }

    // Enter on an empty cell, then in each window the entry e (Down e times, Enter).
    static void menu(MainCanvas mc, params int[] e)
    {
        cell(mc, 60, 60);
        foreach (int n in e)
        {
            for (int i = 0; i < n; i++)
                key(1);
            key(4);
        }
    }

    // The cell cursor, or the rail cursor, put on a spot (and drawn, which prices it), then Enter.
    static void cell(MainCanvas mc, int my, int mx)
    {
        mc.m_swa[4] = (short)my;
        mc.m_swa[5] = (short)mx;
        paintAndKey(mc, 4);
    }
    static void at(MainCanvas mc, int y, int x)
    {
        mc.m_sdwa[13] = y;
        mc.m_sdwa[14] = x;
        paintAndKey(mc, 4);
    }
    static void paintAndKey(MainCanvas mc, int k)
    {
        mc.m_bRepaint = 1;
        Game.tick();
        Game.tick();
        key(k);
    }

    // Asks yes/no with the cost shown in the cost window (returned), and Enter (はい) makes it.
    static long yes(MainCanvas mc)
    {
        Assert.Equal(1, mc.m_bYesNo);
        Assert.Equal(1, mc.m_bCCost);
        long cost = long.Parse(TUWnd.getText(mc.m_iWndCost, 1).m_s.Replace(",", ""));
        key(4);
        Assert.Equal(0, mc.m_bYesNo);
        return cost;
    }

    [Fact]
    public void Track_is_laid_after_yes_and_goes_on_from_its_end_no_and_a_sharp_turn_lay_nothing()
    {
        MainCanvas mc = Game.flat();
        menu(mc, 0, 0, 0);                  // 線路 地上 敷設
        Assert.Equal(1, mc.m_bCursorR);
        at(mc, 1050, 1000);
        at(mc, 1050, 2000);
        long cost = yes(mc);
        Assert.Equal(1, Rail.size());
        long paid = 10000000L - mc.m_la[1];
        Assert.True(paid > mc.getRailCost(100000, 9) && paid <= cost);
        Assert.Equal(2000, mc.m_iFX);
        at(mc, 1550, 2000);                 // a right angle: refused with a message
        Assert.Equal(0, mc.m_bYesNo);
        Assert.True(mc.m_iMsgWait > 0);
        at(mc, 1050, 2500);
        key(3);                             // いいえ
        key(4);
        Assert.Equal(1, Rail.size());
        Assert.Equal(10000000L - paid, mc.m_la[1]);
        key(5);                             // ESC drops the start, then ends the tool
        Assert.Equal(-1, mc.m_iFY);
        key(5);
        Assert.Equal(0, mc.m_iCmdNow);
        Assert.Equal(0, mc.m_bCursorR);
    }

    [Fact]
    public void Elevated_embankment_and_tunnel_track_each_from_their_entry()
    {
        MainCanvas mc = Game.flat();
        menu(mc, 0, 1, 0);                  // 線路 高架 敷設
        at(mc, 1050, 1000);
        at(mc, 1050, 2000);
        yes(mc);
        Assert.Equal(1, (int)Rail.isElevated(0));
        key(5);
        key(5);
        menu(mc, 0, 0, 1);                  // 盛土
        at(mc, 2050, 1000);
        at(mc, 2050, 2000);
        yes(mc);
        Assert.Equal(0, (int)Rail.m_typ[1]);
        key(5);
        key(5);
        menu(mc, 0, 0, 2);                  // トンネル: four times ground track, booked to m_la[9]
        at(mc, 3050, 1000);
        long before = mc.m_la[9];
        at(mc, 3050, 2000);
        Assert.Equal(4 * mc.getRailCost(100000, 9), yes(mc));
        Assert.Equal(4 * mc.getRailCost(100000, 9), mc.m_la[9] - before);
        Assert.Equal(2, (int)Rail.m_typ[2]);
        // one coming up from z 0: the portal where it gets within 50 of the ground, at the middle
        // of the last deep piece (x 1650 to 1750), and the next end 80 higher again
        mc.m_iFZ = 0; mc.m_iFY = 4050; mc.m_iFX = 1050;
        mc.m_iNZ = 80; mc.m_iNY = 4050; mc.m_iNX = 3050;
        mc.constructTunnel();
        Assert.Equal(52, mc.getMapTyp(40, 16));
        Assert.Equal(160, mc.m_sdwa[12]);
        // an embankment shorter than 24, and one of no length
        mc.constructMorido_main(120, 5050, 1000, 0, 0, 20);
        Assert.Equal(120, Map.getSLv(51, 10));
        mc.constructMorido_main(120, 5050, 1000, 0, 0, 0);
    }

    [Fact]
    public void Speed_change_and_removal_take_the_track_between_two_points()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 2000);
        menu(mc, 0, 0, 3);                  // 速度: + raises the class
        key(7);
        Assert.Equal(10, mc.m_iRailSpd);
        at(mc, 1050, 1000);
        at(mc, 1050, 2000);
        Assert.Equal(mc.getRailCost(100000, 10), yes(mc));
        Assert.Equal(10, Rail.getSpd(0));
        key(5);
        menu(mc, 0, 0, 4);                  // 撤去: 20 a rail
        at(mc, 1050, 1000);
        at(mc, 1050, 2000);
        Assert.Equal(20, yes(mc));
        Assert.Equal(0, (int)Rail.isValid(0));
    }

    [Fact]
    public void A_platform_on_the_track_and_a_station_building_beside_it()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 3000);
        menu(mc, 1, 0);                     // 駅 ホーム
        at(mc, 1050, 1800);
        at(mc, 1050, 2200);
        long fund = mc.m_la[1];
        Assert.Equal(40000, yes(mc));
        Assert.Equal(fund - 40000, mc.m_la[1]);
        Assert.Equal(8, mc.getMapTyp(10, 20));
        key(5);
        menu(mc, 1, 2);                     // 駅舎
        cell(mc, 11, 20);
        Assert.Equal(StBuild.getCost() + mc.getLandValue_myx(11, 20), yes(mc));
        Assert.Equal(27, mc.getMapTyp(11, 20));
        Assert.Equal(1, Station.size());
    }

    [Fact]
    public void A_platform_picked_in_the_choice_window_gets_its_timetable_over_a_range_of_slots()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 3000);
        int f = mc.constructFoBuild(0, 1050, 1800, 1050, 2200);
        int fo = FoBuild.m_fo[f];
        cell(mc, 10, 20);
        Assert.Equal(1, (int)mc.m_bWndChoice);
        Assert.Equal("駅1 1番線", TUWnd.getText(mc.m_iWndChoice, 0).m_s);
        Assert.Equal("コマンド", TUWnd.getText(mc.m_iWndChoice, 2).m_s);
        key(4);
        Assert.Equal(1, mc.m_bFormDia);
        int d = fo * Sub.getDiaCount() + mc.m_iDiaPos;
        key(3);
        key(1);                             // 通過
        key(4);                             // from slot 1
        key(3);
        key(3);
        key(4);                             // to slot 3
        for (int i = 0; i < 5; i++)
            Assert.Equal((i == 0 || i == 4) ? 0 : 1, (int)Form.m_DD[d + i]);
        key(5);
        Assert.Equal(0, mc.m_bFormCmd);
    }

    [Fact]
    public void A_train_is_bought_from_the_lists_placed_by_its_arrow_shown_from_the_map_and_sold()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 3000);
        menu(mc, 3, 0);                     // 列車 購入: the list of numbers, at the first free one
        Assert.True(mc.m_app.m_lvTrainList == TUScreen.s_vCurrent);
        key(4);
        Assert.True(mc.m_app.m_lvBuyTrain == TUScreen.s_vCurrent);
        key(1);                             // 近郊形
        key(4);
        Assert.Equal(1, mc.m_bBuyTrainPrm);
        CanvasEx.m_sbaKey[3] = 1;           // → : 2 cars, in the window before it is painted
        mc.checkBuyTrainPrmKey();
        CanvasEx.m_sbaKey[3] = 0;
        Assert.Equal(" 2", TUWnd.getText(mc.m_iWndBuyTrainPrm, 7).m_s);
        long fund = mc.m_la[1];
        key(4);
        int ti = Train.toIndex(0);
        Assert.Equal(1, (int)Train.m_Typ[ti]);
        Assert.Equal(fund - 2 * TrainSpec.getPrice(1), mc.m_la[1]);
        Assert.Equal(1, mc.m_bTrainCmd);
        key(4);                             // 配置: a point on the track, then the arrow's way
        at(mc, 1050, 2000);
        Assert.Equal(2000, mc.m_iArrowX);
        key(4);
        Assert.Equal(1, (int)Train.isArrange(ti));
        key(5);
        cell(mc, Train.getRCY(ti, 0) / 100, Train.getRCX(ti, 0) / 100);
        Assert.StartsWith("列車 000", TUWnd.getText(mc.m_iWndChoice, 0).m_s);
        key(4);
        Assert.Equal(1, mc.m_bTrainCmd);
        Game.tick();
        Assert.StartsWith("000", TUWnd.getText(mc.m_iWndTrainPrm, 1).m_s);
        key(1);
        key(1);
        key(4);                             // 売却 at 80 % of its value
        long value = Train.getValue(ti, mc.getYM());
        fund = mc.m_la[1];
        Assert.Equal(-value * 8 / 10, yes(mc));
        Assert.Equal(fund + value * 8 / 10, mc.m_la[1]);
        Assert.Equal(-1, Train.toIndex(0));
        Assert.Equal(0, mc.m_bTrainCmd);
    }

    [Fact]
    public void Land_is_bought_and_sold_over_a_region()
    {
        MainCanvas mc = Game.flat();
        menu(mc, 4, 0);                     // 土地 購入
        cell(mc, 5, 5);
        cell(mc, 6, 6);
        long fund = mc.m_la[1];
        long cost = yes(mc);
        Assert.Equal(4 * (mc.getLandValue_myx(5, 5) + 50), cost);
        Assert.Equal(fund - cost, mc.m_la[1]);
        Assert.Equal(2, mc.getMapTyp(6, 5));
        key(5);
        menu(mc, 4, 1);                     // 売却 at 95 %
        cell(mc, 5, 5);
        cell(mc, 6, 6);
        fund = mc.m_la[1];
        long back = -yes(mc);
        Assert.Equal(4 * mc.getLandValue_myx(5, 5) * 95 / 100, back);
        Assert.Equal(fund + back, mc.m_la[1]);
        Assert.Equal(3, mc.getMapTyp(6, 5));
    }

    [Fact]
    public void Roads_buildings_and_level_ground_from_their_entries()
    {
        MainCanvas mc = Game.flat();
        menu(mc, 5, 0);                     // 道路 建設
        cell(mc, 30, 5);
        cell(mc, 30, 9);
        yes(mc);
        for (int mx = 5; mx <= 9; mx++)
            Assert.Equal(1, (int)Map.isRoad(30, mx));
        key(5);
        menu(mc, 5, 1);                     // 撤去: 100 a cell
        cell(mc, 30, 5);
        cell(mc, 30, 7);
        Assert.Equal(300, yes(mc));
        Assert.Equal(0, (int)Map.isRoad(30, 6));
        Assert.Equal(1, (int)Map.isRoad(30, 8));
        key(5);
        menu(mc, 4, 2, 0);                  // 土地 建設 住宅小
        cell(mc, 20, 20);
        Assert.Equal(mc.getConstructionCost(28) + mc.getPrice(20, 20), yes(mc));
        Assert.Equal(28, mc.getMapTyp(20, 20));
        key(5);
        menu(mc, 4, 3);                     // 解体: a tenth
        cell(mc, 20, 20);
        Assert.Equal(mc.getConstructionCost(28) / 10, yes(mc));
        Assert.Equal(3, mc.getMapTyp(20, 20));
        key(5);
        Map.setSLv(40, 40, 120);
        menu(mc, 4, 4);                     // 整地: to the start's height
        cell(mc, 40, 40);
        cell(mc, 41, 42);
        yes(mc);
        Assert.Equal(120, Map.getSLv(42, 43));
        Assert.Equal(80, Map.getSLv(43, 43));
    }

    [Fact]
    public void A_signal_is_set_for_1000_and_a_point_takes_the_way_its_arrow_shows()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 3000);
        menu(mc, 2, 0);                     // 信号
        at(mc, 1050, 2000);
        long fund = mc.m_la[1];
        Assert.Equal(1000, yes(mc));
        Assert.Equal(fund - 1000, mc.m_la[1]);
        Assert.Equal(1, (int)Antenna.isValid(0));
        key(5);
        menu(mc, 2, 2);                     // 分岐器: the arrow turns to the other way
        at(mc, 1050, 2500);
        key(0);
        Assert.True(mc.m_iArrowX < 0);
        key(4);
        int p = Bunki.searchIndex(80, 1050, 2500);
        Assert.True(p >= 0);
        Assert.Equal(24, (int)Bunki.m_mx[p]);
        key(5);
        menu(mc, 2, 1);                     // 信号撤去
        at(mc, 1050, 2000);
        Assert.Equal(0, (int)Antenna.isValid(0));
    }

    [Fact]
    public void Refusals_no_free_track_for_a_platform_no_funds_for_a_train_and_ESC_closes_the_windows()
    {
        MainCanvas mc = Game.flat();
        mc.addRail(0, 9, 1050, 1000, 1050, 3000);
        menu(mc, 1, 0);
        at(mc, 1050, 1800);
        at(mc, 1550, 1800);                 // off the track: nothing to build, no question
        Assert.Equal(-1, mc.m_sqwCost);
        Assert.Equal(0, mc.m_bYesNo);
        key(5);
        key(5);
        menu(mc, 1, 4);                     // 駅舎撤去 where there is none
        cell(mc, 5, 5);
        Assert.Equal(0, mc.m_bYesNo);
        key(5);
        mc.setFund(0);
        menu(mc, 3, 0);
        key(4);
        key(4);
        key(4);
        Assert.Equal(-1, Train.toIndex(0));
        Assert.Equal(0, mc.m_bTrainCmd);
        menu(mc, 0);
        Assert.Equal(2, mc.m_vWnd.m_ia.Length);
        key(5);
        key(5);
        Assert.Empty(mc.m_vWnd.m_ia);
    }
}
