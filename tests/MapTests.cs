using Xunit;

public class MapTests
{
    // A new game: the title's entry, startScenario and the ticks of state 18 make the map.
    [Fact]
    public void New_game_makes_terrain_roads_and_288_buildings_with_block_counts_kept_by_setMapTyp()
    {
        MainCanvas mc = Game.generated(0);
        Assert.Equal(21, mc.m_iState);
        Assert.Equal(256, Map.m_my);

        int[] n = new int[52];
        for (int y = 0; y < Map.m_my; y++)
            for (int x = 0; x < Map.m_mx; x++)
                n[Map.getTyp(y, x)]++;
        Assert.True(n[4] > 0 && n[5] > 0 && n[6] > 0);
        int roads = 0, buildings = 0;
        for (int t = 11; t <= 26; t++) roads += n[t];
        for (int t = 28; t <= 51; t++) buildings += n[t];
        Assert.True(roads > 500);
        Assert.Equal(288, buildings);
        Assert.True(n[28] > 0 && n[40] > 0);
        for (int i = 0; i < 288; i++)
            Assert.Equal(Building.obj[i].m_type, Map.getTyp(Building.obj[i].m_my, Building.obj[i].m_mx));

        // Heights: flat land at 80, a 1500 peak, the sea edge at -20.
        int high = 0, flat = 0;
        for (int y = 0; y <= Map.m_my; y++)
            for (int x = 0; x <= Map.m_mx; x++)
            {
                high = System.Math.Max(high, Map.getSLv(y, x));
                if (Map.getSLv(y, x) == 80) flat++;
            }
        Assert.Equal(1500, high);
        Assert.True(flat > 257 * 257 / 4);
        Assert.Equal(-20, Map.getSLv(0, 100));
        Assert.Equal(-20, Map.getSLv(100, Map.m_mx));

        // Every crossing is a road of three or more links; the centre road is one.
        Assert.True(Crossing.size() > 0);
        for (int i = 0; i < Crossing.size(); i++)
            Assert.Equal(1, Map.isRoadCross(Crossing.m_my[i], Crossing.m_mx[i]));

        // Block house/office points equal the sum over their cells, as setMapTyp books them.
        for (int by = 0; by < Sub.m_iBY; by++)
            for (int bx = 0; bx < Sub.m_iBX; bx++)
            {
                int hp = 0, op = 0;
                for (int y = by * 8; y < by * 8 + 8; y++)
                    for (int x = bx * 8; x < bx * 8 + 8; x++)
                    {
                        int t = Map.getTyp(y, x);
                        if (t >= 28 && t <= 39) hp += t - 27;
                        if (t >= 40) op += t - 39;
                    }
                Assert.Equal(hp, Block.m_swaHP[by * Sub.m_iBX + bx]);
                Assert.Equal(op, Block.m_swaOP[by * Sub.m_iBX + bx]);
            }
    }

    [Fact]
    public void Land_value_of_own_land_and_rail_is_booked_into_m_la7_and_odd_values_settle_toward_neighbours()
    {
        MainCanvas mc = Game.map(24);
        mc.setMapTyp(1, 1, 2);
        mc.setMapTyp(2, 2, 7);
        long l = mc.m_la[7];
        mc.setMapVal_byx(0, 0, 4);
        Assert.Equal(l + 2 * (mc.getLandValue(4) - mc.getLandValue(0)), mc.m_la[7]);
        Assert.Equal(mc.getLandValue(4), mc.getLandValue_myx(7, 7));
        Assert.True(mc.getLandValue(4) > mc.getLandValue(0));
        mc.setMapVal_byx(0, 0, -1);
        Assert.Equal(4, mc.getMapVal_myx(3, 3));

        // An odd value is checked: below its highest neighbour by more than m_sba[17] it rises,
        // and its neighbours are marked (odd) for checking.
        mc.setMapVal_byx(1, 1, 3);
        mc.setMapVal_byx(1, 2, 20);
        mc.checkMapVal_byx(1, 1);
        Assert.Equal(4, mc.getMapVal_byx(1, 1));
        Assert.Equal(21, mc.getMapVal_byx(1, 2));
        Assert.Equal(21, mc.getNeiMapValMax_myx(9, 9));
    }

    [Fact]
    public void createRoad_shapes_roads_by_their_neighbours_and_cars_and_crossings_follow_them()
    {
        MainCanvas mc = Game.map(24);
        // A row (5,2)-(5,9), a column down from (5,5) to (9,5), along to (9,8) and up to (5,8).
        mc.createRoad(Sub.getUseMeshLine_m(5, 2, 5, 9));
        mc.createRoad(Sub.getUseMeshLine_m(6, 5, 9, 5));
        mc.createRoad(Sub.getUseMeshLine_m(9, 6, 9, 8));
        mc.createRoad(Sub.getUseMeshLine_m(8, 8, 6, 8));
        // 11 + bits of the road neighbours: 1 +x, 2 +y, 4 -x, 8 -y.
        Assert.Equal(11 + 1, Map.getTyp(5, 2));
        Assert.Equal(11 + 5, Map.getTyp(5, 3));
        Assert.Equal(11 + 7, Map.getTyp(5, 5));
        Assert.Equal(11 + 9, Map.getTyp(9, 5));
        Assert.Equal(11 + 12, Map.getTyp(9, 8));
        Assert.Equal(1, Map.isRoadCross(5, 8));
        Assert.Equal(1, Map.isRoadCurve(9, 5));
        Assert.Equal(2, Crossing.size());
        Assert.Equal(3, mc.getRoadNeighbor(6, 6) + mc.getRoadNeighbor(4, 5));

        // A car entering (9,5) downward (+y) turns at the curve to its +x edge; at the dead end
        // (5,2) it is sent back through the edge it came in by.
        Assert.Equal(TUJLib.toLong(950, 600), Map.getRoadNextRYX(9, 5, 1));
        Assert.Equal(TUJLib.toLong(550, 300), Map.getRoadNextRYX(5, 2, 2));
        Assert.Equal(TUJLib.toLong(550, 300), Map.getRoadRTYX(5, 2, 5, 3));

        // Links between the crossings (5,5) and (5,8): 3 cells along the row, 11 round the loop.
        Crossing.setRoadCrossingAll();
        int a = Crossing.m_my[0] == 5 && Crossing.m_mx[0] == 5 ? 0 : 1;
        int b = 1 - a;
        Assert.Equal(b, Crossing.m_aNI[a * 4 + 0]);
        Assert.Equal(3, Crossing.m_aNT[a * 4 + 0]);
        Assert.Equal(b, Crossing.m_aNI[a * 4 + 1]);
        Assert.Equal(11, Crossing.m_aNT[a * 4 + 1]);
        Assert.Equal(-1, Crossing.m_aNI[a * 4 + 2]);

        // From road (5,3) to road (7,8): east to (5,5), on to (5,8), then down (+y).
        Assert.Equal(new int[] { 0, a, b, 1 }, Crossing.getViaList(5, 3, 7, 8));
        Assert.Equal(TUJLib.toLong(550, 400), Crossing.getRoadNextRYX(5, 3, 5, 5));
        Assert.Equal(TUJLib.toLong(600, 850), Crossing.getRoadNextRYX(5, 8, 6, 8));
        Assert.Equal(-1L, Crossing.getRoadNextRYX(5, 5, 5, 5));
        Assert.Equal(-1L, Crossing.getRoadNextRYX(5, 3, 7, 8));
    }

    [Fact]
    public void Each_departure_takes_the_next_of_the_eight_block_slots_and_failed_slots_count_against_the_block()
    {
        MainCanvas mc = Game.map(24);
        for (int k = 0; k < 8; k++)
            Block.m_swaDH[k] = -8;
        Assert.Equal(-8, Block.getHIn(0, 0));
        // A slot in cool-down counts one back each time its turn comes.
        for (int i = 0; i < 9; i++)
            mc.departH(0, 10);
        Assert.Equal(1, Block.getDestinationIdxH(0));
        Assert.Equal(new short[] { -7, -6, -7, -7, -7, -7, -7, -7 }, new System.ArraySegment<short>(Block.m_swaDH, 0, 8));
        Assert.Equal(0, Block.getOIn(0, 0));

        // restore frees slots whose destination is gone.
        Block.m_swaDO[3] = 5;
        Assert.Equal(1, Block.getOIn(0, 0));
        Block.restore();
        Assert.Equal(-1, Block.m_swaDO[3]);
    }

    [Fact]
    public void Screen_and_map_coordinates_round_trip_with_rows_growing_upward()
    {
        MainCanvas mc = Game.map(24);
        mc.renewBlockSize(0);
        mc.m_sdwa[15] = 1234;
        mc.m_sdwa[16] = 987;
        for (int m = 0; m < 24; m++)
        {
            Assert.Equal(m, mc.getMYfromSY(mc.getSYfromMY(m)));
            Assert.Equal(m, mc.getMYfromPY(mc.getPYfromMY(m)));
            Assert.Equal(m, mc.getMXfromSX(mc.getSXfromMX(m)));
        }
        Assert.True(mc.getPYfromMY(5) < mc.getPYfromMY(4));
        Assert.Equal(mc.getHeight() / 2, mc.getSYfromRY(1234));
    }

    [Fact]
    public void Different_seeds_make_different_maps()
    {
        MainCanvas mc = Game.map(24);
        mc.setMapSize(256, 256);
        mc.RND_type = 1;
        mc.createMap(Sub.m_iBY, Sub.m_iBX);
        sbyte[] a = (sbyte[])Map.m_aTyp.Clone();
        mc.RND_type = 2;
        mc.createMap(Sub.m_iBY, Sub.m_iBX);
        Assert.NotEqual(a, Map.m_aTyp);
    }
}
