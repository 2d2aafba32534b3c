/*
 * Tests the text helpers: how WrapWord breaks lines and ends them with newlines, Implode and
 * ReverseString on small inputs, and how WrapTextMesh applies width, line limits and an ellipsis
 * when measured against a real TextMesh.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StringHelperTests : EngineTest
{
	[Fact]
	public void WrapWordBreaksAtWhitespaceAndInsideLongWords()
	{
		string nl = System.Environment.NewLine;
		// Every wrapped line ends with Environment.NewLine, including the last one, and the space
		// where the break falls is dropped.
		Assert.Equal("ab" + nl + "cd" + nl, StringHelper.WrapWord("ab cd", 3));
		// A word longer than the width is cut into width-sized pieces, so 7 letters at width 3
		// become lines of 3, 3 and 1.
		Assert.Equal("abc" + nl + "def" + nl + "g" + nl, StringHelper.WrapWord("abcdefg", 3));
		// A width of 0 returns the input unchanged, with no newline added.
		Assert.Equal("ab", StringHelper.WrapWord("ab", 0));
	}

	[Fact]
	public void ImplodeAndReverse()
	{
		Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.Implode(", "));
		Assert.Equal("", new int[0].Implode(", "));
		Assert.Equal("cba", StringHelper.ReverseString("abc"));
	}

	[Fact]
	public void WrapTextMeshKeepsToTheLineLimitAndEndsWithAnEllipsis()
	{
		var mesh = new GameObject("Text").AddComponent<TextMesh>();
		mesh.text = "title";
		string[] Wrap(string text, float width, int lines = int.MaxValue, bool ellipsis = true) =>
			StringHelper.WrapTextMesh(mesh, text, width, lines, ellipsis).Split('\n').Select(l => l.Trim()).ToArray();
		Assert.Equal(new[] { "aaa bbb", "ccc ddd" }, Wrap("aaa bbb ccc ddd", 8));
		Assert.Equal(new[] { "aaa bbb", "ccc ddd" }, Wrap("aaa bbb ccc ddd", 8, 2));
		Assert.Equal(new[] { "aaa b..." }, Wrap("aaa bbb ccc ddd", 8, 1));
		Assert.Equal(new[] { "aaa bbb" }, Wrap("aaa bbb ccc ddd", 8, 1, false));
		Assert.Equal(new[] { "abcde", "fg..." }, Wrap("abcdefghijkl", 5, 2));
		// An explicit newline in the input counts as a break and uses up one of the allowed lines.
		Assert.Equal(new[] { "aaa bbb", "ccc d..." }, Wrap("aaa bbb\nccc ddd eee", 8, 2));
		Assert.Equal(new[] { "aaa..." }, Wrap("aaa\nbbb", 8, 1));
		// WrapTextMesh measures the text with the mesh but restores the mesh's own text
		// afterwards.
		Assert.Equal("title", mesh.text);
	}
}
