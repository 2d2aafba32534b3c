/*
 * Joins two path strings by putting one forward slash between them as they are.
 */
using UnityEngine;

public static class PathHelper
{
	public static string Combine(string path1, string path2)
	{
		string result = path1 + "/" + path2;

		return result;
	}
}
