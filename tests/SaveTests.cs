/*
 * Round-trips a built game through a save file and checks that the map, rails, train, fund and
 * time come back. It also merges a saved copy beside the live map and checks that its cross-links
 * are rebased by the first map's counts. The rest covers the named-entry stream, run compression,
 * the settings file, a net save and the open-file dialog. game() builds the shared scene: findSite
 * writes a level site into the static s_y and s_x, which tests then read to place more track.
 * Paths reach the game as zero-terminated sbyte arrays from sz, pinned with fixed.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

/// <summary>
/// Saving and loading a game, merging a saved map beside the current one, the named entries of
/// the save file, the settings file and the game's server (its loopback stand-in).
/// </summary>
public class SaveTests
{
    /// <summary>
    /// Static, so every call of game() overwrites them through findSite, and a test reads them
    /// afterwards to lay track beside the line.
    /// </summary>
    static int s_y, s_x;    // the line's row and first cell

    // A started game (scenario 0, running) with a 2 km line over 22 free level cells of rows s_y
    // and s_y + 1: a platform, a signal and train 0 on it.
    static MainCanvas game()
    {
        MainCanvas mc = Game.generated(0);
        // A large fund so that the track, platform, signal and train below can all be paid for on
        // a generated map.
        mc.setFund(100000000L);
        mc.m_iRailSpd = 9;
        findSite();
        // Fine units, 100 to a cell: y is the middle of row s_y and x the left edge of cell s_x;
        // with s_y 8 and s_x 8, y is 850 and x 800.
        int y = s_y * 100 + 50, x = s_x * 100;
        Game.lay(mc, 0, y, x, y, x + 2000);
        mc.constructFoBuild(0, y, x + 400, y, x + 800);
        // The generated map is not flat, so the signal's height is read from the map at its point
        // rather than taken as 80.
        mc.setSignal((int)Map.getZ_RYX(y, x + 1500), y, x + 1500);
        mc.buyTrain_main(0, 2, 0);
        // Puts train 0 at x + 200, on the line short of the platform that runs from x + 400 to x +
        // 800.
        Train.setRail(Train.toIndex(0), y, x + 200, 0, 1);
        return mc;
    }

    /// <summary>
    /// Scans rows from 8 down and cells 8 to 219 across each row, and stops at the first site
    /// free() accepts, leaving it in s_y and s_x.
    /// </summary>
    static void findSite()
    {
        for (s_y = 8; ; s_y++)
            for (s_x = 8; s_x < 220; s_x++)
                if (free(s_y, s_x))
                    return;
    }

    /// <summary>
    /// Types must lie in 3 to 6 on rows my and my + 1 over 22 cells. Levels are compared one row
    /// and one cell further, so for my 8 and mx 8 the levels of rows 9 to 10 and cells 9 to 30 must
    /// also equal the corner's.
    /// </summary>
    static bool free(int my, int mx)
    {
        for (int y = my; y < my + 2; y++)
            for (int x = mx; x < mx + 22; x++)
                if (Map.getTyp(y, x) < 3 || Map.getTyp(y, x) > 6 || Map.getSLv(y, x) != Map.getSLv(my, mx)
                        || Map.getSLv(y + 1, x + 1) != Map.getSLv(my, mx))
                    return false;
        return true;
    }

    static unsafe void save(MainCanvas mc, string fn)
    {
        // saveGame takes a pointer, so the name's bytes are pinned for the call, and a result
        // other than 1 fails the test.
        fixed (sbyte* p = sz(fn))
            Assert.Equal(1, (int)mc.saveGame(p));
    }

    static sbyte[] sz(string s)
    {
        // The trailing zero is the terminator the pointer-taking calls read up to, and BlockCopy
        // copies the bytes unchanged into the signed array.
        byte[] b = System.Text.Encoding.Default.GetBytes(s + "\0");
        sbyte[] r = new sbyte[b.Length];
        System.Buffer.BlockCopy(b, 0, r, 0, b.Length);
        return r;
    }

    [Fact]
    public unsafe void Loading_brings_back_the_saved_map_rails_trains_fund_and_time()
    {
        MainCanvas mc = game();
        string fn = Path.GetTempFileName();
        save(mc, fn);
        // Snapshots are cloned so that the changes made below cannot alter them before the
        // comparison.
        sbyte[] typ = (sbyte[])Map.m_aTyp.Clone();
        short[] slv = (short[])Map.m_aSLv.Clone();
        int rails = Rail.size(), ti = Train.toIndex(0);
        int[] fx = (int[])Rail.m_iFX.Clone();
        // Train_rs arrays hold two slots per entry, and index rs * 2 is the first of train 0's
        // pair.
        int rs = Train.obj[ti].m_rs, ari = Train_rs.m_ari[rs * 2], arp = Train_rs.m_arp[rs * 2];
        long fund = mc.m_la[1], time = mc.m_la[0];
        string st = Station.getName(0).m_s;
        int buildings = Building.size();

        // change things: more track, money, time and a cell
        Game.lay(mc, 0, s_y * 100 + 150, s_x * 100, s_y * 100 + 150, s_x * 100 + 2000);
        mc.setFund(5L);
        for (int i = 0; i < 5; i++)
            Game.tick();
        // A cell changed after the save, which loading must undo.
        Map.setTyp(3, 3, 7);
        Assert.NotEqual(rails, Rail.size());

        fixed (sbyte* p = sz(fn))
            mc.loadGame(p);
        File.Delete(fn);
        Assert.Equal(typ, Map.m_aTyp);
        Assert.Equal(slv, Map.m_aSLv);
        // The generated scenario's map height, which must not change across a load.
        Assert.Equal(256, Map.m_my);
        Assert.Equal(rails, Rail.size());
        Assert.Equal(fx, Rail.m_iFX);
        Assert.Equal(ti, Train.toIndex(0));
        Assert.Equal(1, (int)Train.isArrange(ti));
        Assert.Equal(rs, (int)Train.obj[ti].m_rs);
        Assert.Equal(ari, Train_rs.m_ari[rs * 2]);
        Assert.Equal(arp, Train_rs.m_arp[rs * 2]);
        Assert.Equal(fund, mc.m_la[1]);
        Assert.Equal(time, mc.m_la[0]);
        Assert.Equal(st, Station.getName(0).m_s);
        Assert.Equal(buildings, Building.size());
        // the game goes on from there
        for (int i = 0; i < 5; i++)
            Game.tick();
        Assert.True(mc.m_la[0] > time);
    }

    [Fact]
    public unsafe void A_merged_map_lies_beside_the_first_with_its_rails_stations_and_trains_rebased()
    {
        MainCanvas mc = game();
        int b = mc.constructStation(0, s_y + 1, s_x + 6);
        int ti = Train.toIndex(0);
        // NF is set to form 0, so after the merge the copied train is expected to point at form 0
        // + forms.
        Train.m_NF[ti] = 0;     // as if it had stopped at the platform
        mc.buyTrain_main(0, 1, 1);  // train 1 not placed
        // two cars (without a trip) a long way from their next points
        Car.resize(2);
        for (int i = 0; i < 2; i++)
        {
            Car.obj[i] = new Car();
            Car.obj[i].m_swDI = -1;
            Car.obj[i].m_RP = 1000 + i;
        }
        Property.add(0);    // the company owns building 0
        // a trip of one leg: its other seven legs are none (-1)
        int tr = Transfer.add(0, 1, 1, 2, 2, new int[0]);
        int d = Destination.add(1, 1, 2, 2, new int[] { tr });
        Assert.NotNull(mc.createTransferW(1, 1050, 1050, 1050, 1450, 1));     // a walk
        string fn = Path.GetTempFileName();
        save(mc, fn);
        // no is the number the merged copy of train 0 should get, one past the largest in use
        // before the merge.
        int trs = Transfer.size(), ds = Destination.size(), cr = Crossing.size(), no = Train.getMaxNo() + 1;
        int ps = Property.size(), bs = Building.size(), res = RoadExtend.size();
        int rails = Rail.size(), hs = Heisoku.size(), sig = Signal.size(), forms = Form.size();
        int stations = Station.size(), trains = Train.size(), rss = Train_rs.size(), w = mc.m_swa[1];
        // The expected shift of rail and car x positions: the first map's width in cells times
        // m_swa[6].
        int off = w * mc.m_swa[6];
        // Changes a land value before lv is cloned, so the check below proves the merge keeps the
        // first map's values rather than reloading them.
        mc.addMapVal_myx(s_y, s_x, 6);
        short[] lv = (short[])Block.m_swLVC.Clone();
        int bw = Sub.m_iBX;
        int sbs = StBuild.size();
        sbyte[] typ = (sbyte[])Map.m_aTyp.Clone();

        fixed (sbyte* p = sz(fn))
            mc.mergeMap(0, p);
        File.Delete(fn);
        Assert.Equal(2 * w, (int)mc.m_swa[1]);
        Assert.Equal(2 * w, Map.m_mx);
        for (int i = 0; i < typ.Length; i++)
            Assert.Equal(typ[i], Map.getTyp(i / w, i % w + w));
        // the first map's blocks keep their land values
        for (int i = 0; i < lv.Length; i++)
            Assert.Equal(lv[i], mc.getMapVal_byx(i / bw, i % bw));
        // rails: moved by the old width, their blocks and signals the merged ones
        Assert.Equal(2 * rails, Rail.size());
        for (int r = 0; r < rails; r++)
        {
            Assert.Equal(Rail.m_iFX[r] + off, Rail.m_iFX[rails + r]);
            Assert.Equal(Rail.m_iFY[r], Rail.m_iFY[rails + r]);
            Assert.Equal(Rail.m_iHS[r] + hs, (int)Rail.m_iHS[rails + r]);
            // A negative signal index means no signal and is left out of the rebasing check.
            if (Rail.m_iSS[r] >= 0)
                Assert.Equal(Rail.m_iSS[r] + sig, (int)Rail.m_iSS[rails + r]);
            if (Rail.m_iSE[r] >= 0)
                Assert.Equal(Rail.m_iSE[r] + sig, (int)Rail.m_iSE[rails + r]);
        }
        Assert.Equal(2 * sig, Signal.size());
        // stations: moved, and the merged platforms belong to the merged stations
        Assert.Equal(2 * stations, Station.size());
        Assert.Equal(Station.m_x[0] + w, (int)Station.m_x[stations]);
        Assert.Equal(Station.getName(0).m_s, Station.getName(stations).m_s);
        for (int f = 0; f < forms; f++)
            Assert.Equal(Form.m_st[f] + stations, (int)Form.m_st[forms + f]);
        Assert.Equal(StBuild.obj[b].m_st + stations, (int)StBuild.obj[sbs + b].m_st);
        Assert.Equal(s_x + 6 + w, (int)StBuild.obj[sbs + b].m_mx);
        // the roads that grow from it
        Assert.True(res > 0);
        for (int r = 0; r < res; r++)
            Assert.Equal(RoadExtend.m_sb[r] < 0 ? -1 : RoadExtend.m_sb[r] + sbs, (int)RoadExtend.m_sb[res + r]);
        // trains: a new number, its cars on the merged rails at the same places
        Assert.Equal(2 * trains, Train.size());
        int tj = trains + ti;
        Assert.Equal(1, (int)Train.isArrange(tj));
        Assert.Equal(no, (int)Train.m_n[tj]);
        int rs = Train.obj[ti].m_rs, rsj = Train.obj[tj].m_rs;
        Assert.Equal(rs + rss, rsj);
        Assert.Equal(Train_rs.m_ari[rs * 2] + rails, Train_rs.m_ari[rsj * 2]);
        Assert.Equal(Train_rs.m_ax[rs * 2] + off, Train_rs.m_ax[rsj * 2]);
        // The direction bit is masked off the rail index before looking up its block, which must
        // be held by the merged train tj.
        Assert.Equal(tj, (int)Heisoku.m_ti[Rail.m_iHS[Train_rs.m_ari[rsj * 2] & Rail.MASK]]);
        Assert.Equal(forms, (int)Train.m_NF[tj]);
        int un = trains + Train.toIndex(1);
        Assert.Equal(0, (int)Train.isArrange(un));
        // A train never placed keeps -1 as its rail after the merge.
        Assert.Equal(-1, Train_rs.m_ari[Train.obj[un].m_rs * 2]);
        // property, trips and road crossings: their links rebased, "none" stays none
        Assert.Equal(bs, (int)Property.m_bi[ps]);
        // Destinations hold eight leg slots each: the first is rebased by the Transfer count, the
        // unused second stays -1.
        Assert.Equal(tr + trs, (int)Destination.m_swaC[(ds + d) * 8]);
        Assert.Equal(-1, (int)Destination.m_swaC[(ds + d) * 8 + 1]);
        Assert.True(cr > 0);
        // Each crossing has four neighbour links; -1 stays -1 and any other moves up by cr.
        for (int c = 0; c < cr * 4; c++)
            Assert.Equal(Crossing.m_aNI[c] < 0 ? -1 : Crossing.m_aNI[c] + cr, (int)Crossing.m_aNI[cr * 4 + c]);
        Assert.Equal(1000L, Car.obj[2].m_RP);
        Assert.Equal(1001L, Car.obj[3].m_RP);
        // the tables made from these are made again, and the game goes on
        mc.loadGameProcess();
        Assert.NotNull(mc.createTransferW(1, 20050, 1050, 20050, 1450, 1));   // one far down
        long time = mc.m_la[0];
        for (int i = 0; i < 3; i++)
            Game.tick();
        Assert.True(mc.m_la[0] > time);
    }

    [Fact]
    public void TUFile_read_goes_forward_to_its_entry_past_the_others_and_keeps_the_stored_form()
    {
        Game.start();
        MainCanvas mc = MainCanvas.s_o;
        MemoryStream ms = new MemoryStream();
        j2me.DataOutputStream dos = new j2me.DataOutputStream(ms);
        // The column is written with compression mode 2, so its stored form differs from lv and
        // the read returns the stored form.
        short[] lv = { 80, 80, 80, 80, 81, 82 };
        mc.SPWrite(dos, mtp("a.bin", new sbyte[] { 1, 2, 3 }, 0), -1);
        mc.SPWrite(dos, mtp("b.bin", new int[] { 7, -8 }, 0), -1);
        mc.SPWrite(dos, mtp("c.bin", lv, 2), -1);
        mc.SPWrite(dos, mtp("d.bin", new long[] { 1L << 40 }, 0), -1);
        j2me.DataInputStream di = new j2me.DataInputStream(new j2me.InputStream(new MemoryStream(ms.ToArray())));
        // Reading b passes over a, and reading d passes over c; the reader only goes forward, so
        // asking for a afterwards throws.
        Assert.Equal(new int[] { 7, -8 }, TUJLib.TUFile_readSDWORD(di, "b.bin"));
        Assert.Equal(new long[] { 1L << 40 }, TUJLib.TUFile_readSQWORD(di, "d.bin"));
        Assert.Throws<j2me.IOException>(() => TUJLib.TUFile_readSBYTE(di, "a.bin"));
        // A fresh reader over the same bytes starts again from the first entry.
        di = new j2me.DataInputStream(new j2me.InputStream(new MemoryStream(ms.ToArray())));
        short[] c = TUJLib.TUFile_readSWORD(di, "c.bin");
        Assert.Equal(TUJLib.compressSW(lv), c);
        Assert.Equal(lv, TUJLib.decompressSW(c));
        // an entry's name read back by readDIS
        J_String name = null;
        di = new j2me.DataInputStream(new j2me.InputStream(new MemoryStream(ms.ToArray())));
        // The first entry's name is read; StartsWith allows for anything stored after it.
        mc.readDIS(di, ref name);
        Assert.StartsWith("a.bin", name.m_s);
    }

    static MTP mtp(string n, object a, int c)
    {
        // mtp's third argument is toMTP's second; 0 stores an array as is, while 2, used for
        // c.bin, stores it compressed.
        return MainCanvas.toMTP(n, c, a);
    }

    [Fact]
    public void Compressing_shortens_runs_and_decompressing_gives_the_array_back()
    {
        sbyte[] b = new sbyte[1000];
        short[] s = new short[1000];
        for (int i = 0; i < 1000; i++)
        {
            // Runs of 300 fives, then 300 changing values (the sbyte cast wraps them), then 400
            // zeros, so both long runs can shrink the output below 400 elements.
            b[i] = (sbyte)(i < 300 ? 5 : (i < 600 ? i : 0));
            s[i] = (short)(i < 300 ? 80 : (i < 600 ? i * 7 : -1));
        }
        sbyte[] cb = TUJLib.compressSB(b);
        short[] cs = TUJLib.compressSW(s);
        Assert.True(cb.Length < 400 && cs.Length < 400);
        Assert.Equal(b, TUJLib.decompressSB(cb));
        Assert.Equal(s, TUJLib.decompressSW(cs));
        // Empty and one-element arrays must round-trip too.
        Assert.Equal(new sbyte[0], TUJLib.decompressSB(TUJLib.compressSB(new sbyte[0])));
        Assert.Equal(new sbyte[] { 3 }, TUJLib.decompressSB(TUJLib.compressSB(new sbyte[] { 3 })));
    }

    [Fact]
    public void The_settings_survive_a_restart()
    {
        Game.start();
        MainCanvas mc = MainCanvas.s_o;
        // Login and purchase bytes are written straight into the canvas so saveStat has something
        // to store.
        sz("user1").CopyTo(mc.LoginID, 0);
        sz("pw").CopyTo(mc.LoginPass, 0);
        mc.Plugin[0] = 7;
        mc.m_sba[20] = 3;
        Assert.Equal(1, (int)mc.saveStat());
        // Starting again makes a new canvas that must read the settings back from the file.
        Game.start();
        mc = MainCanvas.s_o;
        Assert.Equal("user1", mc.toString(mc.LoginID).m_s);
        Assert.Equal("pw", mc.toString(mc.LoginPass).m_s);
        Assert.Equal(1, (int)mc.isPlugin(7));
        Assert.Equal(3, (int)mc.m_sba[20]);
        Assert.Equal(1, (int)mc.m_sbVer);
        // back to nothing bought and no login for the other tests
        System.Array.Clear(mc.LoginID, 0, mc.LoginID.Length);
        System.Array.Clear(mc.LoginPass, 0, mc.LoginPass.Length);
        System.Array.Clear(mc.Plugin, 0, mc.Plugin.Length);
        mc.m_sba[20] = 0;
        mc.saveStat();
    }

    [Fact]
    public unsafe void A_net_save_reaches_the_stand_in_server_with_the_login()
    {
        Game.start();
        MainCanvas mc = MainCanvas.s_o;
        GameServer.start();
        try
        {
            sz("netuser").CopyTo(mc.LoginID, 0);
            sz("secret").CopyTo(mc.LoginPass, 0);
            J_String a = null;
            fixed (sbyte* apl = sz("ixnevel"), cmd = sz("save"))
                mc.getPostHed(ref a, apl, cmd, new J_String("map 1"));
            Assert.StartsWith(TUFile.getServer() + "?id=netuser&pass=secret", a.m_s);
            mc.saveGameNet_read_close(new javax.microedition.io.HttpConnection(a.m_s));
            // The server keeps the posted text under the login id.
            Assert.Equal("map 1", GameServer.s_save["netuser"]);
            // a wrong password is turned away
            sz("wrong").CopyTo(mc.LoginPass, 0);
            fixed (sbyte* apl = sz("ixnevel"), cmd = sz("save"))
                mc.getPostHed(ref a, apl, cmd, new J_String("map 2"));
            mc.saveGameNet_read_close(new javax.microedition.io.HttpConnection(a.m_s));
            // The entry still holds the first save after the post with the wrong password.
            Assert.Equal("map 1", GameServer.s_save["netuser"]);
        }
        finally
        {
            // Runs whether or not an assertion failed, so no later test meets a running server or
            // a left-over login.
            GameServer.stop();
            System.Array.Clear(mc.LoginID, 0, mc.LoginID.Length);
            System.Array.Clear(mc.LoginPass, 0, mc.LoginPass.Length);
        }
    }

    [Fact]
    public unsafe void The_open_file_dialog_shows_the_filter_list_and_writes_the_chosen_path()
    {
        Game.start();
        string path = Path.Combine(Path.GetTempPath(), "ixnevel_dialog.bin");
        File.WriteAllText(path, "");
        string filter = null;
        // as the player: type the path over the name shown and press Open
        Timer t = new Timer();
        t.Interval = 300;
        // openFile shows a modal dialog that blocks this thread; its message loop still runs this
        // timer, so the tick acts as the player on the topmost open form.
        t.Tick += (o, e) =>
        {
            t.Stop();
            System.Windows.Forms.Form d = Application.OpenForms[Application.OpenForms.Count - 1];
            foreach (Control c in d.Controls)
            {
                // The name box starts with "a.bin" from fn, and the filter box shows the first
                // filter's description.
                if (c is ComboBox && c.Text == "a.bin")
                    c.Text = path;
                else if (c is ComboBox && c.Text.StartsWith("Save"))
                    filter = c.Text;
            }
            ((Button)d.AcceptButton).PerformClick();
        };
        t.Start();
        // The buffer must be large enough for the path the dialog writes back into it.
        sbyte[] fn = new sbyte[260];
        sz("a.bin").CopyTo(fn, 0);
        // Filter entries are description and pattern pairs separated by zeros; with the zero sz
        // adds, the list ends in two zeros.
        fixed (sbyte* p = fn, q = sz("Save data (*.bin)\0*.bin\0All (*.*)\0*.*\0"))
        {
            Assert.Equal(1, MainCanvas.openFile(p, q));
            Assert.Equal(path, new string(p));
        }
        Assert.Equal("Save data (*.bin)", filter);
        File.Delete(path);
    }
}
