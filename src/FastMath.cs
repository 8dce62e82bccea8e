// 角度は度。0,90,180,270 度ちょうどでは誤差の無い値を返す (符号を取る呼び出し元がある)
internal class FastMath
{
	public static float sin(float deg)
	{
		// The % operator keeps the sign of deg, so negatives are shifted up. For example, -90
		// becomes 270 and returns exactly -1.
		float d = deg % 360f;
		if (d < 0f)
			d += 360f;
		if (d == 0f || d == 180f)
			return 0f;
		if (d == 90f)
			return 1f;
		if (d == 270f)
			return -1f;
		return (float)System.Math.Sin(d * System.Math.PI / 180.0);
	}

	public static float cos(float deg)
	{
		// cos(90) becomes sin(180), which returns exactly 0.
		return sin(deg + 90f);
	}

	public static float sqrt(float v)
	{
		return (float)System.Math.Sqrt(v);
	}
}
