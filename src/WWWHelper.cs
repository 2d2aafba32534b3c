using UnityEngine;

public static class WWWHelper
{
	public static bool IsInvalidTexture(Texture2D texture)
	{
		return (texture.width == 8 && texture.height == 8);
	}

	/// <summary>
	/// Unity escapes spaces as '+'; this turns them into %20.
	/// </summary>
	public static string EscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+", "%20");
	}
}
