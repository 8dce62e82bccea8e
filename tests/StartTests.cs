/*
 * Start-up, window keys, arrow-key taps and repeats, and the two ways the program ends, each
 * driven through Game's key and tick calls.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void Start_creates_app_and_canvas_and_reaches_the_title_menu()
    {
        Game.start();
        MainCanvas mc = MainCanvas.s_o;
        Assert.Same(mc, TUScreen.s_vCurrent);
        Assert.Same(ixnevel.s_o, mc.m_app);
        // State 2 is where the game stands once the title menu is open.
        Assert.Equal(2, mc.m_iState);
        Assert.Equal(mc.m_iWndTitleMenu, mc.m_vWnd.last());
        Assert.Equal("はじめから", TUWnd.getText(mc.m_iWndTitleMenu, 0).m_s);
        Assert.Equal("F1", TUBtnMgr.s_btn[1].m_sKey);
    }

    [Fact]
    public void Window_keys_move_the_choice_and_ESC_closes_the_window()
    {
        Game.start();
        MainCanvas mc = MainCanvas.s_o;
        Game.key(4);
        int w = mc.m_iWndTitleHajime;
        Assert.Equal(w, mc.m_vWnd.last());
        // Key 1 moves down and wraps from the last choice 2 to 0, key 0 moves up and wraps from 0
        // to 2, so the window has three choices.
        Game.key(1);
        Game.key(1);
        Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
        Game.key(1);
        Assert.Equal(0, TUWnd2.m_ia2Pos[w]);
        Game.key(0);
        Assert.Equal(2, TUWnd2.m_ia2Pos[w]);
        Game.key(5);
        Assert.Equal(mc.m_iWndTitleMenu, mc.m_vWnd.last());
        Assert.Equal(0, (int)TUWnd2.isCmd(w));
    }

    [Fact]
    public void One_tap_of_an_arrow_is_one_cell_within_a_tick_or_across_ticks_and_a_held_key_steps_on_its_repeats()
    {
        MainCanvas mc = Game.flat();
        int x = mc.m_swa[5];
        CanvasEx.keyDown(3);                // a tap within one tick
        CanvasEx.keyUp(3);
        Game.tick();
        // A press and release before a tick still reads 1 at that tick, and the cursor has moved
        // one cell after the next.
        Assert.Equal(1, CanvasEx.m_sbaKey[3]);
        Game.tick();
        Assert.Equal(x + 1, mc.m_swa[5]);
        CanvasEx.keyDown(3);                // a tap across ticks
        Game.tick();
        Game.tick();
        Assert.Equal(0, CanvasEx.m_sbaKey[3] & 3);
        CanvasEx.keyUp(3);
        Game.tick();
        Assert.Equal(0, CanvasEx.m_sbaKey[3]);
        Assert.Equal(x + 2, mc.m_swa[5]);
        // Two taps gave x + 2; three downs while held add three steps, making x + 5.
        CanvasEx.keyDown(3);                // held: each of the keyboard's repeats is one more step
        Game.tick();
        CanvasEx.keyDown(3);
        Game.tick();
        Assert.Equal(2, CanvasEx.m_sbaKey[3]);
        CanvasEx.keyDown(3);
        Game.tick();
        CanvasEx.keyUp(3);
        Game.tick();
        Assert.Equal(x + 5, mc.m_swa[5]);
    }

    [Fact]
    public void ESC_on_the_title_menu_ends_the_program()
    {
        Activity a = Game.start();
        Game.key(5);
        Assert.True(a.m_bDestroy);
        Assert.True(a.IsDisposed);
    }

    [Fact]
    public void Closing_the_window_is_asked_of_the_game_which_ends_it()
    {
        Activity a = Game.start();
        a.Close();
        // Closing is cancelled at first; the game disposes the window itself within the next two
        // ticks.
        Assert.False(a.IsDisposed);
        Game.tick();
        Game.tick();
        Assert.True(a.IsDisposed);
    }
}
