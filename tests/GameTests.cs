/*
 * Plays the game end to end through its registered scenes by stepping the engine with chosen keys
 * held, then checks the player, the GameManager, the HUD, saved PlayerPrefs and the scores posted
 * through GameJolt.API.Scores. StartGame takes the title to a running game, Place teleports the
 * player, and Peak and the Find helpers read back the result. P, GM and UI look up their
 * singletons on every use, since a restart replaces them.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Scores = GameJolt.API.Scores;

/// <summary>
/// The game through the example's scenes, stepping the engine's frames with keys held.
/// </summary>
public class GameTests : EngineTest
{
	static Player P => Player.instance;
	static GameManager GM => GameManager.instance;
	static UIManager UI => UIManager.instance;

	/// <summary>
	/// Calls with no keys sit between two presses so that each press is a fresh one.
	/// </summary>
	static void Keys(int frames, params KeyCode[] keys)
	{
		Input.SetKeys(keys);
		Engine.Step(frames);
	}

	/// <summary>
	/// The first wait outlasts the start of the title, when keys are ignored; the second covers the
	/// transition into Game.
	/// </summary>
	static void StartGame()
	{
		Scenes.Register();
		Engine.LoadScene(0);
		Keys(70);
		Keys(1, KeyCode.Space);
		Keys(65);
	}

	/// <summary>
	/// Zeroing the velocity stops earlier motion from carrying past the teleport.
	/// </summary>
	static void Place(Vector3 position)
	{
		P.transform.position = position;
		P.playerController.velocity = Vector3.zero;
	}

	static float Peak(int frames, params KeyCode[] keys)
	{
		float peak = float.MinValue;
		for (int i = 0; i < frames; i++)
		{
			Keys(1, keys);
			peak = Mathf.Max(peak, P.transform.position.y);
		}
		return peak;
	}

	static T Find<T>() where T : Object => Object.FindObjectOfType<T>();
	static Treasure Chest(string key) => Object.FindObjectsOfType<Treasure>().FirstOrDefault(t => t.key == key);
	static bool Played(string clip) => AudioManager.instance.soundSource.oneShotsPlayed.Any(c => c.name == clip);

	[Fact]
	public void TitleFadesInAndAKeyAfterTheFirstSecondLoadsTheGame()
	{
		Scenes.Register();
		Engine.LoadScene(0);
		var fade = Find<TitlePanel>().fadePanel;
		Keys(1);
		Assert.True(fade.alpha > 0.9f);
		Keys(31);
		Assert.False(fade.gameObject.activeSelf);
		// This press comes too early and is ignored; the later one starts the fade-out and then
		// loads Game.
		Keys(1, KeyCode.Space);
		Keys(40);
		Assert.Equal("Title", Application.loadedLevelName);
		Keys(1, KeyCode.Space);
		Keys(10);
		Assert.True(fade.gameObject.activeSelf && fade.alpha > 0.2f);
		Keys(25);
		Assert.Equal("Game", Application.loadedLevelName);
	}

	[Fact]
	public void GameStartsWithTwoShuffledSectionsAndTheHud()
	{
		PlayerPrefs.SetInt("BestScore", 321);
		PlayerPrefs.SetInt("Coin", 7);
		StartGame();
		var sections = GM.levelContainer.Cast<Transform>().ToList();
		Assert.Equal(new[] { 0f, 800f }, sections.Select(s => s.position.y));
		Assert.All(sections, s => Assert.Matches("Section [AB]", s.name));
		Assert.Equal(new[] { "3", "180", "7", "0", "BESTSCORE 321" }, new[] { UI.textLife, UI.textTime, UI.textCoin, UI.textScore, UI.textBestScore }.Select(t => t.text));
		Assert.Equal("180", UI.textTime.shadowText.text);
		Assert.False(UI.fadePanel.gameObject.activeSelf);
	}

	[Fact]
	public void ClimbingScoresLevelsUpRanksUpAndKeepsFourSections()
	{
		StartGame();
		Keys(60);
		Assert.Equal(0, GM.score);
		Assert.Equal("180", UI.textTime.text);
		Place(new Vector3(-42, 26));
		Keys(60);
		Assert.Equal("179", UI.textTime.text);
		Assert.Equal(26, GM.bestScore);
		// Each step of 800 enters a new section 26 above its start; at 3226 only the four sections
		// from 1600 to 4000 remain and the deadzone has risen to 400.
		for (int y = 826; y <= 3226; y += 800)
		{
			Place(new Vector3(-42, y));
			Keys(2);
		}
		var sections = GM.levelContainer.Cast<Transform>().ToList();
		Assert.Equal((5, 2, 3226), (GM.level, GM.rank, GM.score));
		Assert.Equal(new[] { 1600f, 2400f, 3200f, 4000f }, sections.Select(s => s.position.y));
		Assert.Equal(new[] { "Section C(Clone)", "Checkpoint(Clone)" }, sections.Skip(2).Select(s => s.name));
		Assert.Equal(400, GM.deadzone.position.y);
		// By level 17 no Checkpoint is among the kept sections.
		for (int y = 4026; y <= 12826; y += 800)
		{
			Place(new Vector3(-42, y));
			Keys(2);
		}
		Assert.Equal((17, 5), (GM.level, GM.rank));
		Assert.DoesNotContain(GM.levelContainer.Cast<Transform>(), s => s.name.StartsWith("Checkpoint"));
	}

	[Fact]
	public void PlayerRunsAndJumpsWithinItsJumpCountAndOnlyWhileInControl()
	{
		StartGame();
		Keys(20, KeyCode.RightArrow);
		Assert.True(P.transform.position.x > 20);
		Keys(30);
		float floor = P.transform.position.y;
		Keys(1, KeyCode.Space);
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => p.name == "Effect(Clone)");
		// Holding Space for 14 frames must peak more than 30 above this tapped jump.
		float tapped = Peak(50);
		float held = Mathf.Max(Peak(14, KeyCode.Space), Peak(40));
		Assert.True(held > tapped + 30 && tapped > floor + 50);
		Keys(30);
		Keys(1, KeyCode.Space);
		Keys(20);
		float apex = P.transform.position.y;
		// Before maxJumpCount is raised, a press in mid-air does not lift the player; with 2 it
		// does.
		Keys(1, KeyCode.Space);
		Keys(5);
		Assert.True(P.transform.position.y < apex);
		Keys(60);
		P.playerController.maxJumpCount = 2;
		Keys(1, KeyCode.Space);
		Keys(20);
		Keys(1, KeyCode.Space);
		Keys(5);
		Assert.True(P.playerController.velocity.y > 0);
		Keys(90);
		float x = P.transform.position.x;
		// Left input moves nothing while canControl is off, while hurt, or after GameOver, so x
		// holds to one decimal place.
		P.playerController.canControl = false;
		Keys(20, KeyCode.LeftArrow);
		P.playerController.canControl = true;
		P.ApplyDamage(1);
		Keys(10, KeyCode.LeftArrow);
		Assert.Equal(x, P.transform.position.x, 1);
		GM.GameOver();
		Keys(40, KeyCode.LeftArrow);
		Assert.Equal(x, P.transform.position.x, 1);
	}

	[Fact]
	public void WallSlideSlowsTheFallAndAWallJumpPushesAwayOnlyOnceUnlocked()
	{
		StartGame();
		P.playerController.wallDrag = 300;
		Place(new Vector3(-186, 250));
		Keys(1, KeyCode.Space);
		// Pressing into the left wall, wallDrag 300 turns the fall into a slide; a jump there only
		// pushes up and away from the wall once canWallJump is set.
		Keys(30, KeyCode.LeftArrow);
		Assert.InRange(P.playerController.velocity.y, -150, -1);
		Keys(1, KeyCode.Space, KeyCode.LeftArrow);
		Assert.True(P.playerController.velocity.y < 0);
		P.playerController.canWallJump = true;
		// Two frames without Space release it, so the next frame is a new press.
		Keys(2, KeyCode.LeftArrow);
		Keys(1, KeyCode.Space);
		Assert.True(P.playerController.velocity.y > 0 && P.playerController.velocity.x > 0);
	}

	[Fact]
	public void FireSendsAProjectileThatHurtsKnocksBackAndIsRecycled()
	{
		StartGame();
		var lava = Object.FindObjectsOfType<Lavamon>().OrderBy(l => l.transform.position.y).First();
		Place(lava.transform.position + new Vector3(70, 4));
		Keys(3, KeyCode.LeftArrow);
		Keys(1, KeyCode.LeftControl);
		var shot = Find<Projectile>();
		Assert.True(shot.velocity.x < 0 && shot.owner == P.transform && shot.transform.position.x < P.transform.position.x);
		// Waits at most 20 frames for the hit, which costs the Lavamon one hp, knocks it away from
		// the shooter and returns the shot to the pool.
		for (int i = 0; i < 20 && lava.hp == 2; i++) Keys(1);
		Assert.Equal(1, lava.hp);
		Assert.True(lava.GetComponent<Rigidbody2D>().velocity.x < 0);
		Assert.False(shot.gameObject.activeSelf);
		Assert.True(Played("hit"));
		Place(new Vector3(0, -74));
		Keys(60);
		// Up with fire reuses the same pooled shot straight upward; hitting nothing, it lasts past
		// 20 frames but not 60.
		Keys(1, KeyCode.UpArrow, KeyCode.LeftControl);
		Assert.Same(shot, Find<Projectile>());
		Assert.True(shot.velocity.y > 0 && Mathf.Abs(shot.velocity.x) < 0.01f);
		Keys(20);
		Assert.True(shot.gameObject.activeSelf);
		Keys(40);
		Assert.False(shot.gameObject.activeSelf);
	}

	[Fact]
	public void HurtPlayerShakesTheCameraAndAKilledPlayerEndsTheRun()
	{
		StartGame();
		Vector3 rest = Camera.main.transform.position;
		P.ApplyDamage(1);
		Assert.True(P.isHurt && P.hp == 2 && Played("hurt"));
		// The shake starts within two frames and is over, along with the hurt state, 40 frames
		// later.
		Keys(2);
		Assert.NotEqual(rest, Camera.main.transform.position);
		Keys(40);
		Assert.Equal(rest, Camera.main.transform.position);
		Assert.False(P.isHurt);
		var crate = Find<Props>();
		crate.ApplyDamage(1);
		Keys(1);
		Assert.NotNull(Find<Props>());
		// The crate survives one hit and is destroyed by the second, which Unity's == null
		// reports.
		crate.ApplyDamage(1);
		Keys(1);
		Assert.True(crate == null);
		// Reaching the deadzone ends the run and leaves a particle effect where the player died.
		Place(GM.deadzone.position);
		Keys(3);
		Assert.False(P.gameObject.activeSelf);
		Assert.Equal(GameState.GameOver, GM.gameState);
		Assert.Contains(Object.FindObjectsOfType<ParticleSystem>(), p => Vector3.Distance(p.transform.position, GM.deadzone.position) < 1);
	}

	[Fact]
	public void EnemiesHopChaseAndFireAtThePlayer()
	{
		StartGame();
		var lava = Object.FindObjectsOfType<Lavamon>().OrderBy(l => l.transform.position.y).First();
		Place(lava.transform.position + new Vector3(70, 4));
		float start = lava.transform.position.x;
		for (int i = 0; i < 300 && P.hp == 3; i++) Keys(1);
		Assert.Equal(2, P.hp);
		Assert.True(lava.transform.position.x > start);
		// The knockback pushes the player away from the Lavamon.
		Assert.Equal(Mathf.Sign(P.transform.position.x - lava.transform.position.x), Mathf.Sign(P.playerController.velocity.x));

		var face = Find<WallFace>();
		Keys(60);
		var inLine = face.firingPoint.position + new Vector3(-60, 0);
		Place(inLine);
		Keys(2);
		var fireball = Object.FindObjectsOfType<Projectile>().Single(p => p.owner == face.transform);
		Assert.True(fireball.velocity.x < 0);
		for (int i = 0; i < 60 && P.hp == 2; i++)
		{
			// Re-placing every frame keeps the player in the fireball's line.
			Place(inLine);
			Keys(1);
		}
		Assert.Equal(1, P.hp);

		var ghost = Find<GhostBomb>();
		Place(ghost.transform.position + new Vector3(-80, 0));
		Keys(5);
		Place(ghost.transform.position + new Vector3(-150, 0));
		Keys(5);
		Assert.True(ghost.GetComponent<Rigidbody2D>().velocity.x < 0);
	}

	[Fact]
	public void GameOverRecordsOnceThenTheSelectionWrapsAndRetryRestarts()
	{
		StartGame();
		Scores.Posted.Clear();
		GameJolt.UI.Manager.Instance.ShowSignIn(signedIn => { });
		GameJolt.UI.Manager.Instance.signinWindow.Submit("ana");
		Place(new Vector3(-42, 26));
		Keys(5);
		// The nearly spent timer ends the run; calling GameOver again posts nothing more, so the
		// one score of 26 is posted and saved.
		GM.timeLeft = 0.01f;
		Keys(2);
		Assert.Equal(GameState.GameOver, GM.gameState);
		Assert.True(UI.gameOverPanel.activeSelf);
		GM.GameOver();
		Assert.Equal(new[] { 26 }, Scores.Posted.Select(s => s.Value));
		Assert.Equal(26, PlayerPrefs.GetInt("BestScore"));
		var panel = UI.gameOverPanel.GetComponent<GameOverPanel>();
		// The two-item menu wraps in both directions, and Retry with Space reloads the scene with
		// a new GameManager.
		Keys(1, KeyCode.DownArrow);
		Assert.True(panel.buttonLogin.isOn && !panel.buttonRetry.isOn && Played("select"));
		Keys(1);
		Keys(1, KeyCode.DownArrow);
		Assert.True(panel.buttonRetry.isOn);
		Keys(1);
		Keys(1, KeyCode.UpArrow);
		Assert.True(panel.buttonLogin.isOn);
		Keys(1);
		Keys(1, KeyCode.DownArrow);
		Keys(1, KeyCode.Space);
		var old = GM;
		Keys(40);
		Assert.True(old == null);
		Assert.Equal(GameState.Started, GM.gameState);
	}

	[Fact]
	public void EscSavesAndGoesToTheTitleAndRSavesAndRestarts()
	{
		StartGame();
		Place(new Vector3(-42, 26));
		Keys(5);
		// R saves the best score before restarting; Escape saves before going to the title.
		Keys(1, KeyCode.R);
		Assert.Equal(26, PlayerPrefs.GetInt("BestScore"));
		Keys(40);
		Assert.Equal(("Game", 0), (Application.loadedLevelName, GM.score));
		Place(new Vector3(16, 126));
		Keys(5);
		Keys(1, KeyCode.Escape);
		Keys(40);
		Assert.Equal(("Title", 126), (Application.loadedLevelName, PlayerPrefs.GetInt("BestScore")));
	}

	[Fact]
	public void AChestBuysItsItemOnceAndStaysBoughtAfterARestart()
	{
		StartGame();
		// The purchase is kept in PlayerPrefs, so the chest stays gone and hpMax stays 4 after a
		// restart.
		Place(Chest("Life").transform.position);
		Keys(2);
		Keys(1, KeyCode.UpArrow);
		Keys(1);
		Assert.Equal((4, 4, 1), (P.hp, P.hpMax, PlayerPrefs.GetInt("Life")));
		Assert.Null(Chest("Life"));
		Keys(1, KeyCode.R);
		Keys(40);
		Assert.Null(Chest("Life"));
		Assert.Equal(4, P.hpMax);
	}

	[Fact]
	public void ChestsNeedTheirPrerequisiteAndEnoughCoins()
	{
		PlayerPrefs.SetInt("Coin", 40);
		StartGame();
		var triple = Chest("Triple Jump");
		Place(triple.transform.position);
		Keys(2);
		// Without Double Jump saved, no price shows and nothing is spent; with it, Triple Jump
		// costs 30 of the 40 coins.
		Keys(1, KeyCode.UpArrow);
		Assert.False(triple.textPrice.gameObject.activeSelf);
		Assert.Equal(40, GM.coin);
		PlayerPrefs.SetInt("Double Jump", 1);
		Keys(1, KeyCode.UpArrow);
		Keys(1);
		Assert.Equal((10, 10, 3), (GM.coin, PlayerPrefs.GetInt("Coin"), P.playerController.maxJumpCount));
		Place(Chest("Sword LV2").transform.position);
		Keys(2);
		Keys(1, KeyCode.UpArrow);
		Keys(1);
		Assert.NotNull(Chest("Sword LV2"));
		Assert.Equal(10, GM.coin);
	}

	[Fact]
	public void WingerFliesThePlayerUpOnlyWhenItsTargetIsWithinTheBest()
	{
		StartGame();
		Assert.Empty(Object.FindObjectsOfType<Winger>());
		GM.bestScore = 5000;
		// With bestScore at 5000 a restart brings a Winger, which the first run lacked.
		Keys(1, KeyCode.R);
		Keys(65);
		var winger = Find<Winger>();
		// The section base plus 3968: a winger at y 1000 gives 800 + 3968 = 4768.
		float target = Mathf.Floor(winger.transform.position.y / 800) * 800 + 3968;
		Place(winger.transform.position);
		Keys(3);
		// While carried the player has no control or collider and the winger is hidden; control
		// and collider return when it reaches the target, checked to the unit.
		Assert.False(P.playerController.canControl || P.GetComponent<Collider2D>().enabled || winger.gameObject.activeSelf);
		for (int i = 0; i < 200 && !P.playerController.canControl; i++) Keys(1);
		Assert.Equal(target, P.transform.position.y, 0);
		Assert.True(P.playerController.canControl && P.GetComponent<Collider2D>().enabled);
	}

	[Fact]
	public void MovingPlatformGoesToAndFroAndCarriesItsRider()
	{
		StartGame();
		var platform = Find<MovingPlatform>();
		float low = float.MaxValue, high = float.MinValue;
		for (int i = 0; i < 200; i++)
		{
			Keys(1);
			low = Mathf.Min(low, platform.transform.position.y);
			high = Mathf.Max(high, platform.transform.position.y);
		}
		Assert.InRange(high - low, 60, 62);
		// Dropped 30 above, the rider settles about 21 above and keeps that gap to one decimal
		// place as the platform moves.
		Place(platform.transform.position + new Vector3(0, 30));
		Keys(20);
		float gap = P.transform.position.y - platform.transform.position.y;
		Keys(60);
		Assert.Equal(gap, P.transform.position.y - platform.transform.position.y, 1);
		Assert.InRange(gap, 20.9f, 21.1f);
	}

	[Fact]
	public void LoginFromTheGameOverPanelSignsInAndPostsTheBest()
	{
		StartGame();
		Scores.Posted.Clear();
		Place(new Vector3(-42, 26));
		Keys(5);
		// With no one signed in nothing is posted; signing in from the panel's Login posts the
		// best of 26 under that name.
		P.Kill();
		Keys(2);
		var panel = UI.gameOverPanel.GetComponent<GameOverPanel>();
		Assert.Equal("NOT LOGGED IN", panel.textUserName.text);
		Assert.Empty(Scores.Posted);
		Keys(1, KeyCode.DownArrow);
		Keys(1, KeyCode.Space);
		var window = GameJolt.UI.Manager.Instance.signinWindow;
		Assert.True(window.gameObject.activeSelf);
		window.Submit("ana");
		Assert.Equal("LOGGED IN AS ana", panel.textUserName.text);
		Assert.Equal(("ana", 26), (Scores.Posted.Single().UserName, Scores.Posted.Single().Value));
	}

	[Fact]
	public void ScoreCoinsAndProjectileOwnersFollowTheirRules()
	{
		StartGame();
		// Score clamps at 0 and drives bestScore; coin clamps to 0..999 and is saved.
		GM.score = -10;
		Assert.Equal((0, 0), (GM.score, GM.bestScore));
		GM.score = 5000;
		Assert.Equal(5000, GM.bestScore);
		GM.coin = 1200;
		Assert.Equal((999, 999), (GM.coin, PlayerPrefs.GetInt("Coin")));
		GM.coin = -5;
		Assert.Equal(0, GM.coin);
		// A shot owned by the player neither hurts it nor is spent on it.
		var shot = ObjectPool.Spawn(P.playerController.projectilePrefab, P.transform.position);
		shot.owner = P.transform;
		Keys(2);
		Assert.Equal(3, P.hp);
		Assert.True(shot.gameObject.activeSelf);
	}
}
