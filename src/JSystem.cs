// java.lang.System の代わり
internal class JSystem
{
	// src[sp..sp+len) を dst[dp..) へ写す (重なっていても正しく写る)
	public static void arraycopy(System.Array src, int sp, System.Array dst, int dp, int len)
	{
		System.Array.Copy(src, sp, dst, dp, len);
	}
}
