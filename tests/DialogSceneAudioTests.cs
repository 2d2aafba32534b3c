/*
 * Drives the message box, scene manager, audio manager and hold button through small scenes built
 * in code, stepping the engine frame by frame. Objects made inside a LoadScene or RegisterScene
 * builder reach the test through captured locals, which are filled only once that builder runs.
 * Box and Audio are the shared builders, and results are read from view states, loaded level names
 * and the one-shots a sound source recorded.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class DialogSceneAudioTests : EngineTest
{
	class Cover : SceneTransitionController { }

	/// <summary>
	/// Five buttons in the order Ok, Yes, No, Cancel, Close, each bound to the key at the same
	/// index and forwarding its clicks to OnButtonClick; the panel starts inactive.
	/// </summary>
	static (MessageBox box, Button[] b) Box()
	{
		MessageBox box = null; var b = new Button[5];
		LoadScene(() => {
			new GameObject("Events").AddComponent<EventSystem>();
			var root = new GameObject("Box"); var panel = new GameObject("Panel"); panel.transform.parent = root.transform;
			box = root.AddComponent<MessageBox>(); box.view = panel.transform; box.textMessage = panel.AddComponent<Text>();
			var keys = new[] { KeyCode.Return, KeyCode.Y, KeyCode.N, KeyCode.C, KeyCode.Escape };
			for (int i = 0; i < 5; i++)
			{
				var go = new GameObject("B" + i); go.transform.parent = panel.transform;
				b[i] = go.AddComponent<Button>(); go.AddComponent<ButtonKeyBinding>().key = keys[i];
				// go is declared inside the loop body, so each listener captures its own button
				// rather than the last one.
				b[i].onClick.AddListener(() => box.OnButtonClick(go));
			}
			box.buttonOk = b[0].gameObject; box.buttonYes = b[1].gameObject; box.buttonNo = b[2].gameObject;
			box.buttonCancel = b[3].gameObject; box.buttonClose = b[4].gameObject;
			panel.SetActive(false);
		});
		return (box, b);
	}

	[Fact]
	public void MessageBoxShowsItsButtonsAndReportsTheKeyedChoice()
	{
		var (box, b) = Box();
		var got = new List<MessageBoxResult>();
		MessageBoxBase.instance.Show("Quit?", MessageBoxButtons.Ok, got.Add);
		Assert.Equal("Quit?", box.textMessage.text);
		// Close stays shown with either set of choices.
		Assert.Equal(new[] { true, false, false, false, true }, System.Array.ConvertAll(b, x => x.gameObject.activeSelf));
		Engine.Step(2);
		box.ChangeContentAndButtons("Save first?", MessageBoxButtons.YesNo, got.Add);
		Assert.Equal("Save first?", box.textMessage.text);
		Assert.Equal(new[] { false, true, true, false, true }, System.Array.ConvertAll(b, x => x.gameObject.activeSelf));
		Assert.Equal(ViewState.Ready, box.viewState);
		// N, bound to No, held for three frames reports No once and closes the box.
		Input.SetKey(KeyCode.N, true);
		Engine.Step(3);
		Assert.Equal(new[] { MessageBoxResult.No }, got);
		Assert.True(box.viewState == ViewState.Closed && !box.view.gameObject.activeSelf);
	}

	[Fact]
	public void MessageBoxIgnoresLockedUnselectedAndSceneTransitionClicks()
	{
		var (box, b) = Box();
		var got = new List<MessageBoxResult>();
		box.Show("Quit?", MessageBoxButtons.YesNo, got.Add);
		// Clicked as the box opens, before it is Ready, Yes is ignored.
		b[1].Select(); b[1].onClick.Invoke();
		Engine.Step(2);
		Assert.Equal(ViewState.Ready, box.viewState);
		// No is ignored because it is not selected; the selected Close closes the box yet adds no
		// result, as the final Assert.Empty shows.
		b[2].onClick.Invoke();
		b[4].Select(); b[4].onClick.Invoke();
		Engine.Step(2);
		Assert.Equal(ViewState.Closed, box.viewState);
		box.Show("Quit?", MessageBoxButtons.YesNo, got.Add);
		Engine.Step(2);
		// With a level load requested but not yet stepped, a click on the selected Yes is ignored.
		Application.LoadLevel(0);
		b[1].Select(); b[1].onClick.Invoke();
		Assert.Equal(ViewState.Ready, box.viewState);
		Assert.Empty(got);
	}

	[Fact]
	public void SceneManagerLoadsThroughItsTransitionAndKeepsHistory()
	{
		// SmA is built twice; tc and img keep the first build's, which the last assertion finds
		// still in use.
		int builtB = 0; SceneTransitionController tc = null; Image img = null;
		Engine.RegisterScene(1, "SmB", () => builtB++);
		Engine.RegisterScene(2, "SmC", () => { });
		Engine.RegisterScene(0, "SmA", () => {
			var m = new GameObject("M").AddComponent<SceneManager>();
			var cover = new GameObject("Cover"); cover.transform.parent = m.transform;
			var view = new GameObject("Img"); view.transform.parent = cover.transform;
			var c = m.sceneTransitionController = cover.AddComponent<Cover>(); c.view = view.transform;
			var i = cover.AddComponent<FadeViewTransition>().fadeTarget = view.AddComponent<Image>();
			if (tc == null) { tc = c; img = i; }
		});
		// Before any SmA has been built, GoToScene still loads SmC within one step.
		Engine.LoadScene(1);
		SceneManager.GoToScene("SmC");
		Engine.Step();
		Assert.Equal("SmC", Application.loadedLevelName);
		Assert.Equal("SmC", SceneManager.GetCurrentSceneName());
		Engine.LoadScene(0);
		Engine.Step(40);
		Assert.False(SceneManager.IsTransitioning());
		SceneManager.GoToScene("SmB");
		Engine.Step(15);
		Assert.True(SceneManager.IsTransitioning());
		Assert.Equal(0.5f, img.color.a, 0.02f);
		// Requested mid-transition, neither call changes the destination: SmB loads again while
		// the cover is still nearly opaque.
		SceneManager.GoToScene("SmC");
		SceneManager.GoToPreviousScene();
		Engine.Step(20);
		Assert.Equal("SmB", Application.loadedLevelName);
		Assert.Equal(2, builtB);
		Assert.Equal(ViewState.Transitioning, tc.viewState);
		Assert.True(img.color.a > 0.8f);
		Engine.Step(40);
		Assert.False(SceneManager.IsTransitioning() || img.gameObject.activeSelf);
		// Reloading rebuilds SmB without touching the history, so SmA is still the previous scene.
		SceneManager.ReloadCurrentScene();
		Engine.Step(80);
		Assert.Equal(3, builtB);
		Assert.Equal("SmB", SceneManager.GetCurrentSceneName());
		Assert.Equal("SmA", SceneManager.GetPreviousSceneName());
		// Going back from SmB lands on SmA and makes SmC, the scene before SmA, the previous one.
		SceneManager.GoToPreviousScene();
		Engine.Step(80);
		Assert.Equal("SmA", Application.loadedLevelName);
		Assert.Equal("SmA", SceneManager.GetCurrentSceneName());
		Assert.Equal("SmC", SceneManager.GetPreviousSceneName());
		Assert.Same(tc, SceneManager.instance.sceneTransitionController);
	}

	/// <summary>
	/// Writes empty clips m1, m2 and s1 under a temporary folder for Resources to load, then builds
	/// an AudioManager with two music sources and one sound source.
	/// </summary>
	static AudioManager Audio()
	{
		var root = Path.Combine(Path.GetTempPath(), "audio-test-resources");
		foreach (var f in new[] { "Musics/m1", "Musics/m2", "Sounds/s1" })
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, "Audio", f)));
			File.WriteAllBytes(Path.Combine(root, "Audio", f + ".wav"), new byte[0]);
		}
		Resources.root = root;
		var go = new GameObject("Audio");
		var m = go.AddComponent<AudioManager>();
		m.musicSources = new[] { go.AddComponent<AudioSource>(), go.AddComponent<AudioSource>() };
		m.soundSource = go.AddComponent<AudioSource>();
		return m;
	}

	[Fact]
	public void AudioManagerPlaysMusicAndSoundsThroughItsCallers()
	{
		AudioManager am = null; Button button = null; GameObject chime = null;
		var click = AudioClip.Create("click", 100, 1, 44100, false);
		// Called while no AudioManager exists; the test only needs it to pass without error.
		AudioManager.CrossFadeMusic("m1");
		LoadScene(() => {
			am = Audio();
			var bg = new GameObject("Bg").AddComponent<BackgroundMusicController>(); bg.musicClipName = "m1"; bg.crossFade = false;
			button = new GameObject("Button").AddComponent<Button>(); button.gameObject.AddComponent<ButtonClickSound>().clip = click;
			chime = new GameObject("Chime"); chime.AddComponent<PlaySoundOnEnable>().clip = click; chime.SetActive(false);
		});
		Engine.Step();
		var music = am.musicSources[0];
		Assert.True(music.isPlaying);
		Assert.Equal("m1", music.clip.name);
		// All three one-shots play in the same frame, in call order.
		AudioManager.PlaySound("s1");
		button.onClick.Invoke();
		chime.SetActive(true);
		Assert.Equal(new[] { "s1", "click", "click" }, am.soundSource.oneShotsPlayed.ConvertAll(c => c.name));
		// Music volume goes to both music sources; a sound volume of 2 ends up as 1.
		AudioManager.musicVolume = 0.5f; AudioManager.soundVolume = 2;
		Assert.Equal(new[] { 0.5f, 0.5f, 1f }, new[] { am.musicSources[0].volume, am.musicSources[1].volume, am.soundSource.volume });
		AudioManager.ToggleMusic(true); AudioManager.ToggleSound(true);
		Assert.True(AudioManager.IsMusicMute() && AudioManager.IsSoundMute());
		AudioManager.PauseMusic();
		Assert.False(music.isPlaying);
		AudioManager.PlayMusic();
		Assert.True(music.isPlaying);
		AudioManager.StopMusic();
		Assert.False(music.isPlaying);
		AudioManager.PlayMusic("m2");
		Assert.True(music.isPlaying && music.clip.name == "m2");
	}

	[Fact]
	public void AudioManagerSurvivesLoadsCrossFadesOnceAndDropsCachedSounds()
	{
		AudioManager am = null, copy = null;
		Engine.RegisterScene(1, "Level2", () => {
			copy = Audio();
			var bg = new GameObject("Bg").AddComponent<BackgroundMusicController>(); bg.musicClipName = "m2";
		});
		LoadScene(() => { am = Audio(); new GameObject("Bg").AddComponent<BackgroundMusicController>().musicClipName = "m1"; });
		Engine.Step();
		var (a, b) = (am.musicSources[0], am.musicSources[1]);
		Assert.True(a.isPlaying && a.clip.name == "m1");
		// After UnloadAsset the same clip object still comes back; only the level load below makes
		// PlaySound load a new one.
		AudioManager.PlaySound("s1"); var s1 = am.soundSource.oneShotsPlayed[0];
		Resources.UnloadAsset(s1);
		AudioManager.PlaySound("s1");
		Assert.Same(s1, am.soundSource.oneShotsPlayed[1]);
		AudioManager.ToggleMusic(true);
		Application.LoadLevel(1);
		Engine.Step(2);
		Assert.True(copy == null && AudioManager.instance == am && am != null);
		AudioManager.PlaySound("s1");
		Assert.NotSame(s1, am.soundSource.oneShotsPlayed[2]);
		// Thirty-one frames after the load the cross-fade to m2 is halfway, and the mute set
		// before the load still holds.
		Engine.Step(29);
		Assert.Equal(0.5f, a.volume, 0.03f);
		Assert.Equal(0.5f, b.volume, 0.03f);
		Assert.True(a.isPlaying && b.isPlaying && b.clip.name == "m2" && AudioManager.IsMusicMute());
		// Asked for during the first cross-fade and ignored: b keeps m2, while a ends stopped with
		// no clip and both volumes return to 1.
		AudioManager.CrossFadeMusic("m1");
		Engine.Step(40);
		Assert.False(a.isPlaying || a.clip != null);
		Assert.Equal(new[] { 1f, 1f }, new[] { a.volume, b.volume });
		Assert.Same(b, am.currentMusicSource);
		Assert.Equal("m2", b.clip.name);
		AudioManager.ToggleMusic(false);
		Assert.False(a.mute || b.mute);
	}

	[Fact]
	public void HoldButtonHoldsEachPressedFrameAndKeyBindingClicksOncePerPress()
	{
		HoldButton hold = null;
		LoadScene(() => {
			new GameObject("Events").AddComponent<EventSystem>();
			hold = new GameObject("Hold").AddComponent<HoldButton>();
			hold.gameObject.AddComponent<ButtonKeyBinding>().key = KeyCode.Space;
		});
		int holds = 0, clicks = 0;
		hold.OnHoldEvent += g => holds++;
		hold.onClick.AddListener(() => clicks++);
		// Holds count one per frame only while pressed and interactable: three from the
		// pointer-down frames, none while interactable is off or after pointer up.
		Engine.Step(2);
		hold.OnPointerDown(new PointerEventData(EventSystem.current));
		Engine.Step(3);
		hold.interactable = false;
		Engine.Step(2);
		hold.interactable = true;
		hold.OnPointerUp(new PointerEventData(EventSystem.current));
		Engine.Step(2);
		Assert.Equal(3, holds);
		EventSystem.current.SetSelectedGameObject(null);
		// The key binding clicks once per press however long it is held, and selects its button,
		// which is why the selection was cleared first.
		Input.SetKey(KeyCode.Space, true);
		Engine.Step(3);
		Assert.Equal(1, clicks);
		Assert.Same(hold.gameObject, EventSystem.current.currentSelectedGameObject);
		Input.SetKey(KeyCode.Space, false);
		Engine.Step();
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Assert.Equal(2, clicks);
	}
}
