// ファイル・通信まわり
internal class TUFile
{
	/// <summary>
	/// ゲームのサーバの URL。設定 (環境変数 IXNEVEL_SERVER) があればそれ、無ければこの機械の上の代役
	/// (stubs/GameServer) の既定の場所。
	/// </summary>
	public static string getServer()
	{
		string s = System.Environment.GetEnvironmentVariable("IXNEVEL_SERVER");
		return (s == null || s.Length == 0) ? "http://localhost:8731/ixnevel/" : s;
	}

	/// <summary>
	/// サーバへの要求を a に作る: getServer() の URL に ID, パスワード, アプリ名, コマンド
	/// ("login", "save" …), 引数を id=…&amp;pass=…&amp;apl=…&amp;cmd=…&amp;prm=… として付けたもの。
	/// これを HttpConnection に渡す。
	/// </summary>
	public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
	{
		a = new J_String(getServer() + "?id=" + esc(id) + "&pass=" + esc(pass) + "&apl=" + esc(apl)
			+ "&cmd=" + esc(cmd) + "&prm=" + esc(prm));
	}

	static string esc(J_String s)
	{
		return System.Uri.EscapeDataString(s == null ? "" : s.ToString());
	}
}
