/*
 * Holds text as a .NET string and converts to and from byte arrays through one shared encoding,
 * chosen when the type loads: code page 932 if GetEncoding accepts it, otherwise UTF-8.
 * Constructors turn null input into an empty string. A NUL-terminated pointer is measured first,
 * then decoded.
 */
using System.Text;

/// <summary>
/// 文字列。バイト列はShift_JIS（全角2バイト、半角1バイト）で扱う。
/// </summary>
internal class J_String
{
    public static readonly Encoding s_enc = getEncoding();
    public string m_s = "";

    public J_String() { }
    public J_String(string s) { m_s = s ?? ""; }
    public J_String(J_String s) { m_s = s == null ? "" : s.m_s; }
    public J_String(char[] ca) { m_s = new string(ca); }
    public J_String(char[] ca, int off, int len) { m_s = new string(ca, off, len); }
    public J_String(sbyte[] a, int off, int len) { m_s = s_enc.GetString((byte[])(System.Array)a, off, len); }
    public unsafe J_String(sbyte* p) { assign(p); }

    static Encoding getEncoding()
    {
        try { return Encoding.GetEncoding(932); } catch (System.Exception) { return Encoding.UTF8; }
    }

    public unsafe void assign(sbyte* p)
    {
        int n = 0;
        // A null pointer leaves n at 0 and gives an empty string; otherwise only the bytes before
        // the first zero are decoded, e.g. 'A','B',0 gives "AB".
        if (p != null) while (p[n] != 0) n++;
        sbyte[] a = new sbyte[n];
        for (int i = 0; i < n; i++) a[i] = p[i];
        m_s = s_enc.GetString((byte[])(System.Array)a);
    }

    public sbyte[] getBytes() { return (sbyte[])(System.Array)s_enc.GetBytes(m_s); }

    public override string ToString() { return m_s; }

    public static implicit operator J_String(string s) { return new J_String(s); }

    public static J_String operator +(J_String a, J_String b)
    {
        return new J_String((a == null ? "" : a.m_s) + (b == null ? "" : b.m_s));
    }
}
