/// <summary>
/// intのスタック。
/// </summary>
internal class TUVector
{
    public int[] m_ia = new int[0];

    public void push(int v) { m_ia = TUJLib.arrayadd(m_ia, v); }

    public int last() { return m_ia[m_ia.Length - 1]; }

    /// <summary>
    /// last and pop need a non-empty stack, and each pop copies the array.
    /// </summary>
    public void pop() { m_ia = TUJLib.arrayresize(m_ia, m_ia.Length - 1); }
}
