using Xunit;

/// <summary>
/// Travelers and cars: trips planned by createDestination (walks, road legs, train legs), people
/// walking, waiting at stations, riding for a fare and arriving; cars driving the roads. Places
/// are map cells; positions are fine units (1 m, 100 to a cell); 60 counts a second.
/// </summary>
public class PeopleTests
{
    // A new game on a generated map: 1 the scenario (a line, two stations, a shuttling train),
    // 0 the free game (town and roads only). No one sets out by the clock unless a test says so.
    static MainCanvas game(int scenario)
    {
        MainCanvas mc = Game.generated(scenario);
        mc.m_iWaitPassenger = int.MaxValue;
        return mc;
    }

    // The scenario's first two stations A and B (their platforms 0 and 1), after the train has
    // ended its test run between them.
    static int[] line(MainCanvas mc)
    {
        for (int c = 0; c < 216000 && Train.isTestRun(0) != 0; )
            c += mc.advanceTrain_nextCount(600);
        Assert.Equal(0, (int)Train.isTestRun(0));
        return new int[] { Form.m_st[FoBuild.m_fo[0]], Form.m_st[FoBuild.m_fo[1]] };
    }

    // A trip from 10 cells before station A to 10 cells past B (45 cells: too far to walk).
    static int trip(MainCanvas mc, int[] st, int fy, int force)
    {
        int b = System.Math.Sign(Station.m_x[st[1]] - Station.m_x[st[0]]);
        return mc.createDestination(Station.m_y[st[0]] + fy, Station.m_x[st[0]] - 10 * b,
            Station.m_y[st[1]], Station.m_x[st[1]] + 10 * b, (byte)0, (byte)force);
    }

    // Runs the game (trains, travelers, cars) until done says so, at most 12 game hours.
    static void runUntil(MainCanvas mc, System.Func<bool> done)
    {
        for (int c = 0; c < 2592000 && !done(); c += 600)
            mc.nextFrame(600, 0);
        Assert.True(done());
    }

    [Fact]
    public void A_trip_too_far_to_walk_goes_by_train_only_with_stations_in_range()
    {
        MainCanvas mc = game(1);
        int[] st = line(mc);
        int y = Station.m_y[st[0]], x = Station.m_x[st[0]];
        // within walking reach ((7 - 5) * 16 = 32 cells) a trip other than shopping is not made
        int n = Transfer.size();
        Assert.Equal(-1, mc.createDestination(y, x - 10, y + 10, x + 10, (byte)0, (byte)0));
        Assert.Equal(n, Transfer.size());
        // shopping walks: one leg of straight routes corner to corner
        int w = mc.createDestination(y, x - 10, y + 10, x + 10, (byte)1, (byte)0);
        Assert.Equal(0, Destination.getTransferTyp(w, 0));
        Assert.Equal(1, (int)Destination.isEndTransfer(w, 1));
        // walked at the time scale's 500 * 40 um a count: 30 cells of 100 m take 150000 counts
        int sc = 0;
        for (int tri = 0; Destination.isEndRoute(w, 0, tri) == 0; tri++)
            sc += Destination.getScheduledSpeedRoute(w, 0, tri);
        Assert.Equal(30 * 100 * 1000000L / (500 * 40), sc);
        // 45 cells, both ends within (9 - 5) * 5 = 20 cells of a station: walk, train A to B, walk
        int d = trip(mc, st, 0, 0);
        Assert.Equal(1, (int)Destination.isTrain(d));
        Assert.Equal(new int[] { 1, 6, 1, -1 }, new int[] { Destination.getTransferTyp(d, 0),
            Destination.getTransferTyp(d, 1), Destination.getTransferTyp(d, 2), Destination.getTransferTyp(d, 3) });
        Assert.Equal(st[0], Destination.getStationIndex(d, 1, 0));
        Assert.Equal(st[1], Destination.getStationIndex(d, 1, 1));
        // the first walk ends on the corner of station A's cell
        int r = 0;
        while (Destination.isEndRoute(d, 0, r + 1) == 0)
            r++;
        Assert.Equal(Station.getRYX(st[0]), Destination.getRYX(d, 0, r, int.MaxValue));
        // 30 cells off the line no station is in range: not by train
        d = trip(mc, st, 30, 0);
        Assert.Equal(0, (int)Destination.isTrain(d));
    }

    [Fact]
    public void People_walk_to_the_station_wait_ride_for_a_fare_get_off_and_arrive()
    {
        MainCanvas mc = game(1);
        int[] st = line(mc);
        int d = trip(mc, st, 0, 0);
        Assert.Equal(5, mc.createTraveler(d, 5));
        Traveler t = Traveler.obj[0];
        // its window: where from, the stations, where to
        mc.m_iIdx = 0;
        mc.putTravelerPrm();
        string[] s = new string[4];
        for (int i = 0; i < 4; i++)
            s[i] = TUWnd.getText(mc.m_iWndTravelerPrm, i).m_s;
        Assert.Equal(new string[] { "(" + Destination.m_swaP[d * 4 + 1] + "," + Destination.m_swaP[d * 4] + ")",
            Station.getName(st[0]).m_s, Station.getName(st[1]).m_s,
            "(" + Destination.m_swaP[d * 4 + 3] + "," + Destination.m_swaP[d * 4 + 2] + ")" }, s);
        int[] p = t.getRYX();
        mc.nextFrame(600, 0);
        Assert.NotEqual(p, t.getRYX());
        runUntil(mc, () => Station.getWaitingNum(st[0]) == 5);
        Assert.Equal(Station.getRYX(st[0]), t.getRYX());
        // the fare: the train's income less its running costs (booked to m_la[2])
        long income = Train.m_IncomeY[0] + mc.m_la[2];
        int ptm = Station.m_PTM[st[0]];
        runUntil(mc, () => Train.getTakeP(0) == 5);
        Assert.Equal(0, Station.getWaitingNum(st[0]));
        Assert.Equal(new int[] { 0 }, Traveler.getPassengerList(0));
        Assert.Equal(Train.getRCYX(0, 0), t.getRYX());
        Assert.Equal(ptm + 5, Station.m_PTM[st[0]]);
        Assert.Equal(5 * 150, Train.m_IncomeY[0] + mc.m_la[2] - income);
        // the train's window lists them by the station they get off at, until they do
        mc.openTrainCmd(0);
        mc.putCmdWnd();
        Assert.Equal(Station.getName(st[1]).m_s + "まで     5人", TUWnd.getText(mc.m_iWndTrainPassenger, 0).m_s);
        runUntil(mc, () => Train.getTakeP(0) == 0);
        mc.putCmdWnd();
        Assert.Equal("乗客なし", TUWnd.getText(mc.m_iWndTrainPassenger, 0).m_s);
        // off at B, walking the last leg from B's corner
        Assert.Equal(2, (int)t.m_sbDTI);
        Assert.Equal(Station.getRYX(st[1]), Destination.getRYX(d, 2, 0, 0));
        runUntil(mc, () => Traveler.count() == 0);
        Assert.Equal(-1, (int)t.m_swDI);
    }

    [Fact]
    public void takeTrain_counts_boardings_at_the_train_station_by_the_start_house_or_office()
    {
        MainCanvas mc = game(1);
        int[] st = line(mc);
        // a group from a house (3 people) and one from an office (4) waiting at A
        int[] d = { trip(mc, st, 0, 0), trip(mc, st, 1, 0) };
        int[] typ = { 28, 40 };
        for (int i = 0; i < 2; i++)
        {
            mc.setMapTyp(Destination.m_swaP[d[i] * 4], Destination.m_swaP[d[i] * 4 + 1], typ[i]);
            int k = Traveler.add(d[i], 0, 3 + i);
            Traveler.obj[k].m_sbDTI = 1;
        }
        Traveler.advance(0);
        Assert.Equal(7, Station.getWaitingNum(st[0]));
        for (int c = 0; c < 216000 && (Train.m_NF[0] != FoBuild.m_fo[0] || Train.m_SP[0] >= 0); )
            c += mc.advanceTrain_nextCount(600);
        int[] a = { Station.m_PTM[st[0]], Station.m_PDH[st[0]], Station.m_PDO[st[0]], Station.m_PTM[st[1]] };
        mc.takeTrain(0);
        Assert.Equal(7, Train.getTakeP(0));
        Assert.Equal(new int[] { a[0] + 7, a[1] + 3, a[2] + 4, a[3] },
            new int[] { Station.m_PTM[st[0]], Station.m_PDH[st[0]], Station.m_PDO[st[0]], Station.m_PTM[st[1]] });
        // a crowded train (take rate over 200) marks the station's demand down instead
        int k2 = Traveler.add(d[0], 0, 1000);
        Traveler.obj[k2].m_sbDTI = 1;
        Traveler.advance(0);
        mc.takeTrain(0);
        Assert.Equal(-2 * 255, Station.m_PDH[st[0]]);
        Assert.Equal(-255, Station.m_PDO[st[0]]);
        // those the train had no room for stay waiting
        Assert.Equal(1000 - (Train.getTakeP(0) - 7), Station.getWaitingNum(st[0]));
        // their trips end at B: without it they are gone, and so is the train's load
        Traveler.remove_Station(st[1]);
        Assert.Equal(0, Train.getTakeP(0));
    }

    [Fact]
    public void Groups_ending_their_walk_on_one_tick_wait_as_one_and_the_group_below_still_walks()
    {
        MainCanvas mc = game(1);
        int[] st = line(mc);
        int d = trip(mc, st, 0, 0);
        Assert.NotEqual(2, d);
        for (int i = 0; i < 3; i++)
            Traveler.add(d, 0, 5 - i);
        Traveler.obj[2].m_sdwC = Traveler.obj[1].m_sdwC = 1 << 30;
        Traveler.advance(600);
        // slot 2 queues at A, slot 1 joins it (its count folded in), slot 0 walked on
        Assert.Equal(2, Traveler.getMerge(1));
        Assert.Equal(3 + 4, Station.getWaitingNum(st[0]));
        Assert.Equal(600, Traveler.obj[0].m_sdwC);
    }

    [Fact]
    public void A_full_transfer_table_refuses_unforced_trips()
    {
        MainCanvas mc = game(1);
        int[] st = line(mc);
        Transfer.resize(32767);
        for (int i = 0; i < 32767; i++)
            Transfer.m_typ[i] = 0;
        Assert.Equal(-4000, trip(mc, st, 0, 0));
        // a forced one is tried, and fails for want of room for its legs
        Assert.Equal(-1, trip(mc, st, 0, 1));
        for (int i = 32764; i < 32767; i++)
            Transfer.m_typ[i] = -1;
        Assert.Equal(1, (int)Destination.isTrain(trip(mc, st, 0, 0)));
    }

    [Fact]
    public void departH_cool_down_counts_back_to_minus_1_before_the_slot_plans_again()
    {
        MainCanvas mc = game(0);
        int bi = mc.toBl_Bu(Building.nextHouse());
        for (int k = 0; k < 8; k++)
            Block.m_swaDH[bi * 8 + k] = -3;
        // each call moves on to the next of the block's 8 slots and counts its wait up by one
        for (int n = 0; n < 16; n++)
            mc.departH(bi, 10);
        for (int k = 0; k < 8; k++)
            Assert.Equal(-1, Block.m_swaDH[bi * 8 + k]);
        Assert.Equal(0, Traveler.count() + Car.count() + Destination.size());
        // the slot is free: a plan is made, or a failed one waits its result times 8
        mc.departH(bi, 10);
        int v = Block.m_swaDH[bi * 8 + Block.getDestinationIdxH(bi)];
        Assert.True(v >= 0 ? Traveler.count() + Car.count() > 0 : v <= -8 && v % 8 == 0);
    }

    [Fact]
    public void renewPassenger_clears_only_the_kind_of_building_whose_slots_wait_the_most()
    {
        MainCanvas mc = Game.map(8);        // one block, houses and offices in a chequer
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
                mc.setMapTyp(y, x, 28 + (x + y) % 2 * 12);
        Block.m_swaDH[0] = -2;              // one house slot and two office slots waiting
        Block.m_swaDO[0] = Block.m_swaDO[1] = -2;
        int[] n = new int[64];
        for (int i = 0; i < 200; i++)
            mc.renewPassenger(0);
        for (int y = 0; y < 8; y++)
            for (int x = 0; x < 8; x++)
                n[mc.getMapTyp(y, x)]++;
        Assert.Equal(32, n[28]);
        Assert.True(n[40] < 32 && n[3] == 32 - n[40]);
    }

    [Fact]
    public void The_running_game_sends_people_out_of_the_blocks_and_a_load_puts_their_trips_back()
    {
        MainCanvas mc = game(0);
        mc.m_iWaitPassenger = 0;
        for (int i = 0; i < 1000 && Traveler.count() + Car.count() == 0; i++)
            Game.tick();
        Assert.True(Traveler.count() + Car.count() > 0);
        int d = Destination.size() - 1;
        int bi = Destination.getBI(d, 0);
        short[] a = (Map.isHouse(Destination.getTypeStart(d)) != 0) ? Block.m_swaDH : Block.m_swaDO;
        Assert.Contains((short)d, a);
        Assert.Equal(bi, System.Array.IndexOf(a, (short)d) / 8);
        // the slots are not saved: a load makes them again from the trips
        Block.init(Sub.m_iBY * Sub.m_iBX);
        Destination.renewBlockDestination();
        a = (Map.isHouse(Destination.getTypeStart(d)) != 0) ? Block.m_swaDH : Block.m_swaDO;
        Assert.Equal(bi, System.Array.IndexOf(a, (short)d) / 8);
    }

    // A trip by road between two buildings of the generated town (no stations in a free game).
    static int roadTrip(MainCanvas mc)
    {
        for (int i = 0; i < Building.size(); i++)
            for (int j = 0; j < Building.size(); j++)
            {
                if (System.Math.Abs(Building.obj[i].m_my - Building.obj[j].m_my) + System.Math.Abs(Building.obj[i].m_mx - Building.obj[j].m_mx) < 40)
                    continue;
                int d = mc.createDestination(i, j, (byte)0, (byte)0);
                if (d >= 0)
                    return d;
            }
        return -1;
    }

    [Fact]
    public void A_trip_by_road_becomes_a_car_that_drives_along_the_roads_and_is_gone_at_its_end()
    {
        MainCanvas mc = game(0);
        int d = roadTrip(mc);
        Assert.Equal(new int[] { 2, 3, 5, 4, 2 }, new int[] { Destination.getTransferTyp(d, 0),
            Destination.getTransferTyp(d, 1), Destination.getTransferTyp(d, 2), Destination.getTransferTyp(d, 3), Destination.getTransferTyp(d, 4) });
        Assert.Equal(3, mc.createTraveler(d, 3));
        Car car = Car.obj[0];
        // its window: where from and the end of each leg
        mc.m_iIdx = 0;
        mc.putCarPrm();
        Assert.Equal("(" + Destination.m_swaP[d * 4 + 1] + "," + Destination.m_swaP[d * 4] + ")", TUWnd.getText(mc.m_iWndCarPrm, 0).m_s);
        Assert.Equal(Destination.getTransferEXY(d, 4), TUWnd.getText(mc.m_iWndCarPrm, 5).m_s);
        // chosen on its cell, its view (展望) holds the cursor on it until ESC lets go
        sbyte run = mc.m_sba[2];
        mc.m_sba[2] = 1;
        mc.m_iaChoiceWnd = new int[] { 6, 0 };
        mc.openChoice(0);
        Game.key(4);
        Assert.Equal(new int[] { car.getRYX()[0] / 100, car.getRYX()[1] / 100, 1 }, new int[] { mc.m_swa[4], mc.m_swa[5], mc.m_bCarView });
        Game.key(5);
        Assert.Equal(new int[] { 0, 0, 1 }, new int[] { mc.m_bCarLock, mc.m_bCarView, mc.m_bCursorM });
        mc.m_sba[2] = run;
        // on every step it is on a road, or on the cells it starts from and goes to
        int moved = 0;
        int[] p = car.getRYX();
        for (int c = 0; c < 2592000 && car.isValid() != 0; c += 600)
        {
            mc.nextFrame(600, 0);
            if (car.isValid() == 0)
                break;
            int[] q = car.getRYX();
            int my = q[0] / 100, mx = q[1] / 100;
            Assert.True(Map.isRoad(my, mx) != 0
                || (my == Destination.m_swaP[d * 4] && mx == Destination.m_swaP[d * 4 + 1])
                || (my == Destination.m_swaP[d * 4 + 2] && mx == Destination.m_swaP[d * 4 + 3]));
            if (q[0] != p[0] || q[1] != p[1])
                moved++;
            p = q;
        }
        // gone next to where it goes; the trip stays for the block's next departures
        Assert.Equal(0, (int)car.isValid());
        Assert.True(moved > 100);
        Assert.True(System.Math.Abs(p[0] / 100 - Destination.m_swaP[d * 4 + 2]) + System.Math.Abs(p[1] / 100 - Destination.m_swaP[d * 4 + 3]) <= 1);
        Assert.Equal(1, (int)Destination.isValid(d));
    }

    [Fact]
    public void A_car_drives_on_past_the_map_height_on_a_map_wider_than_tall()
    {
        MainCanvas mc = game(0);
        mc.setMapSize(16, 64);
        mc.setMapTypAll(5);
        // a road along row 8 with side roads making crossings at x 10 and 50
        for (int x = 2; x < 62; x++)
            mc.createRoad(8, x);
        mc.createRoad(9, 10);
        mc.createRoad(9, 50);
        Crossing.setRoadCrossingAll();
        int d = mc.createDestination(7, 4, 7, 58, (byte)0, (byte)0);
        mc.createTraveler(d, 1);
        int mx = 0;
        for (int c = 0; c < 2592000 && Car.isValid(0) != 0; c += 600)
        {
            mx = Car.obj[0].getRYX()[1] / 100;
            mc.nextFrame(600, 0);
        }
        Assert.Equal(58, mx);
    }
}
