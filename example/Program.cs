/*
 * Sets up the engine, then turns each line read from standard input into either a sign-in answer
 * or held keys plus a frame count, and prints a text snapshot of the scene after every line. Main
 * sets the log handler first, then registers the scenes and loads scene 0, so messages from the
 * first build are caught. Print reads the scene through singletons and searches: TitlePanel,
 * UIManager.instance, GameManager.instance and Player.instance. The shared log list collects Debug
 * lines between snapshots, and Print empties it after writing them out.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Plays the engine's part: registers and loads the scenes, runs frames at 60 a second with the keys
/// each input line holds, and prints what the player would see after each line.
/// Input: "KEYS [FRAMES]" holds the keys (joined by +, or none) for FRAMES frames (1 if left out);
/// "signin NAME" answers the Game Jolt sign-in window; "#" starts a comment.
/// </summary>
public static class Program
{
	/// <summary>
	/// Keys are looked up after lowercasing. Any name missing here falls back to a case-insensitive
	/// KeyCode enum name in TryParse, so "leftshift" also gives a key.
	/// </summary>
	static readonly Dictionary<string, KeyCode> keyNames = new Dictionary<string, KeyCode>
	{
		["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow, ["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow,
		["space"] = KeyCode.Space, ["ctrl"] = KeyCode.LeftControl, ["esc"] = KeyCode.Escape, ["enter"] = KeyCode.Return,
	};

	/// <summary>
	/// Filled by Debug.logHandler and emptied by Print, so each snapshot shows only what was logged
	/// since the previous one.
	/// </summary>
	static readonly List<string> log = new List<string>();

	public static void Main()
	{
		// This must come before Scenes.Register and LoadScene; otherwise messages logged while
		// scene 0 builds would go straight to the console.
		Debug.logHandler = log.Add;
		Scenes.Register();
		Engine.LoadScene(0);
		Print();

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// Blank lines and comment lines are skipped without an echo or a snapshot.
			if (words.Length == 0 || words[0].StartsWith("#"))
			{
				continue;
			}
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "signin")
			{
				// "signin" with no name passes an empty string, which SignIn treats as dismissing
				// the window.
				SignIn(words.Length > 1 ? words[1] : "");
			}
			else if (TryParse(words, out var keys, out int frames))
			{
				Input.SetKeys(keys);
				Engine.Step(frames);
			}
			// Runs even when TryParse rejected the line, so an error message is followed by an
			// unchanged snapshot.
			Print();
		}
	}

	/// <summary>
	/// Each +-joined part of the first word adds one key, and "none" adds nothing. For example,
	/// "left+space 10" gives LeftArrow and Space for 10 frames, and "none 30" steps 30 frames with
	/// nothing held. Any unknown part rejects the whole line.
	/// </summary>
	static bool TryParse(string[] words, out List<KeyCode> keys, out int frames)
	{
		keys = new List<KeyCode>();
		frames = 1;
		foreach (var name in words[0].ToLowerInvariant().Split('+'))
		{
			if (keyNames.TryGetValue(name, out var key) || Enum.TryParse(name, true, out key))
			{
				keys.Add(key);
			}
			else if (name != "none")
			{
				Console.WriteLine("unknown key: " + name);
				return false;
			}
		}
		// A count of 0 is accepted; Engine.Step then runs no frame, but a snapshot is still
		// printed.
		if (words.Length > 1 && (!int.TryParse(words[1], out frames) || frames < 0))
		{
			Console.WriteLine("not a number of frames: " + words[1]);
			return false;
		}
		return true;
	}

	static void SignIn(string name)
	{
		// Instance is null until a GameJolt.UI.Manager exists, which the title scene never builds.
		var window = GameJolt.UI.Manager.Instance != null ? GameJolt.UI.Manager.Instance.signinWindow : null;
		if (window == null || !window.gameObject.activeInHierarchy)
		{
			Console.WriteLine("the sign-in window is not open");
		}
		else if (name.Length == 0)
		{
			window.Dismiss();
		}
		else
		{
			window.Submit(name);
		}
	}

	static void Print()
	{
		Console.WriteLine($"[{Application.loadedLevelName}] {Time.time:F2} s");
		var title = UnityEngine.Object.FindObjectOfType<TitlePanel>();
		if (title != null)
		{
			Console.WriteLine("  CLIMB! press any key" + Fade(title.fadePanel));
		}
		var ui = UIManager.instance;
		if (ui != null)
		{
			Console.WriteLine($"  LIFE {ui.textLife.text}  TIME {ui.textTime.text}  COIN {ui.textCoin.text}  SCORE {ui.textScore.text}  {ui.textBestScore.text}{Fade(ui.fadePanel)}");
			var manager = GameManager.instance;
			var player = Player.instance;
			// Each section is listed by its name without "(Clone)", together with its world y.
			Console.WriteLine($"  {manager.gameState}  level {manager.level}  rank {manager.rank}  player {(player.gameObject.activeSelf ? Position(player.transform) : "gone")}"
				+ "  sections: " + string.Join(", ", manager.levelContainer.Cast<Transform>().Select(s => s.name.Replace("(Clone)", "") + " " + s.position.y)));
			var gameOver = ui.gameOverPanel.GetComponent<GameOverPanel>();
			if (ui.gameOverPanel.activeInHierarchy)
			{
				Console.WriteLine($"  GAME OVER  {Button(gameOver.buttonRetry, "RETRY")}  {Button(gameOver.buttonLogin, "LOGIN")}  {gameOver.textUserName.text}");
			}
			if (GameJolt.UI.Manager.Instance != null && GameJolt.UI.Manager.Instance.signinWindow.gameObject.activeInHierarchy)
			{
				Console.WriteLine("  GAME JOLT SIGN-IN (signin NAME)");
			}
			// Only called while the UI exists, because it reads the player's position.
			var seen = Seen(player.transform.position).ToArray();
			if (seen.Length > 0)
			{
				Console.WriteLine("  near: " + string.Join(", ", seen));
			}
		}
		foreach (var line in log)
		{
			Console.WriteLine("  log: " + line);
		}
		log.Clear();
	}

	/// <summary>
	/// What stands within 250 units of the player: enemies, props, chests, the winger, moving
	/// platforms, spikes and projectiles.
	/// </summary>
	static IEnumerable<string> Seen(Vector3 center)
	{
		// Player is excluded even though it is an Entity, so only other creatures appear in the
		// list.
		var things = UnityEngine.Object.FindObjectsOfType<Component>().Where(c =>
			(c is Entity && !(c is Player)) || c is Treasure || c is Winger || c is MovingPlatform || c is WallFace || c is Projectile || c is Spike);
		foreach (var thing in things)
		{
			// The distance is a full 3D Vector3.Distance, so any depth difference also counts
			// toward the 250.
			if (Vector3.Distance(thing.transform.position, center) > 250)
			{
				continue;
			}
			string name = thing.name.Replace("(Clone)", "");
			if (thing is Treasure treasure)
			{
				// A chest whose price text is inactive gets ", hidden" after its price.
				name += $" ({treasure.textPrice.text} coins{(treasure.textPrice.gameObject.activeSelf ? "" : ", hidden")})";
			}
			if (thing is Entity entity)
			{
				name += $" hp {entity.hp}";
			}
			yield return name + " " + Position(thing.transform);
		}
	}

	static string Position(Transform t)
	{
		return $"({t.position.x:F0}, {t.position.y:F0})";
	}

	static string Fade(CanvasGroup panel)
	{
		// Gives an empty string while the panel is inactive, so the fade only shows during a
		// transition.
		return panel.gameObject.activeInHierarchy ? $"  [fade {panel.alpha:F2}]" : "";
	}

	static string Button(UnityEngine.UI.Toggle toggle, string label)
	{
		// An unselected label is padded with spaces to the same width as a bracketed one, so the
		// columns line up.
		return toggle.isOn ? "[" + label + "]" : " " + label + " ";
	}
}
