partial class MainCanvas : CanvasEx
{
    public static readonly J_String m_sIME = new J_String ();

    /**
     * CSVの文字列を配列に変換する
     */
    public unsafe int[] CSVtoArray(sbyte* s)
    {
        int[] a = null;
        sbyte* m;

        // An empty string returns null rather than an empty array.
        if (*s == 0)
            return null;
        a = new int[0];

        while (*s != 0) {
            // Each pass parses the field at s, so "5,7" yields [5,7]; a trailing comma adds
            // nothing.
            a = TUJLib.arrayadd(a, Module1.atoi(s));
            m = Module1.strchr(s, ',');
            // No further comma means the last field was read.
            if (m == null)
                break;
            s = m + 1;
        }

        return a;
    }
}
