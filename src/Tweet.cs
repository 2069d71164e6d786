/*
 * Data shapes for a short-message search reply: each message carries its sender, text and time,
 * and can format its age relative to a given moment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class Tweet
{
	/// <summary>
	/// Ages under a minute show seconds, under an hour minutes, under a day hours, each rounded:
	/// 100 minutes is 1.67 hours, giving "about 2h ago". A day or more shows the month abbreviation
	/// of the current culture and the day; a time in the future falls into the seconds branch with
	/// a negative number.
	/// </summary>
	public string TimeString(DateTime curTime)
	{
		TimeSpan t = curTime - created_at;

		if (t.TotalDays < 1)
		{
			if (t.TotalHours < 1)
			{
				if (t.TotalMinutes < 1)
				{
					return string.Format("about {0}s ago", Mathf.RoundToInt((float)t.TotalSeconds));
				}
				else
				{
					return string.Format("about {0}m ago", Mathf.RoundToInt((float)t.TotalMinutes));
				}
			}
			else
			{
				return string.Format("about {0}h ago", Mathf.RoundToInt((float)t.TotalHours));
			}
		}
		else
		{
			return string.Format("on {0} {1}", created_at.ToString("MMM"), created_at.Day);
		}
	}

	/// <summary>
	/// Six newline-separated lines, with the age taken against the local clock at the time of the
	/// call.
	/// </summary>
	public override string ToString()
	{
		StringBuilder sb = new StringBuilder(256);
		sb.Append(TimeString(System.DateTime.Now));
		sb.Append("\n");
		sb.Append(from_user);
		sb.Append("\n");
		sb.Append(from_user_name);
		sb.Append("\n");
		sb.Append(geo);
		sb.Append("\n");
		sb.Append(source);
		sb.Append("\n");
		sb.Append(text);
		return sb.ToString();
	}

	public DateTime created_at;
	public string from_user;
	public long from_user_id;
	public string from_user_id_str;
	public string from_user_name;
	public string geo;
	public long id;
	public string id_str;
	public string iso_language_code;
	public Dictionary<string, string> metadata;
	public string profile_image_url;
	public string source;
	public string text;
	public long to_user_id;
	public string to_user_id_str;

	public float RelevanceRating;
	public bool Used;
}

public class TwitterSearchResults
{
	public float completed_in;
	public long max_id;
	public string max_id_str;
	public string next_page;
	public int page;
	public string query;
	public string refresh_url;
	public Tweet[] results;
	public int results_per_page;
	public long since_id;
	public string since_id_str;
}
