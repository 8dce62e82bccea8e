/// <summary>
/// 画面のスタック。一番上(s_vCurrent)がタイマーと入力を受ける。
/// </summary>
internal class TUScreen
{
    public static CanvasEx s_vCurrent;
    public static sbyte s_bClose;
    public static CanvasEx[] s_va = new CanvasEx[0];

    public static void pushCurrent(CanvasEx v)
    {
        // The stack is copied into a one-longer array, and the pushed screen becomes current and
        // is repainted.
        CanvasEx[] a = new CanvasEx[s_va.Length + 1];
        System.Array.Copy(s_va, a, s_va.Length);
        a[s_va.Length] = v;
        s_va = a;
        s_vCurrent = v;
        v.repaint();
    }

    public static void popCurrent()
    {
        // Needs at least one screen on the stack. After a pop, the new top is repainted, or
        // s_vCurrent becomes null when the stack is empty.
        CanvasEx[] a = new CanvasEx[s_va.Length - 1];
        System.Array.Copy(s_va, a, a.Length);
        s_va = a;
        s_vCurrent = a.Length > 0 ? a[a.Length - 1] : null;
        if (s_vCurrent != null)
            s_vCurrent.repaint();
    }
}
