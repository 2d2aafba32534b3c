using UnityEngine;
using Xunit;

public class StringHelperTests
{
	[Fact]
	public void WrapWordBreaksAtWhitespaceAndInsideLongWords()
	{
		string nl = System.Environment.NewLine;
		Assert.Equal("ab" + nl + "cd" + nl, StringHelper.WrapWord("ab cd", 3));
		Assert.Equal("abc" + nl + "def" + nl + "g" + nl, StringHelper.WrapWord("abcdefg", 3));
		Assert.Equal("ab", StringHelper.WrapWord("ab", 0));
	}

	[Fact]
	public void ImplodeAndReverse()
	{
		Assert.Equal("1, 2, 3", new[] { 1, 2, 3 }.Implode(", "));
		Assert.Equal("", new int[0].Implode(", "));
		Assert.Equal("cba", StringHelper.ReverseString("abc"));
	}
}
