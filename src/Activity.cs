/*
 * Creates the game window and runs the game from it: the constructor sets up a 2D drawing target
 * (s_g) and a GL target (s_gl) drawn on a child control, builds the ixnevel game object and the
 * MainCanvas screen, and passes any start files to that screen. A timer then calls
 * ixnevel.wm_timer, and the delay it returns sets the next tick. Mouse events from the form or the
 * GL child copy the position into TUBase and go to ixnevel or the current screen. Keys become
 * numbers in the CanvasEx key table, except while an IME text box is open. A user close becomes a
 * press of key 9, and only destroy lets the window really close.
 */
using System.Windows.Forms;

/// <summary>
/// ゲームの窓(Form)。アプリケーションと画面を作り、タイマー、マウス、キー、大きさの変化を渡す。
/// s_gは2Dの描画先、s_glは3Dの窓に重ねて描く描画先。
/// </summary>
internal class Activity : System.Windows.Forms.Form
{
    public static Activity s_o;
    public static unsafe void* s_hWnd;
    public static Graphics s_g;
    public static Graphics_GL s_gl;

    public Timer m_timer = new Timer();
    public TextBox m_tbIME;
    public CanvasEx m_cIME;
    public bool m_bDestroy;
    public GLView m_glView;

    public unsafe Activity(string[] args)
    {
        // s_o is set first because the GL child forwards its mouse events through Activity.s_o,
        // and setStartFile, repaint and startIME all reach the window through it.
        s_o = this;
        Text = "ixnevel";
        StartPosition = FormStartPosition.Manual;
        Location = new System.Drawing.Point(0, 0);
        ClientSize = new System.Drawing.Size(800, 600);
        KeyPreview = true;
        // Reading Handle makes WinForms create the native window now, so the handle exists before
        // the GL target is bound to it.
        s_hWnd = (void*)Handle;
        s_g = new Graphics(this);
        s_gl = new Graphics_GL();
        // initGL uses s_gl, so it must run after s_gl is created.
        initGL();
        // The client size goes into TUBase before ixnevel and MainCanvas are constructed, so it
        // can be read while they are built.
        TUBase.s_iWidth = ClientSize.Width;
        TUBase.s_iHeight = ClientSize.Height;
        ixnevel.s_o = new ixnevel();
        MainCanvas.s_o = new MainCanvas(ixnevel.s_o);
        TUScreen.pushCurrent(MainCanvas.s_o);
        // This must follow the MainCanvas setup, because setStartFile calls MainCanvas.s_o.
        setStartFile(args);
        m_timer.Interval = 50;
        m_timer.Tick += onTimer;
        m_timer.Start();
    }

    /// <summary>
    /// 3D を描く子コントロールを窓いっぱいに置き（初めは隠す）、s_gl.m_hDC をそれに結ぶ。
    /// GL のコンテキスト g_hRC はプロセスに1つで、窓を作り直しても使い続ける。
    /// </summary>
    unsafe void initGL()
    {
        m_glView = new GLView();
        // 隠れている間は並べ直されないので、初めから窓の大きさにしておく（GL の描画先の大きさになる）
        m_glView.Size = ClientSize;
        Controls.Add(m_glView);
        s_gl.m_ctl = m_glView;
        Module1.DC dc = new Module1.DC();
        dc.m_g = s_gl;
        // The DC wrapper that points back at s_gl is registered with Module1.addGDI, and the value
        // it returns becomes s_gl's device context handle.
        s_gl.m_hDC = (HDC__*)Module1.addGDI(dc);
        // The context is only created while g_hRC is null, so the first context is reused by every
        // later window.
        if (Module1.g_hRC == null)
            Module1.g_hRC = Module1.wglCreateContext(s_gl.m_hDC);
    }

    /// <summary>
    /// 3D の間は true: GL の子コントロールを見せ、画面は s_gl に描く。false で 2D (s_g) に戻す。
    /// </summary>
    public void setGL(bool b)
    {
        m_glView.Visible = b;
    }

    /// <summary>
    /// GLX で描く子コントロール。WinForms は背景を塗らない。マウスは窓 (Activity) へ渡す。
    /// </summary>
    public class GLView : Control
    {
        public GLView()
        {
            // Opaque together with AllPaintingInWmPaint stops WinForms from erasing the control,
            // so the GL image is not painted over.
            SetStyle(ControlStyles.Opaque | ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint, true);
            Dock = DockStyle.Fill;
            Visible = false;
        }

        protected override unsafe void OnResize(System.EventArgs e)
        {
            base.OnResize(e);
            // The viewport is only resized when this control's DC is the current GL DC, so the
            // viewport of another DC is left alone.
            if (Module1.wglGetCurrentDC() == s_gl.m_hDC)
                Module1.glViewport(0, 0, ClientSize.Width, ClientSize.Height);
        }

        protected override void OnMouseDown(MouseEventArgs e) { s_o.OnMouseDown(e); }
        protected override void OnMouseUp(MouseEventArgs e) { s_o.OnMouseUp(e); }
        protected override void OnMouseMove(MouseEventArgs e) { s_o.OnMouseMove(e); }
        protected override void OnMouseWheel(MouseEventArgs e) { s_o.OnMouseWheel(e); }
    }

    /// <summary>
    /// 引数の .csv .dxf .xml のファイル名を画面に渡す。
    /// </summary>
    public unsafe void setStartFile(string[] args)
    {
        // Slots 0, 1 and 2 match .csv, .dxf and .xml. The test ignores case, and a later argument
        // replaces an earlier one with the same extension. For example, {"a.CSV", "b.csv"} gives
        // "b.csv" in slot 0. Slots with no match stay null, and toSZ turns them into an empty
        // string.
        string[] sa = new string[3];
        string[] ext = { ".csv", ".dxf", ".xml" };
        for (int i = 0; i < args.Length; i++)
            for (int j = 0; j < 3; j++)
                if (args[i].ToLower().EndsWith(ext[j]))
                    sa[j] = args[i];
        // fixed pins the three arrays so the pointers stay valid during the call.
        fixed (sbyte* s0 = toSZ(sa[0]), s1 = toSZ(sa[1]), s2 = toSZ(sa[2]))
            MainCanvas.s_o.setStartFile(s0, s1, s2);
    }

    public static sbyte[] toSZ(string s)
    {
        // A null string is encoded as an empty one. The extra array element keeps its default 0
        // and so ends the string with a zero byte: "ab" becomes {a, b, 0}.
        byte[] b = J_String.s_enc.GetBytes(s ?? "");
        sbyte[] a = new sbyte[b.Length + 1];
        System.Buffer.BlockCopy(b, 0, a, 0, b.Length);
        return a;
    }

    void onTimer(object sender, System.EventArgs e)
    {
        // The timer is stopped first, so no tick can fire while wm_timer is still running.
        m_timer.Stop();
        int ms = ixnevel.s_o.wm_timer();
        // wm_timer may have closed the window (through destroy), and then the timer must not start
        // again.
        if (IsDisposed)
            return;
        // The returned delay becomes the next interval. It is raised to at least 1, because
        // Timer.Interval does not accept 0 or less.
        m_timer.Interval = System.Math.Max(1, ms);
        m_timer.Start();
    }

    public void requestPaint(CanvasEx c)
    {
        Invalidate();
    }

    /// <summary>
    /// The background is never erased; the current screen paints the whole window, so erasing would
    /// only cause flicker.
    /// </summary>
    protected override void OnPaintBackground(PaintEventArgs e)
    {
    }

    protected override void OnPaint(PaintEventArgs e)
    {
        // While the GL child is visible, the screen draws through s_gl; otherwise it draws on the
        // form through s_g.
        if (TUScreen.s_vCurrent != null)
            TUScreen.s_vCurrent.paint(m_glView.Visible ? s_gl : s_g);
    }

    protected override void OnResize(System.EventArgs e)
    {
        base.OnResize(e);
        // A size below 1 (for example while the window is minimized) is ignored, so TUBase never
        // gets a zero width or height.
        if (ClientSize.Width < 1 || ClientSize.Height < 1)
            return;
        TUBase.s_iWidth = ClientSize.Width;
        TUBase.s_iHeight = ClientSize.Height;
        if (MainCanvas.s_o != null)
            MainCanvas.s_o.wm_size();
        Invalidate();
    }

    void setMouse(MouseEventArgs e)
    {
        TUBase.m_iMouseX = e.X;
        TUBase.m_iMouseY = e.Y;
    }

    protected override void OnMouseDown(MouseEventArgs e)
    {
        setMouse(e);
        if (e.Button == MouseButtons.Left) ixnevel.s_o.wm_LButtonDown();
        if (e.Button == MouseButtons.Middle) ixnevel.s_o.wm_MButtonDown();
        if (e.Button == MouseButtons.Right) ixnevel.s_o.wm_RButtonDown();
    }

    protected override void OnMouseUp(MouseEventArgs e)
    {
        setMouse(e);
        // The middle button's release is not passed on, and the right button's release only resets
        // TUBase.m_iMouseR to -1.
        if (e.Button == MouseButtons.Left) ixnevel.s_o.wm_LButtonUp();
        if (e.Button == MouseButtons.Right) TUBase.m_iMouseR = -1;
    }

    protected override void OnMouseMove(MouseEventArgs e)
    {
        setMouse(e);
        ixnevel.s_o.wm_MouseMove();
    }

    protected override void OnMouseWheel(MouseEventArgs e)
    {
        setMouse(e);
        if (TUScreen.s_vCurrent == null) return;
        // A positive Delta (wheel turned away from the user) is wheel up; zero or negative is
        // wheel down.
        if (e.Delta > 0) TUScreen.s_vCurrent.wm_MouseWheelUp();
        else TUScreen.s_vCurrent.wm_MouseWheelDown();
    }

    /// <summary>
    /// キーを CanvasEx のキーの表の番号にする。無ければ -1。
    /// </summary>
    public static int toKeyIndex(Keys k)
    {
        switch (k)
        {
            // Numbers 8, 9 and 10 are never returned here; number 9 is set only by OnFormClosing.
            case Keys.Up: return 0;
            case Keys.Down: return 1;
            case Keys.Left: return 2;
            case Keys.Right: return 3;
            case Keys.Enter: case Keys.Space: return 4;
            case Keys.Escape: case Keys.Back: return 5;
            // F10 高空 / F11 低空: 目の高さ m_iVA を上げ下げするキー
            case Keys.OemMinus: case Keys.Subtract: case Keys.F10: return 6;
            case Keys.Oemplus: case Keys.Add: case Keys.F11: return 7;
            case Keys.PageUp: return 14;
            case Keys.PageDown: return 15;
        }
        // Keys.F1 to F9 are consecutive, so F4 gives 11 + 3 = 14, the same number as PageUp. F10
        // and F11 were already handled by the switch above.
        if (k >= Keys.F1 && k <= Keys.F9)
            return 11 + (k - Keys.F1);
        return -1;
    }

    protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
    {
        // Arrow keys (Left..Down) are command keys that WinForms would use for focus movement
        // before OnKeyDown. Without a text box open, they are sent to OnKeyDown and marked
        // handled. KeyEventArgs.KeyCode removes any modifier bits. While a text box is open, they
        // go to the base class so the box can move its cursor.
        if (m_tbIME == null && (keyData & Keys.KeyCode) >= Keys.Left && (keyData & Keys.KeyCode) <= Keys.Down)
        {
            OnKeyDown(new KeyEventArgs(keyData));
            return true;
        }
        return base.ProcessCmdKey(ref msg, keyData);
    }

    protected override void OnKeyDown(KeyEventArgs e)
    {
        int i = toKeyIndex(e.KeyCode);
        // Key presses are dropped while the text box is open. OnKeyUp has no such check, so a key
        // released during text input is still cleared.
        if (m_tbIME == null && i >= 0)
            CanvasEx.keyDown(i);
    }

    protected override void OnKeyUp(KeyEventArgs e)
    {
        int i = toKeyIndex(e.KeyCode);
        if (i >= 0)
            CanvasEx.keyUp(i);
    }

    /// <summary>
    /// 文字入力の欄を出す。Enterで入力した文字列を c.processIMEEvent に返す。
    /// </summary>
    public void startIME(CanvasEx c, string s)
    {
        m_cIME = c;
        m_tbIME = new TextBox();
        m_tbIME.Text = s;
        // The box is half the client width, centred across and placed at half the height. Focus
        // sends the typing into it.
        m_tbIME.Width = ClientSize.Width / 2;
        m_tbIME.Location = new System.Drawing.Point(ClientSize.Width / 4, ClientSize.Height / 2);
        m_tbIME.KeyDown += onIMEKey;
        Controls.Add(m_tbIME);
        m_tbIME.Focus();
    }

    unsafe void onIMEKey(object sender, KeyEventArgs e)
    {
        // Only Enter ends input; other keys are left to the text box.
        if (e.KeyCode != Keys.Enter)
            return;
        // SuppressKeyPress keeps the Enter from being typed into the box.
        e.SuppressKeyPress = true;
        TextBox tb = m_tbIME;
        // m_tbIME is cleared before processIMEEvent runs. This lets the form take key presses
        // again, and a startIME called from that handler is not wiped out afterwards.
        m_tbIME = null;
        Controls.Remove(tb);
        fixed (sbyte* p = toSZ(tb.Text))
            m_cIME.processIMEEvent(p);
        // Focus goes back to the form so that key events reach OnKeyDown again.
        Focus();
    }

    /// <summary>
    /// Closing the window is the close key (9) of the running screen, which decides to end.
    /// </summary>
    protected override void OnFormClosing(FormClosingEventArgs e)
    {
        if (!m_bDestroy && e.CloseReason == CloseReason.UserClosing)
        {
            // The close is cancelled and key 9 gets only the "newly pressed" bit (2). The next
            // scanKey reports it once as 1 and then clears it. Any other close reason, or a close
            // after destroy, goes ahead.
            e.Cancel = true;
            CanvasEx.s_sbaKeyIn[9] = 2;
            return;
        }
        m_timer.Stop();
        base.OnFormClosing(e);
    }

    /// <summary>
    /// WM_DESTROY: the program ends.
    /// </summary>
    public void destroy()
    {
        // Form.Close also reports UserClosing, so the flag must be set before Close, or
        // OnFormClosing would cancel the close again.
        m_bDestroy = true;
        m_timer.Stop();
        Close();
    }

    [System.STAThread]
    public static void Main(string[] args)
    {
        // WinForms needs the single-threaded apartment that STAThread sets on this entry point.
        Application.Run(new Activity(args));
    }
}
