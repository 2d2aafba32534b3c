/*
 * Drives the game-over menu with directional input, but only once the animator is in "Ready", no
 * GameJolt sign-in window is open and the game is not exiting. An Up or Down press moves the
 * selection with wrap-around, and Jump or Fire1 activates the selected button. Retry calls
 * GameManager.Restart. Login opens the GameJolt sign-in, and on success it refreshes the shown
 * user name and submits the score again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using GameJolt.UI;
using DG.Tweening;

public class GameOverPanel : MonoBehaviour
{
	public Animator animator;
	private int buttonIndex;
	private int buttonDir;

	public Toggle buttonRetry;
	public Toggle buttonLogin;
	public Toggle[] buttons;

	public DoubleText textUserName;
	public AudioClip buttonSelectSound;
	public AudioClip buttonClickSound;

	void OnEnable()
	{
		UpdateUserDisplay();
	}

	void Update()
	{
		// Input is ignored until the panel's entry animation reaches its Ready state.
		if (!animator.GetCurrentAnimatorStateInfo(0).IsName("Ready")) return;
		if (IsProcessingGameJoltSignIn()) return;
		if (GameManager.instance.isExiting) return;

		int prevDir = buttonDir;
		
		if (GameInputManager.GetInputDirection(InputDirection.Up))
		{
			buttonDir = -1;
		}
		else if (GameInputManager.GetInputDirection(InputDirection.Down))
		{
			buttonDir = 1;
		}
		else
		{
			buttonDir = 0;
		}
		
		// The selection moves only on the frame a direction first becomes non-zero, so holding a
		// key does not scroll.
		if (prevDir == 0 && buttonDir != 0)
		{
			AudioManager.PlaySound(buttonSelectSound);
			// Adding the length keeps the index non-negative: index 0 with Up on three buttons
			// gives (0 - 1 + 3) % 3 = 2.
			buttonIndex = (buttonIndex + buttonDir + buttons.Length) % buttons.Length;
			var button = buttons[buttonIndex];
			button.isOn = true;
			// Finishes any running punch first so the position offsets do not pile up.
			button.transform.DOComplete();
			button.transform.DOPunchPosition(Vector3.up * 7, 0.5f, 10, 1f);
		}

		if (GameInputManager.GetButtonDown("Jump") || GameInputManager.GetButtonDown("Fire1"))
		{
			AudioManager.PlaySound(buttonClickSound);
			var button = buttons[buttonIndex];
			button.transform.DOComplete();
			button.transform.DOPunchScale(new Vector3(-0.15f, -0.15f), 0.3f, 5, 1f);

			if (button == buttonRetry)
			{
				Retry();
			}
			else if (button == buttonLogin)
			{
				ShowGameJoltSignIn();
			}
		}
	}

	void Retry()
	{
		GameManager.instance.Restart();
	}
	
	void ShowGameJoltSignIn()
	{
		if (GameJolt.UI.Manager.Instance == null) return;
		
		GameJolt.UI.Manager.Instance.ShowSignIn(result => 
                       {
                           if (result)
                           {
                               Debug.Log(GameJolt.API.Manager.Instance.CurrentUser);
                               UpdateUserDisplay();
                               GameManager.instance.RecordScore();
                           }
                       });
	}

	bool IsProcessingGameJoltSignIn()
	{
		if (GameJolt.UI.Manager.Instance == null) return false;
		
		return GameJolt.UI.Manager.Instance.signinWindow.gameObject.activeInHierarchy;
	}

	bool IsLoggedIn()
	{
		if (GameJolt.API.Manager.Instance == null) return false;
		
		return GameJolt.API.Manager.Instance.CurrentUser != null;
	}

	void UpdateUserDisplay()
	{
		if (GameJolt.API.Manager.Instance == null) return;
		
		var user = GameJolt.API.Manager.Instance.CurrentUser;
		if (user == null)
		{
			textUserName.text = "NOT LOGGED IN";
		}
		else
		{
			textUserName.text = "LOGGED IN AS " + user.Name;
		}
	}
}
