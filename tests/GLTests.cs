using System.Runtime.InteropServices;
using Xunit;

/// <summary>
/// The GL path: the GLX context on Activity's GL child control, Graphics_GL/TUOGL drawing over the
/// scene, TU3DGroup's display lists, blending and textures. Pixels are read back from the frame
/// being drawn (the back buffer) before it is swapped.
/// </summary>
public class GLTests
{
    [DllImport("libGL.so.1")]
    static extern void glReadPixels(int x, int y, int width, int height, uint format, uint type, byte[] pixels);

    /// <summary>0xRRGGBB at GL window pixel (x, y), origin bottom-left.</summary>
    internal static int pixel(int x, int y)
    {
        byte[] px = new byte[4];
        glReadPixels(x, y, 1, 1, 0x1908 /*GL_RGBA*/, 0x1401 /*GL_UNSIGNED_BYTE*/, px);
        return px[0] << 16 | px[1] << 8 | px[2];
    }

    /// <summary>
    /// As toQV2 then the switch to 3D do: the context made current on the still hidden GL child,
    /// then the child shown; a black cleared frame.
    /// </summary>
    internal static unsafe Graphics3D start3D()
    {
        Game.start();
        Assert.Equal(1, Module1.wglMakeCurrent(Activity.s_gl.m_hDC, Module1.g_hRC));
        Activity.s_o.setGL(true);
        Graphics3D g3 = new Graphics3D(0, 0, 0);
        // (0, 0) in the middle of the window, z towards the viewer
        g3.setParallelView(TUBase.s_iWidth, TUBase.s_iHeight);
        return g3;
    }

    [Fact]
    public unsafe void FillRect_on_the_GL_control_draws_each_rect_over_the_earlier_ones_and_swaps()
    {
        start3D();
        Graphics_GL g = Activity.s_gl;
        int h = TUBase.s_iHeight;
        g.@lock();
        g.m_iColor = 0xff0000;
        g.fillRect(100, 100, 60, 40);
        g.m_iColor = 0x3366cc;
        g.fillRect(130, 120, 60, 40);
        Assert.Equal(0xff0000, pixel(110, h - 110));
        Assert.Equal(0x3366cc, pixel(140, h - 130));
        Assert.Equal(0x3366cc, pixel(180, h - 150));
        Assert.Equal(0, pixel(90, h - 90));
        g.unlock(1);
        Assert.True(Module1.wglGetCurrentDC() == g.m_hDC);
    }

    [Fact]
    public void TU3DGroup_draws_its_models_placed_and_turned_and_keeps_them_in_a_display_list()
    {
        Graphics3D g3 = start3D();
        float[][] ve = { new float[] { 0, 0, 0, 40, 0, 0, 0, 40, 0, 40, 40, 0 } };
        TU3D flat = new TU3D(ve, new int[] { 0x00ff00 }, -1);
        TU3D lit = new TU3D(ve, new int[] { 0x008000 }, -1);
        TU3DGroup gr = new TU3DGroup(-200, 0, -100, null);
        // turned 90 degrees about z: x -40..0, y 0..40, then moved to (100, 50) and by the origin
        gr.addElement(flat, 0, 0, 50, 100, 90);
        gr.addElement(lit, 1, 0, -100, 100, 0);
        Assert.Equal(1, gr.render(g3));
        int cx = TUBase.s_iWidth / 2, cy = TUBase.s_iHeight / 2;
        Assert.Equal(0x00ff00, pixel(cx - 120, cy + 70));
        Assert.Equal(0, pixel(cx - 80, cy + 70));
        // lit from the front: green brighter than its 0x80, and still only green
        int c = pixel(cx - 80, cy - 80);
        Assert.Equal(0, c & 0xff00ff);
        Assert.True((c >> 8) > 0x80);

        // the list drawn again ignores later changes until it is deleted
        Assert.NotEqual(0u, gr.m_uiDL);
        gr.m_iaX[0] += 300;
        new Graphics3D(0, 0, 0);
        gr.render(g3);
        Assert.Equal(0x00ff00, pixel(cx - 120, cy + 70));
        gr.deleteDList();
        Assert.Equal(0u, gr.m_uiDL);
        new Graphics3D(0, 0, 0);
        gr.render(g3);
        Assert.Equal(0, pixel(cx - 120, cy + 70));
        Assert.Equal(0x00ff00, pixel(cx + 180, cy + 70));
    }

    [Fact]
    public void Blended_primitive_with_transparency_25_lets_a_quarter_of_the_background_through()
    {
        Graphics3D g3 = start3D();
        PrimitiveEx p = new PrimitiveEx(4, 1024, 1);
        int[] v = { -50, -50, -10, 50, -50, -10, 50, 50, -10, -50, 50, -10 };
        System.Array.Copy(v, p.getVertexArray(), v.Length);
        p.getColorArray()[0] = 0xffffff;
        p.setBlendMode(32);
        p.setTransparency(25f);
        g3.renderObject3D(p, null);
        Assert.Equal(0xbfbfbf, pixel(TUBase.s_iWidth / 2, TUBase.s_iHeight / 2));
    }

    [Fact]
    public void Texture_keeps_its_colours_and_has_its_top_row_at_texcoord_y_0()
    {
        Graphics3D g3 = start3D();
        string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gltests_tex.bmp");
        using (System.Drawing.Bitmap b = new System.Drawing.Bitmap(2, 2))
        {
            b.SetPixel(0, 0, System.Drawing.Color.FromArgb(255, 0, 0));
            b.SetPixel(1, 0, System.Drawing.Color.FromArgb(0, 255, 0));
            b.SetPixel(0, 1, System.Drawing.Color.FromArgb(0, 0, 255));
            b.SetPixel(1, 1, System.Drawing.Color.FromArgb(255, 255, 255));
            b.Save(path, System.Drawing.Imaging.ImageFormat.Bmp);
        }
        PrimitiveEx p = new PrimitiveEx(4, 12288, 1);
        p.m_texture = new TUTexture(path);
        int[] v = { -100, -100, -10, 100, -100, -10, 100, 100, -10, -100, 100, -10 };
        System.Array.Copy(v, p.getVertexArray(), v.Length);
        // the quad's top edge (y 100) takes texcoord y 0
        int[] tc = { 0, 2, 2, 2, 2, 0, 0, 0 };
        System.Array.Copy(tc, p.m_texcoord, tc.Length);
        g3.renderObject3D(p, null);
        int cx = TUBase.s_iWidth / 2, cy = TUBase.s_iHeight / 2;
        Assert.Equal(0xff0000, pixel(cx - 95, cy + 95));
        Assert.Equal(0x00ff00, pixel(cx + 95, cy + 95));
        Assert.Equal(0x0000ff, pixel(cx - 95, cy - 95));
        Assert.NotEqual(0u, p.m_texture.m_uiTex);
    }
}
