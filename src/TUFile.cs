// ファイル・通信まわり
internal class TUFile
{
	// サーバへ送る POST の頭 (ID, パスワード, アプリ名, コマンド, 引数) を a に作る。
	// 書式はサーバ(ループバックの代役)の取り決めで決まるので、その課題で書く。
	public static void getPostHed(ref J_String a, J_String id, J_String pass, J_String apl, J_String cmd, J_String prm)
	{
		throw new System.NotImplementedException();
	}
}
