using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A text drawn twice, the front text over its shadow copy; setting text sets both.
/// </summary>
public class DoubleText : MonoBehaviour
{
	public Text frontText;
	public Text shadowText;

	public string text
	{
		get { return frontText.text; }
		set
		{
			frontText.text = value;
			shadowText.text = value;
		}
	}
}
