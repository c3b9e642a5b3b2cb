using System;

public static class DateTimeExtensions
{
	/// <summary>
	/// Whole seconds since 1970-01-01 UTC.
	/// </summary>
	public static long UnixTimestamp(this DateTime dateTime)
	{
		return (long)(dateTime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
	}
}
