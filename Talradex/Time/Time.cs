/*
 * Formats a DateTime for display, relative to today's date unless a non-blank format string is
 * supplied.
 */
using System;

namespace Talradex.Time
{
	public class Time
	{
		public static readonly string   UserID="示例新闻.Net免费版";

		public static string FormatTime(DateTime theTime)
		{
			string strTime;
			DateTime yesterday = DateTime.Today.AddDays(-1);
			DateTime yearBegin = new DateTime(DateTime.Today.Year, 1, 1);

			// Checks run oldest first: times in earlier years get the full date, times this year
			// before yesterday get month and day, and yesterday or today get a prefix plus hours
			// and minutes. Future times count as today.
			if (theTime < yearBegin)
				strTime = theTime.ToString("yyyy-MM-dd");
			else
			{
				if (theTime < yesterday)
					strTime = theTime.ToString("MM月dd日");
				else
				{
					if (theTime < DateTime.Today)
					{
						strTime = "昨 ";
						strTime += theTime.ToString("HH:mm");
					}
					else
					{
						strTime = "今 ";
						strTime += theTime.ToString("HH:mm");
					}
				}
			}

			return strTime;
		}

		/// <summary>按配置的日期格式（dateFormat）显示时间，格式为空时同 FormatTime(theTime)</summary>
		public static string FormatTime(DateTime theTime, string format)
		{
			// A format made only of whitespace also falls back to the relative form.
			if (format == null || format.Trim() == "")
				return FormatTime(theTime);
			return theTime.ToString(format);
		}
	}
}
