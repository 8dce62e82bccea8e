using System.Windows.Forms;
using Xunit;

/// <summary>
/// The 3D views: F6 (change3D) and the follow views switching the GL view, putMap3D looking at
/// the cursor from m_swa[3], Put3D's blocks of 8 x 8 cells (800 fine units), the res models, and
/// text and shapes drawn over the 3D scene. A flat 64 x 64 map of paddy (type 5) at z 80, time
/// stopped; 100 fine units a cell.
/// </summary>
public class ViewTests
{
    [Fact]
    public void F6_steps_2D_QV2_QV3_3D_2D_high_2D_showing_the_GL_view_from_QV2_to_3D_and_F10_F11_raise_and_lower_the_eye()
    {
        MainCanvas mc = Game.flat();
        int[] view = { 2, 3, 4, 0, 1 };
        for (int i = 0; i < view.Length; i++)
        {
            Game.key(16);
            Assert.Equal(view[i], (int)mc.m_sba[5]);
            Assert.Equal(view[i] >= 2, Activity.s_o.m_glView.Visible);
            if (i < 3)
                Assert.Equal(view[i] >= 3 ? 1 : 0, (int)mc.m_bBuNorNow);
            if (view[i] != 3)
                continue;
            int va = mc.m_iVA;
            Game.key(Activity.toKeyIndex(Keys.F10));
            Assert.True(mc.m_iVA > va);
            va = mc.m_iVA;
            Game.key(Activity.toKeyIndex(Keys.F11));
            Assert.True(mc.m_iVA < va);
        }
        Assert.Equal(0, mc.m_bPaint);
    }

    [Fact]
    public void F6_leaves_a_train_view_for_2D_high_keeping_the_train_and_the_3D_view_goes_back_to_it()
    {
        MainCanvas mc = Game.flat();
        mc.m_iFT = 0;
        mc.m_iFZ = 80;
        mc.m_iFY = 1050;
        mc.m_iFX = 1000;
        mc.m_sdwa[12] = 80;
        mc.m_sdwa[13] = 1050;
        mc.m_sdwa[14] = 3000;
        mc.extendRail(0, 0);
        mc.constructRail();
        mc.buyTrain_main(0, 2, 0);
        mc.m_iTrainIdx = Train.toIndex(0);
        Train.setRail(mc.m_iTrainIdx, 1050, 1200, 0, 1);
        // the back view: 3D, from the front car turned 180 degrees
        mc.startTrainView(2);
        for (int i = 0; i < 10 && mc.m_sdwa[16] != Train.getRCX(mc.m_iTrainIdx, 0); i++)
            Game.tick();
        Assert.Equal(4, (int)mc.m_sba[5]);
        Assert.Equal(180, mc.m_iVR);
        Assert.True(Activity.s_o.m_glView.Visible);
        Assert.Equal(Train.getRCX(mc.m_iTrainIdx, 0), mc.m_sdwa[16]);
        Game.key(16);
        Assert.Equal(0, (int)mc.m_sba[5]);
        Assert.Equal(-2, mc.m_iTrainView);
        Assert.False(Activity.s_o.m_glView.Visible);
        for (int i = 0; i < 4; i++)
            Game.key(16);
        Assert.Equal(4, (int)mc.m_sba[5]);
        Assert.Equal(-2, mc.m_iTrainView);
        Game.key(16);
        Assert.Equal(2, mc.m_iTrainView);
        Assert.Equal(4, (int)mc.m_sba[5]);
        Assert.Equal(0, mc.m_bPaint);
    }

    [Fact]
    public void Quarter_view_2_puts_the_cursor_cell_mid_screen_at_the_2D_scale_seen_from_the_azimuth_m_swa3()
    {
        MainCanvas mc = Game.flat();
        mc.setMapTyp(20, 21, 0);            // sea east of the cursor cell (20, 20)
        mc.setMapTyp(21, 20, 9);            // yard north of it
        Game.key(16);
        mc.m_swa[3] = 0;                    // the eye east of the cursor
        mc.m_la[15] = mc.m_la[16] = 2050000;
        mc.m_swa[4] = mc.m_swa[5] = 20;
        mc.m_lMCZ = 80000;
        mc.setPutArea();
        mc.putMap3D();
        Assert.True(mc.m_iPut3DCreate > 0);
        while (Put3D.create(64) != 0)
        {
        }
        mc.putMap3D();
        Assert.Equal(0, mc.m_iPut3DCreate);
        // the nearer cell east below the middle, north to the right; QV2 has no light
        int cx = TUBase.s_iWidth / 2, cy = TUBase.s_iHeight / 2, s = mc.m_iBlockSize;
        double el = System.Math.Atan2(mc.m_iVA, 13856);
        Assert.Equal(0x000099, GLTests.pixel(cx, cy - (int)(s * System.Math.Sin(el))));
        Assert.Equal(0xaacccc, GLTests.pixel(cx + s, cy));
    }

    [Fact]
    public unsafe void Put3D_keeps_blocks_in_ring_slots_builds_a_coarse_block_from_four_and_a_cell_change_drops_both()
    {
        MainCanvas mc = Game.flat();
        mc.setMapTyp(10, 9, 11 + 1 + 4);    // road along x
        mc.setMapTyp(10, 10, 11 + 4 + 2);   // curve -x +y: L turned 90
        mc.setMapTyp(10, 11, 11 + 1 + 2 + 4);   // T without -y
        Assert.Equal(1 * 32 + 1, Put3D.getIndex(1, 1, 1));
        Assert.Equal(-1, Put3D.getIndex(8, 0, 1));
        Put3D.create(1, 1, 1);
        TU3DGroup g = Put3D.getObj(1, 1, 1).m_3dg;
        Assert.Equal(800, g.m_iX);
        // the roads at their cell centres, then the ground: a row a cell, coloured by type
        Assert.Equal(new int[] { 0, 90, 0 }, new int[] { g.m_iaAngle[0], g.m_iaAngle[1], g.m_iaAngle[2] });
        Assert.Equal(250, g.m_iaY[1]);
        Assert.Equal(250, g.m_iaX[1]);
        TU3D gr = g.m_t3a[3];
        Assert.Equal(64, gr.m_ve.Length);
        Assert.Equal(0xaaaaaa, gr.m_cl[2 * 8 + 1]);
        Assert.Equal(0x66dd33, gr.m_cl[0]);
        // block (0, 0) of size 2 waits for its four children
        Assert.Equal(0, (int)Put3D.create_id(2, Put3D.getID(0, 0, 2)));
        Put3D.create(0, 0, 1);
        Put3D.create(0, 1, 1);
        Put3D.create(1, 0, 1);
        Assert.Equal(1, (int)Put3D.create_id(2, Put3D.getID(0, 0, 2)));
        int n = 0;
        for (int i = 0; i < 4; i++)
            n += Put3D.getObj(i / 2, i % 2, 1).m_3dg.m_iNum;
        Assert.Equal(n, Put3D.getObj(0, 0, 2).m_3dg.m_iNum);
        // drawn once, each keeps a display list until it is dropped
        Module1.wglMakeCurrent(Activity.s_gl.m_hDC, Module1.g_hRC);
        TU3DGroup g2 = Put3D.getObj(0, 0, 2).m_3dg;
        g.render(new Graphics3D(0, 0, 0));
        g2.render(new Graphics3D(0, 0, 0));
        Assert.NotEqual(0u, g2.m_uiDL);
        mc.setMapTyp(10, 9, 3);
        Assert.Null(Put3D.getObj(1, 1, 1));
        Assert.Null(Put3D.getObj(0, 0, 2));
        Assert.Equal(0u, g.m_uiDL);
        Assert.Equal(0u, g2.m_uiDL);
        Assert.NotNull(Put3D.getObj(0, 0, 1));
    }

    [Fact]
    public void Put3D_init_reads_every_res_model_and_a_model_is_a_box_with_its_texcoords_moved_into_the_atlas()
    {
        Game.start();
        Put3D.s_3dRoadC = null;
        Put3D.init(800, 0, 1);
        Assert.NotNull(Put3D.s_3dRoadC);
        TU3D t = new TU3D("building/house1", 0, 64);
        // the walls as one strip of 10 points, the top of 4, both lit
        Assert.Equal(new int[] { 30, 12 }, new int[] { t.m_ve[0].Length, t.m_ve[1].Length });
        Assert.Equal(new int[] { 1, 1 }, t.m_no);
        Assert.Equal(64, t.m_tc[0][0]);
        Assert.Equal(0, t.m_tc[0][1]);
        // 8 wall and 2 top triangles
        Assert.Equal(10 * 9, t.getVertexArrayi(0, -3).Length);
    }

    [Fact]
    public void Text_and_polygons_on_the_GL_view_are_drawn_as_images_in_the_order_of_the_rects()
    {
        GLTests.start3D();
        Graphics_GL g = Activity.s_gl;
        int h = TUBase.s_iHeight;
        TUGrph tug = new TUGrph();
        tug.m_g = g;
        tug.setFont(new DJFont(40));
        g.@lock();
        tug.setColor(0x0000ff);
        g.fillRect(100, 100, 300, 100);
        tug.drawString("WWWW", 110, 150, 0xffffff);
        tug.setColor(0xff0000);
        tug.fillPolygon(new int[] { 190, 300, 190, 380, 120, 340 });
        // white glyph pixels and the blue window between them
        int white = 0, blue = 0;
        for (int x = 110; x < 190; x++)
        {
            int c = GLTests.pixel(x, h - 130);
            white += (c == 0xffffff) ? 1 : 0;
            blue += (c == 0x0000ff) ? 1 : 0;
        }
        Assert.True(white > 0 && blue > 0);
        Assert.Equal(0xff0000, GLTests.pixel(340, h - 170));
        // a rect drawn later lies over the text
        tug.setColor(0x00ff00);
        g.fillRect(100, 100, 100, 100);
        for (int x = 110; x < 190; x++)
            Assert.Equal(0x00ff00, GLTests.pixel(x, h - 130));
        g.unlock(1);
    }
}
