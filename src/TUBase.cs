/// <summary>
/// 画面の大きさとマウスの状態。マウスボタンは 1 で押された、-1 で離された。
/// </summary>
internal class TUBase
{
    /// <summary>
    /// Screen size, shared as static fields.
    /// </summary>
    public static int s_iWidth;
    public static int s_iHeight;
    /// <summary>
    /// Current mouse position, shared the same way.
    /// </summary>
    public static int m_iMouseX;
    public static int m_iMouseY;
    public static int m_iMouseL;
    public static int m_iMouseM;
    public static int m_iMouseR;
}
