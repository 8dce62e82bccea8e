using Xunit;

/// <summary>
/// Track, platforms, stations, signals and points, built through MainCanvas as the game's
/// commands do. Rail positions are fine units (1 m, 100 to a cell); the flat map lies at z 80.
/// </summary>
public class RailTests
{
    [Fact]
    public void Laying_track_books_the_shown_cost_and_takes_its_cells_as_track()
    {
        MainCanvas mc = Game.map(64);
        long shown = Game.lay(mc, 0, 1050, 1000, 1050, 2000);
        Assert.Equal(1, Rail.size());
        Assert.Equal(mc.getRailCost(100000, 9), mc.m_la[9]);
        // the land is bought on top (value to m_la[7], the rest to m_la[12]); the preview priced
        // every cell as paddy, but taking a cell turns the rest of its 2 x 2 paddy into grass
        long paid = 10000000L - mc.m_la[1];
        Assert.Equal(mc.m_la[9] + mc.m_la[7] + mc.m_la[12], paid);
        Assert.True(mc.m_la[7] > 0 && shown >= paid && shown - paid < 50 * 12);
        for (int mx = 10; mx < 20; mx++)
            Assert.Equal(7, mc.getMapTyp(10, mx));
        Assert.Equal(5, mc.getMapTyp(12, 15));
        // the start moves to the end, so the next stretch goes on from there and joins
        Assert.Equal(2000, mc.m_iFX);
        Game.lay(mc, 0, 1050, 2000, 1050, 2500);
        Assert.Equal(2, Rail.size());
        Assert.Equal(Rail.m_iHS[0], Rail.m_iHS[1]);
        Assert.Equal(1, Rail.getConnect(0, 0));
        Assert.Equal(-1, Rail.getConnect(0, 1));
    }

    [Fact]
    public void Track_costs_by_length_and_speed_and_turns_over_45_degrees_are_refused()
    {
        MainCanvas mc = Game.map(64);
        Assert.Equal(9000, mc.getRailCost(10000, 9));      // 100 m in class 9
        Assert.Equal(18000, mc.getRailCost(20000, 9));
        Assert.Equal(21000, mc.getRailCost(10000, 21));
        Game.lay(mc, 0, 1050, 1000, 1050, 2000);
        long fund = mc.m_la[1];
        // from the end a right-angle turn is refused and costs nothing, a 45-degree one is laid
        Assert.Equal(-1, Game.lay(mc, 0, 1050, 2000, 1550, 2000));
        Assert.Equal(-1, Game.lay(mc, 0, 1050, 2000, 1050, 2000));
        Assert.Equal(fund, mc.m_la[1]);
        Assert.True(Game.lay(mc, 0, 1050, 2000, 1550, 2500) > 0);
        Assert.Equal(2, Rail.size());
        // elevated track costs three times ground track and stands Rail.ELEV above the ground
        long before = mc.m_la[9];
        Game.lay(mc, 1, 3050, 1000, 3050, 2000);
        Assert.Equal(3 * mc.getRailCost(100000, 9), mc.m_la[9] - before);
        Assert.Equal(80 + Rail.ELEV, (int)Rail.m_iFZ[2]);
        Assert.Equal(1, (int)Rail.isElevated(2));
    }

    [Fact]
    public void A_platform_and_a_station_building_make_one_named_station()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        long fund = mc.m_la[1];
        int f = mc.constructFoBuild(0, 1050, 1800, 1050, 2200);
        Assert.True(f >= 0);
        // the rail is split at both ends and the platform takes the middle piece, a block of its own
        Assert.Equal(3, Rail.size());
        int r = FoBuild.m_ri[f];
        Assert.Equal(1800, System.Math.Min(Rail.m_iFX[r], Rail.m_iTX[r]));
        Assert.Equal(2200, System.Math.Max(Rail.m_iFX[r], Rail.m_iTX[r]));
        Assert.NotEqual(Rail.m_iHS[0], Rail.m_iHS[r]);
        Assert.Equal(40000, FoBuild.getCost(f));
        Assert.Equal(fund - 40000, mc.m_la[1]);
        Assert.Equal(8, mc.getMapTyp(10, 20));
        int st = Form.m_st[FoBuild.m_fo[f]];
        Assert.Equal("駅1", Station.getName(st).m_s);
        Assert.Equal(st, Station.searchStIndex_myx_0(10, 20));
        Assert.Equal(new int[] { FoBuild.m_fo[f] }, Form.searchIndex(1050, 2000));
        // a building next to the platform joins its station
        fund = mc.m_la[1];
        int b = mc.constructStation(0, 11, 20);
        Assert.Equal(st, (int)StBuild.obj[b].m_st);
        Assert.Equal(1, Station.size());
        Assert.Equal(27, mc.getMapTyp(11, 20));
        Assert.Equal(fund - StBuild.getCost() - mc.getLandValue_myx(11, 20), mc.m_la[1]);
        Assert.Equal(new int[] { st }, Station.searchStIndex_myx(11, 20));
        Assert.Equal(0, (int)Station.isYard(st));
        // a yard alone makes a yard station
        int y = mc.constructFoBuild(1, 1050, 2600, 1050, 3000);
        int ys = Form.m_st[FoBuild.m_fo[y]];
        Assert.NotEqual(st, ys);
        Assert.Equal(1, (int)Station.isYard(ys));
        Assert.Equal(9, mc.getMapTyp(10, 28));
    }

    [Fact]
    public void A_platform_goes_only_on_free_straight_track()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        Game.lay(mc, 0, 1050, 3000, 1550, 3500);
        Game.lay(mc, 0, 550, 2500, 1550, 2500);      // crosses the first line at x 2500
        Assert.True(mc.constructFoBuild(0, 1050, 1000, 1050, 1400) >= 0);
        long fund = mc.m_la[1];
        int rails = Rail.size();
        Assert.Equal(-1, mc.constructFoBuild(0, 1050, 1200, 1050, 1600));   // on a platform
        Assert.Equal(-1, mc.constructFoBuild(0, 1050, 2800, 1250, 3200));   // round a bend
        Assert.Equal(-1, mc.constructFoBuild(0, 1050, 2300, 1050, 2700));   // over a crossing
        Assert.Equal(-1, mc.constructFoBuild(0, 1150, 1800, 1150, 2000));   // off the track
        Assert.Equal(fund, mc.m_la[1]);
        Assert.Equal(rails, Rail.size());
        Assert.True(mc.constructFoBuild(0, 1050, 1400, 1050, 1800) >= 0);   // next to the first
    }

    [Fact]
    public void A_signal_splits_the_block_and_shows_stop_while_a_train_holds_the_block_ahead()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        long fund = mc.m_la[1];
        mc.setSignal(80, 1050, 2000);
        Assert.Equal(fund - 1000, mc.m_la[1]);
        Assert.Equal(2, Rail.size());
        Assert.NotEqual(Rail.m_iHS[0], Rail.m_iHS[1]);
        Assert.Equal(1, Antenna.size());
        // each rail leaving the signal's point has a signal there, one for each direction
        int into1 = Rail.getSignal(1), into0 = Rail.getSignal(0 | Rail.DIR);
        Assert.True(into1 >= 0 && into0 >= 0 && into1 != into0);
        Heisoku.m_ti[Rail.m_iHS[1]] = 0;
        Bunki.renewSignal(0);
        Assert.Equal(0, (int)Signal.m_st[into1]);
        Assert.Equal(5, (int)Signal.m_st[into0]);
        // a second signal on the same point is not placed and not charged
        mc.setSignal(80, 1050, 2000);
        Assert.Equal(fund - 1000, mc.m_la[1]);
        mc.eraseSignal(80, 1050, 2000);
        Assert.Equal(Rail.m_iHS[0], Rail.m_iHS[1]);
        Assert.Equal(-1, Rail.getSignal(1));
        Assert.Equal(0, (int)Antenna.isValid(0));
    }

    [Fact]
    public void A_point_is_found_by_searchIndex_and_its_dia_setting_routes_the_trunk()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        int p = mc.addPoint(80, 1050, 2000, 45f, 1);
        Assert.Equal(p, Bunki.searchIndex(80, 1050, 2000));
        Assert.Equal(-1, Bunki.searchIndex(80, 1050, 2100));
        Assert.Equal(10, (int)Bunki.m_my[p]);
        Assert.Equal(20, (int)Bunki.m_mx[p]);
        Game.lay(mc, 0, 1050, 2000, 1550, 2500);     // the branch
        Assert.Equal(3, Rail.searchRailEnd(80, 1050, 2000).Length);
        // from the trunk rail 0 the straight way is branch 0, the new rail branch 1
        Assert.Equal(1, Rail.getConnect(0, 0));
        Assert.Equal(2, Rail.getConnect(0, 1));
        Assert.Equal(-1, Rail.getConnect(2 | Rail.DIR, 1));
        Assert.Equal(0 | Rail.DIR, Rail.getConnect(2 | Rail.DIR, 0));
        Assert.Equal(3, new System.Collections.Generic.HashSet<int>(new int[] { Rail.m_iHS[0], Rail.m_iHS[1], Rail.m_iHS[2] }).Count);
        Assert.Equal(1, Rail.getConnect(0));
        Bunki.m_sbaDia[p * Sub.getDiaCount() + 3] = 1;
        Bunki.renewSignal(3);
        Assert.Equal(2, Rail.getConnect(0));
        Bunki.renewSignal(0);
        Assert.Equal(1, Rail.getConnect(0));
    }

    [Fact]
    public void Removing_a_platform_and_then_the_track_returns_the_cells_to_track_and_to_owned_land()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 2000);
        int f = mc.constructFoBuild(0, 1050, 1200, 1050, 1600);
        int st = Form.m_st[FoBuild.m_fo[f]];
        mc.m_iFZ = 80; mc.m_iFY = 1050; mc.m_iFX = 1300;
        mc.m_iNZ = 80; mc.m_iNY = 1050; mc.m_iNX = 1500;
        mc.removeFoBuild();
        Assert.Equal(0, (int)FoBuild.isValid(f));
        Assert.Equal(0, (int)Station.isValid(st));
        Assert.Equal(7, mc.getMapTyp(10, 14));
        int[] list = new int[0];
        for (int r = 0; r < Rail.size(); r++)
            list = TUJLib.arrayadd(list, new int[] { r, Rail.m_iFY[r], Rail.m_iFX[r], Rail.m_iTY[r], Rail.m_iTX[r] });
        mc.m_iaRailList = list;
        mc.removeRail();
        for (int mx = 9; mx <= 20; mx++)
            Assert.Equal(2, mc.getMapTyp(10, mx));
        Assert.Equal(0, Rail.getAll_RYX(1050, 1500).Length);
    }
}
