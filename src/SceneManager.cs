/*
 * A persistent singleton that wraps level loading in a transition view and keeps a static history
 * of scene names for back navigation. With no instance or no controller, GoToScene loads at once.
 * Otherwise it shows sceneTransitionController and loads when ViewReadyEvent fires, and after the
 * level loads the surviving instance shows the view immediately and then closes it. With
 * loadLevelAsync and a Pro license, loading runs as a coroutine that reports progress to the
 * controller.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Application = UnityEngine.Application;

public class SceneManager : Singleton<SceneManager>
{
	public SceneTransitionController sceneTransitionController;
	public bool loadLevelAsync;
	public bool clampAsncLoadingProgress;
	public float asyncLoadingProgressStep = 0.3f;
	
	private string sceneToTransition;
	
	/// <summary>
	/// Static so it outlives instances. The last entry is the current scene, and the one before it
	/// is the previous scene.
	/// </summary>
	private static List<string> sceneHistoryList = new List<string>();
	
	private float asyncLoadingProgress;

	void Awake()
	{
		// A later copy destroys itself before touching the history, so the starting scene is
		// recorded only once.
		if(instance != null && instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		DontDestroyOnLoad(gameObject);
		
		sceneHistoryList.Add(Application.loadedLevelName);
	}
	
	void OnLevelWasLoaded(int level)
	{
		if(instance != null && this == instance)
		{
			sceneTransitionController.ShowImmediately();
			sceneTransitionController.Close();
		}
	}
	
	public static void ReloadCurrentScene()
	{
		string currentSceneName = GetCurrentSceneName();
		GoToScene(currentSceneName);
	}
	
	public static void GoToScene(string sceneName, bool ignoreIfSameScene = false)
	{
		string currentSceneName = GetCurrentSceneName();
		
		if(ignoreIfSameScene && currentSceneName == sceneName)
		{
			return;
		}
		
		// Without a transition view the level loads at once. With one, a request made while a
		// transition is running is dropped.
		if(instance == null || instance.sceneTransitionController == null) 
		{
			ApplicationLoadLevel(sceneName);
		}
		else if(!IsTransitioning())
		{
			instance.sceneToTransition = sceneName;
			instance.sceneTransitionController.ViewReadyEvent += 
				instance.OnTransitionReady;
			instance.sceneTransitionController.Show();
		}
	}
	
	public static void GoToPreviousScene()
	{
		string previousSceneName = GetPreviousSceneName();
		// Like GoToScene, ignored while a transition runs, so the history keeps the current scene.
		if(previousSceneName != null && !IsTransitioning())
		{
			// E.g. with history [A, B, C], C is removed, then the later load finds B already
			// current and adds nothing, leaving [A, B].
			sceneHistoryList.RemoveAt(sceneHistoryList.Count - 1);
			GoToScene(previousSceneName);
		}
	}
	
	public static string GetPreviousSceneName()
	{
		if(sceneHistoryList.Count > 1)
		{
			string previousSceneName = sceneHistoryList[sceneHistoryList.Count - 2];
			return previousSceneName;
		}
		return null;
	}
	
	public static string GetCurrentSceneName()
	{
		if(sceneHistoryList.Count > 0)
		{
			string currentSceneName = sceneHistoryList[sceneHistoryList.Count - 1];
			return currentSceneName;
		}
		return Application.loadedLevelName;
	}
	
	public static bool IsTransitioning()
	{
		if(instance != null && instance.sceneTransitionController != null)
		{
			// Any state other than Closed counts, so the view must fully close before the next
			// GoToScene is accepted.
			return instance.sceneTransitionController.viewState != ViewState.Closed;
		}
		return Application.isLoadingLevel;
	}
	
	private void OnTransitionReady()
	{
		// Unsubscribed first so this load runs once per request; each GoToScene adds a fresh
		// subscription.
		sceneTransitionController.ViewReadyEvent -= OnTransitionReady;
		
		ApplicationLoadLevel(sceneToTransition);
	}
	
	private static void ApplicationLoadLevel(string sceneName)
	{
		string currentSceneName = GetCurrentSceneName();
		
		// Skipped for the same name so that reloading doesn't add a duplicate entry.
		if(currentSceneName != sceneName)
		{
			sceneHistoryList.Add(sceneName);
		}
		
		if(Singleton<SceneManager>.instance != null && Singleton<SceneManager>.instance.loadLevelAsync && Application.HasProLicense()) 
		{
			instance.StartCoroutine(instance.LoadLevelAsync(sceneName));	
		}
		else
		{
			Application.LoadLevel(sceneName);
		}
	}
	
	private IEnumerator LoadLevelAsync(string sceneName)
	{
		// Due to Pro only feature, load level asynchronously and display its progress
		// only works in Pro version.
		// FYI: http://docs.unity3d.com/Documentation/ScriptReference/Application.HasProLicense.html
		
		asyncLoadingProgress = 0;
		
		AsyncOperation loadingOperation = Application.LoadLevelAsync(sceneName);	
		
		// Activation is held back so the displayed progress can be paced and reach 1 before the
		// scene switches.
		if(clampAsncLoadingProgress)
		{
			loadingOperation.allowSceneActivation = false;	
		}
		
		while(true)
		{
			if(clampAsncLoadingProgress)
			{
				// Displayed progress grows by asyncLoadingProgressStep per real second and is
				// capped at the real progress until that reaches 0.9. With the default 0.3, it
				// takes at least about 3.3 seconds to reach 1 and activate the scene.
				asyncLoadingProgress += asyncLoadingProgressStep * Time.unscaledDeltaTime;
				
				// progress stops at 0.9 until allowSceneActivation is true
				if(loadingOperation.progress < 0.9f) 
				{
					asyncLoadingProgress =
						Mathf.Clamp(asyncLoadingProgress, 0, loadingOperation.progress);
				}
				
				if(asyncLoadingProgress >= 1.0f)
				{
					loadingOperation.allowSceneActivation = true;
				}
			}
			else
			{
				asyncLoadingProgress = loadingOperation.progress;
			}
			
			// seems it's not good for it to hold references to runtime objects, easy to null (when reloaded)
			if(sceneTransitionController != null)
			{	
				sceneTransitionController.UpdateLoadingProgress(asyncLoadingProgress);
			}
			
			if(loadingOperation.isDone) 
			{
				break;
			}
			else
			{
				yield return null;
			}
		}
	}
}
