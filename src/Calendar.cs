// java.util.Calendar に似た暦。時刻は UTC (ms 0 が 1970年1月1日 0:00:00.000)
// get の番号: 1 年, 2 月(0～11), 3 日, 4 時(0～23), 5 分, 6 秒, 7 ミリ秒
internal class Calendar
{
	public const int YEAR = 1;
	public const int MONTH = 2;
	public const int DATE = 3;
	public const int HOUR_OF_DAY = 4;
	public const int MINUTE = 5;
	public const int SECOND = 6;
	public const int MILLISECOND = 7;

	static readonly System.DateTime s_epoch = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

	System.DateTime m_dt;

	/// <summary>
	/// Construction is private; getInstance is the only way to get one, and it starts at the
	/// current UTC time.
	/// </summary>
	Calendar()
	{
		m_dt = System.DateTime.UtcNow;
	}

	// 今の時刻を持つ暦を返す
	public static Calendar getInstance()
	{
		return new Calendar();
	}

	public void setTimeInMillis(long ms)
	{
		// Milliseconds are converted to ticks from the 1970 epoch. For example, 86400000 gives 2
		// January 1970, 0:00 UTC.
		m_dt = s_epoch.AddTicks(ms * System.TimeSpan.TicksPerMillisecond);
	}

	public int get(int f)
	{
		switch (f)
		{
			case YEAR: return m_dt.Year;
			// DateTime months are 1..12, so 1 is subtracted; March gives 2.
			case MONTH: return m_dt.Month - 1;
			case DATE: return m_dt.Day;
			case HOUR_OF_DAY: return m_dt.Hour;
			case MINUTE: return m_dt.Minute;
			case SECOND: return m_dt.Second;
			case MILLISECOND: return m_dt.Millisecond;
		}
		// Any number other than 1..7 throws.
		throw new System.ArgumentException("Calendar field " + f);
	}
}
