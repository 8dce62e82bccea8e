// 値の大小
internal class Value
{
	public static int max(int a, int b)
	{
		// On a tie a is returned; equal ints make that harmless.
		return a >= b ? a : b;
	}

	public static int min(int a, int b)
	{
		return a <= b ? a : b;
	}
}
