using Xunit;

/// <summary>
/// Trains bought, placed and run over track built through MainCanvas. Rail positions are fine
/// units (1 m, 100 to a cell), the flat map lies at z 80; Train.m_SP is in um a count (60 counts a
/// second) and the 通勤形 (type 0) accelerates by 193 and brakes by 270 a count, 20 m a car.
/// </summary>
public class TrainTests
{
    // A 2-car type-0 train bought as number 0 and placed at x facing +x.
    static int place(MainCanvas mc, int x)
    {
        if (Train.toIndex(0) < 0)
            mc.buyTrain_main(0, 2, 0);
        int ti = Train.toIndex(0);
        Train.setRail(ti, 1050, x, 0, 1);
        return ti;
    }

    // Runs the trains in steps of n counts until done says so (at most a game day).
    static void runUntil(MainCanvas mc, System.Func<bool> done)
    {
        for (int c = 0; c < 5184000 && !done(); )
            c += mc.advanceTrain_nextCount(60);
    }

    [Fact]
    public void Buying_pays_for_the_cars_and_a_placed_train_stands_on_the_track_ahead_of_the_point()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        long fund = mc.m_la[1];
        Assert.Equal(1, (int)mc.buyTrain_main(0, 2, 3));
        Assert.Equal(fund - 2 * TrainSpec.getPrice(0), mc.m_la[1]);
        Assert.Equal(2 * TrainSpec.getPrice(0), mc.m_lAssetsT);
        int ti = Train.toIndex(3);
        Assert.Equal(1, (int)Train.isNonPlacementFromNo(3));
        Assert.Equal("通勤形", Train.getNameFromNo(3, 18));
        mc.createTrainList();
        Assert.Contains("未配置", mc.m_app.m_lvTrainList.m_sa[3]);
        Assert.Contains("-----", mc.m_app.m_lvTrainList.m_sa[4]);
        TUScreen.popCurrent();

        Train.setRail(ti, 1050, 1200, 0, 1);
        Assert.Equal(1, (int)Train.isArrange(ti));
        // the last car's rear bogie on the point, the cars ahead of it, 20 m each
        Assert.Equal(1240, Train.getRX(ti, 0));
        Assert.Equal(1220, Train.getRX(ti, 1));
        Assert.Equal(1230, Train.getRCX(ti, 0));
        Assert.Equal(-1, Train.getRSIndex(ti, 2));
        Assert.Equal(ti, (int)Heisoku.m_ti[Rail.m_iHS[0]]);
        Assert.Equal(1, (int)Train.isTestRun(ti));
        mc.m_iTrainIdx = ti;
        mc.putTrainPrm();
        Assert.Equal("走行中 試運転", TUWnd.getText(mc.m_iWndTrainPrm, 5).m_s);
        // a second train cannot take the same number, and is not paid for
        Assert.Equal(-1, Train.add(3, 0, 2, mc.getYM()));
        fund = mc.m_la[1];
        Assert.Equal(0, (int)mc.buyTrain_main(0, 2, 3));
        Assert.Equal(fund, mc.m_la[1]);
        Assert.Equal(2 * TrainSpec.getPrice(0), mc.m_lAssetsT);
    }

    [Fact]
    public void Running_speeds_up_by_the_type_to_the_track_limit_with_distance_v_n_plus_a_n2_over_2()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        int ti = place(mc, 1200);
        int h = Train.getRSIndex(ti, 0) * 2;
        int p0 = Train_rs.m_arp[h];
        // 60 counts from a stand: speed a n, distance a n^2 / 2 [um], running cost doubled
        Assert.Equal(60, mc.advanceTrain_nextCount(60));
        Assert.Equal(193 * 60, Train.m_SP[ti]);
        Assert.Equal(193 * 60 * 60 / 2, (Train_rs.m_arp[h] - p0) * 10000 + Train.m_di[ti]);
        Assert.Equal(2 * 60 * (100 * 4 / 256), mc.m_la[2]);
        // the track's class 9 limits it to 90 km/h, reached after 2159 counts (and about 450 m)
        Assert.Equal(416666, Train.getMaxSP_um(ti));
        Assert.Equal(2099, mc.advanceTrain_nextCount(2099));
        Assert.Equal(416666, Train.m_SP[ti]);
        Assert.Equal(4, (int)Train.m_ac[ti]);
        Assert.Equal(1689, Train.getRX(ti, 0));
        // at the limit a step is v n
        int d = (Train_rs.m_arp[h] * 10000) + Train.m_di[ti];
        mc.advanceTrain_nextCount(60);
        Assert.Equal(416666 * 60, Train_rs.m_arp[h] * 10000 + Train.m_di[ti] - d);
    }

    [Fact]
    public void A_train_passes_a_platform_set_to_pass_stops_at_the_next_waits_its_countdown_and_leaves()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 5000);
        int pass = mc.constructFoBuild(0, 1050, 2000, 1050, 2400);
        int stop = mc.constructFoBuild(0, 1050, 3000, 1050, 3400);
        pass = FoBuild.m_fo[pass];
        stop = FoBuild.m_fo[stop];
        for (int i = 0; i < Sub.getDiaCount(); i++)
            Form.m_DD[pass * Sub.getDiaCount() + i] = 1;
        int ti = place(mc, 1200);
        runUntil(mc, () => Train.m_NF[ti] >= 0);
        Assert.Equal(stop, (int)Train.m_NF[ti]);
        // braked to a stand with the head at the platform's far end, then 30 s (1800 counts)
        Assert.Equal(3400, Train.getRX(ti, 0));
        Assert.Equal(-1800, Train.m_SP[ti]);
        Assert.Equal(stop, (int)Train.m_aDiaFo[ti * Train.m_diamax]);
        int ar = Train.m_aDiaAr[ti * Train.m_diamax];
        Assert.Equal(1799, mc.advanceTrain_nextCount(1799));
        Assert.Equal(-1, Train.m_SP[ti]);
        Assert.Equal(1, mc.advanceTrain_nextCount(1000));
        Assert.Equal(ar + 1800, Train.m_aDiaLe[ti * Train.m_diamax]);
        Assert.Equal(3, (int)Train.m_ac[ti]);
        mc.advanceTrain_nextCount(600);
        Assert.True(Train.getRX(ti, 0) > 3400);
    }

    [Fact]
    public void A_red_signal_holds_a_train_before_it_until_the_block_ahead_is_free()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 4000);
        mc.setSignal(80, 1050, 2500);
        int ahead = Rail.m_iHS[Rail.getAll_RYX(1050, 3000)[0]];
        Heisoku.m_ti[ahead] = 9;        // another train holds the block beyond the signal
        int ti = place(mc, 1200);
        runUntil(mc, () => Train.m_SP[ti] == 0 && Train.m_ac[ti] == 5);
        Assert.Equal(2500, Train.getRX(ti, 0));
        Assert.Equal(1, (int)Train.m_Signal[ti]);
        for (int i = 0; i < 100; i++)
            mc.advanceTrain_nextCount(600);
        Assert.Equal(2500, Train.getRX(ti, 0));
        Assert.Equal(0, Train.m_SP[ti]);
        Heisoku.m_ti[ahead] = -1;
        mc.advanceTrain_nextCount(600);
        mc.advanceTrain_nextCount(600);
        Assert.True(Train.getRX(ti, 0) > 2500);
        Assert.Equal(ti, (int)Heisoku.m_ti[ahead]);
    }

    [Fact]
    public void A_point_sends_a_train_by_its_setting_for_the_dia_slot()
    {
        MainCanvas mc = Game.map(64);
        Game.lay(mc, 0, 1050, 1000, 1050, 3000);
        int p = mc.addPoint(80, 1050, 2000, 45f, 1);
        Game.lay(mc, 0, 1050, 2000, 1550, 2500);     // the branch, rail 2
        for (int b = 1; b >= 0; b--)
        {
            Bunki.m_sbaDia[p * Sub.getDiaCount() + Sub.getDiaIndex()] = (sbyte)b;
            int ti = place(mc, 1200);
            // the whole train runs onto the way the point is set to
            runUntil(mc, () => (Train_rs.m_ari[Train.m_re[ti] * 2 + 1] & Rail.MASK) != 0);
            Assert.Equal(b == 1 ? 2 : 1, Train_rs.m_ari[Train.getRSIndex(ti, 0) * 2] & Rail.MASK);
            Assert.Equal(b == 1 ? 2 : 1, Train_rs.m_ari[Train.m_re[ti] * 2 + 1] & Rail.MASK);
        }
    }

    [Fact]
    public void The_value_falls_by_month_and_selling_pays_80_percent_of_it()
    {
        MainCanvas mc = Game.map(64);
        mc.buyTrain_main(1, 2, 0);
        int ti = Train.toIndex(0);
        int ym = mc.getYM();
        long price = 2 * TrainSpec.getPrice(1);
        Assert.Equal(price, Train.getValue(ti, ym));
        Assert.Equal(price * 239 / 240, Train.getValue(ti, ym + 1));
        Assert.Equal(price / 2, Train.getValue(ti, ym + 120));
        Assert.Equal(0, Train.getValue(ti, ym + 240));
        Assert.Equal(0, Train.getValue(ti, ym + 300));
        // a year on, the value is 228/240 of the price; 80 % of it is paid, 20 % booked as loss
        mc.m_iBeforeYear++;
        long fund = mc.m_la[1], assets = mc.m_lAssetsT, loss = mc.m_la[12];
        long v = price * 228 / 240;
        mc.sellTrain(ti);
        Assert.Equal(fund + v * 8 / 10, mc.m_la[1]);
        Assert.Equal(loss + v - v * 8 / 10, mc.m_la[12]);
        Assert.Equal(assets - v, mc.m_lAssetsT);
        Assert.Equal(1, (int)Train.isNonPurchaseFromNo(0));
        // its cars are free for the next train
        Assert.Equal(2, Train_rs.size());
        mc.buyTrain_main(0, 2, 0);
        Assert.Equal(2, Train_rs.size());
    }

    [Fact]
    public void The_scenario_line_gets_its_first_train_which_shuttles_between_its_stations_and_ends_its_test_run()
    {
        MainCanvas mc = Game.map(256);
        mc.m_swa[4] = 128;
        mc.m_swa[5] = 100;
        Assert.Equal(1, (int)mc.createScenarioMap());
        Assert.Equal(1, (int)Train.isArrange(0));
        // the line's platforms say 3 (行先): stop and turn back, so it runs between the first two
        int f0 = FoBuild.m_fo[0], f1 = FoBuild.m_fo[1];
        Assert.Equal(f0, (int)Train.m_NF[0]);
        int[] seen = new int[0];
        int nf = f0;
        for (long c = 0; c < 216000; )
        {
            c += mc.advanceTrain_nextCount((int)(216000 - c));
            if (Train.m_NF[0] != nf)
            {
                nf = Train.m_NF[0];
                seen = TUJLib.arrayadd(seen, nf);
            }
        }
        Assert.True(seen.Length >= 18);
        for (int i = 0; i < seen.Length; i++)
            Assert.Equal(i % 2 == 0 ? f1 : f0, seen[i]);
        // after its first round trip it carries people: a group of 10 waiting at the first station
        // boards when the train leaves there, paying the fare (150 each) into the fund
        int s0 = Form.m_st[f0], s1 = Form.m_st[f1];
        Assert.Equal(0, (int)Train.isTestRun(0));
        Assert.Equal(0, Train.searchFirstArrive(s0, s1));
        int[] route = Train.searchRoute(s0, s1);
        Assert.Equal(new int[] { s0 + 16384, s1 + 16384 }, route);
        Assert.Null(Train.searchRoute(s0, Form.m_st[FoBuild.m_fo[3]]));
        int tr = Transfer.add(6, Station.m_y[s0], Station.m_x[s0], Station.m_y[s1], Station.m_x[s1], route);
        int t = Traveler.add(Destination.add(Station.m_y[s0], Station.m_x[s0], Station.m_y[s1], Station.m_x[s1], new int[] { tr }), System.Int32.MinValue, 10);
        Station.addWaitingRide(s0, t);
        long fund = mc.m_la[1], income = Train.m_IncomeD[0], cost = mc.m_la[2];
        runUntil(mc, () => Train.getTakeP(0) > 0);
        Assert.Equal(10, Train.getTakeP(0));
        Assert.Equal(fund + 1500, mc.m_la[1]);
        Assert.Equal(income + 1500 - (mc.m_la[2] - cost), Train.m_IncomeD[0]);
        runUntil(mc, () => Train.m_NF[0] == f1);
        Assert.Equal(0, Train.getTakeP(0));
    }
}
