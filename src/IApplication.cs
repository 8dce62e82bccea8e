/// <summary>
/// アプリケーション。Activityがタイマーとマウスを渡す。
/// </summary>
internal interface IApplication
{
    /// <summary>
    /// ListViewEx's override scans keys with 50 and returns 50 on each call.
    /// </summary>
    int wm_timer();
    void wm_LButtonDown();
    void wm_LButtonUp();
    void wm_MButtonDown();
    void wm_RButtonDown();
    void wm_MouseMove();
    void terminate();
}
