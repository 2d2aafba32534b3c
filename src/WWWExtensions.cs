/*
 * Reads a response's LAST-MODIFIED header as a DateTime. It gives null when there are no headers,
 * no such header, an empty value, or a value that DateTime.TryParse cannot parse.
 */
using System;
using UnityEngine;

public static class WWWExtensions
{
	public const string HeaderLastModified = "LAST-MODIFIED";

	public static DateTime? GetLastModifiedDateTime(this WWW www)
	{
		string lastModifiedString = null;
		
		if (www.responseHeaders == null || !www.responseHeaders.TryGetValue(HeaderLastModified, out lastModifiedString) || string.IsNullOrEmpty(lastModifiedString))
		{
			return null;
		}
		
		DateTime lastModifiedDateTime = new DateTime();
		
		if (!DateTime.TryParse(lastModifiedString, out lastModifiedDateTime))
		{
			return null;
		}

		return lastModifiedDateTime;
	}
}
