/*
 * Plays the assigned clip through AudioManager whenever the Button on this object is clicked; if
 * no clip is set, nothing plays.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Button))]
public class ButtonClickSound : MonoBehaviour
{
	public AudioClip clip;

	private Button button;

	private void Awake()
	{
		button = GetComponent<Button>();
		button.onClick.AddListener(OnButtonClick);
	}

	private void OnButtonClick()
	{
		AudioManager.PlaySound(clip);
	}
}
