/*
 * Runs one play session: it loads the saved best score and coins, stacks level chunks drawn from
 * shuffled per-rank template lists, and raises level and rank as the player climbs. While the game
 * is Started, Update tracks the score, counts down the timer and handles Escape and R; chunk
 * generation and the deadzone run in every state. The score, bestScore, timeLeft and coin setters
 * write straight to UIManager text. Exit and Restart fade out and then load a scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameJolt.UI;
using DG.Tweening;

public class GameManager : Singleton<GameManager>
{
	const string KeyBestScore = "BestScore";
	const string KeyCoin = "Coin";

	/// <summary>
	/// Set by Exit or Restart to block a second transition; GameOverPanel also reads it to stop
	/// taking menu input.
	/// </summary>
	public bool isExiting { get; private set; }

	public const int LevelHeight = 800;

	const int LevelPoolCount = 4;
	const int RankUpLevelInterval = 3;

	const float GameTime = 180.0f;

	const int RankMax = 5;
	
	public Entity player;
	public Transform levelContainer;
	
	public List<LevelTemplateData> levelTemplateDataset;
	public const int CheckPointInterval = 5;
	public const int MaxCheckPointLevel = 10;
	public Transform checkpointTemplate;

	public Transform deadzone;

	int nextTemplateIndex;
	List<Transform> levelPool = new List<Transform>();
	int nextLevelUpHeight;
	int nextRankUpLevel;
	
	GameState _gameState;
	public GameState gameState { get { return _gameState; } private set { _gameState = value; } }
	
	int _score;
	int _bestScore;
	float _timeLeft;
	int _coin;

	int _rank = 1;
	int _level = 1;

	public int rank { get { return _rank; } private set { _rank = value; } }
	public int level { get { return _level; } private set { _level = value; } }

	public int score {
		get
		{
			return _score;
		}
		set
		{
			// Clamped to zero or more, and it raises bestScore as it goes, so the best score
			// updates live; bestScore is saved to PlayerPrefs only in RecordScore.
			_score = Mathf.Max(value, 0);
			bestScore = Mathf.Max(bestScore, _score);
			UIManager.instance.textScore.text = _score.ToString();
		}
	}
	
	public int bestScore {
		get
		{
			return _bestScore;
		}
		set
		{
			_bestScore = Mathf.Max(value, 0);
			UIManager.instance.textBestScore.text = string.Format("BESTSCORE {0}", _bestScore.ToString());
		}
	}
	
	public float timeLeft
	{
		get { return _timeLeft; }
		set
		{
			_timeLeft = value;
			UIManager.instance.textTime.text = Mathf.RoundToInt(_timeLeft).ToString();
		}
	}
	
	public int coin {
		get
		{
			return _coin;
		}
		set
		{
			// Clamped to 0..999 and written to PlayerPrefs on every change.
			_coin = Mathf.Clamp(value, 0, 999);
			PlayerPrefs.SetInt(KeyCoin, _coin);
			UIManager.instance.textCoin.text = _coin.ToString();
		}
	}

	public void GameOver()
	{
		// Only a running game can end, so a timeout and a Kill in the same frame record the score
		// once.
		if (gameState != GameState.Started) return;

		Debug.Log("Game over");
		RecordScore();

		gameState = GameState.GameOver;
		UIManager.instance.gameOverPanel.SetActive(true);
	}
	
	void Awake ()
	{
		bestScore = PlayerPrefs.GetInt(KeyBestScore, 0);
		score = 0;
		coin = PlayerPrefs.GetInt(KeyCoin, 0);
	}

	void Start()
	{
		Initialize(1);
		StartCoroutine(TransitionEntrance());
	}

	void Initialize(int level)
	{
		timeLeft = GameTime;
		this.level = level;
		// With level 1, the next level-up happens above y 800 and the first rank-up happens at
		// level 4.
		nextLevelUpHeight = level * LevelHeight;
		nextRankUpLevel = level + RankUpLevelInterval;

		for (int i = 0; i < levelTemplateDataset.Count; i++)
		{
			ListHelper.Shuffle(levelTemplateDataset[i].levelTemplates);
		}

		for (int i = 0; i < LevelPoolCount - 2; i++)
			CreateNextLevel();
	}

	void Update()
	{
		if (gameState == GameState.Started)
		{
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				RecordScore();
				Exit();
			}
			else if (Input.GetKeyDown(KeyCode.R))
			{
				RecordScore();
				Restart();
			}

			UpdateScore();
			UpdateGameTime();
		}

		ProcessLevelGeneration();
		UpdateDeadZone();
	}

	void UpdateDeadZone()
	{
		Vector3 pos = deadzone.position;
		// Keeps the deadzone 1200 units below the oldest chunk: 800 for one chunk plus 400, the
		// integer half.
		pos.y = levelPool[0].position.y - LevelHeight - (LevelHeight / 2);
		deadzone.position = pos;
	}
	
	void UpdateScore()
	{
		// The score is the highest rounded height reached, so falling never lowers it.
		score = Mathf.Max(score, Mathf.RoundToInt(Player.instance.transform.position.y));
	}
	
	void UpdateGameTime()
	{
		// time is started when player started moving
		if (Player.instance.transform.position.y < 0.0f) return;

		timeLeft -= Time.deltaTime;

		// Clamps to zero so the display reads 0; GameOver then leaves the Started state.
		if (timeLeft <= 0.0f)
		{
			timeLeft = 0.0f;
			GameOver();
		}
	}
	
	void ProcessLevelGeneration()
	{
		if (player.transform.position.y > nextLevelUpHeight)
			LevelUp();
	}

	public void RecordScore()
	{
		UpdateScore();

		PlayerPrefs.SetInt(KeyBestScore, bestScore);

		if (GameJolt.API.Core.MonoSingleton<GameJolt.API.Manager>.Instance != null)
		{
			GameJolt.API.Scores.Add(bestScore, bestScore.ToString(), 84192,
			                 string.Empty, null);
		}
	}

	void LevelUp()
	{
		level += 1;
		nextLevelUpHeight = level * LevelHeight;

		// Level 4 raises rank to 2 and sets the next rank-up at 7. Once RankMax is reached, RankUp
		// returns early, and this check repeats on every level.
		if (level >= nextRankUpLevel)
			RankUp();

		CreateNextLevel();
	}

	void RankUp()
	{
		if (rank >= RankMax) return;

		rank += 1;

		nextRankUpLevel = level + RankUpLevelInterval;

		// The index walked the previous rank's list, which may be shorter, so it restarts at the
		// start of the new list.
		nextTemplateIndex = 0;
	}

	Transform GetLevelTemplate(int rank)
	{
		// Reads the level field, not the parameter: only level 5 qualifies, so the chunk built on
		// reaching level 5 is the checkpoint.
		if (level > 0 && level < MaxCheckPointLevel && level % CheckPointInterval == 0)
			return checkpointTemplate;

		int index = Mathf.Clamp(rank - 1, 0, levelTemplateDataset.Count - 1);
		var templates = levelTemplateDataset[index].levelTemplates;
		var levelTemplate = templates[nextTemplateIndex];

		nextTemplateIndex += 1;

		// After the whole list has been dealt, it restarts and reshuffles, so each template
		// appears once per pass.
		if (nextTemplateIndex == templates.Count)
		{
			nextTemplateIndex = 0;
			ListHelper.Shuffle(levelTemplateDataset[index].levelTemplates);
		}

		return levelTemplate;
	}

	void CreateNextLevel()
	{
		var template = GetLevelTemplate(rank);
		var position = new Vector3();
		
		if (levelPool.Count > 0)
		{
			var lastLevelTransform = levelPool[levelPool.Count - 1];
			// Places each chunk 800 above the previous one in container space; the first chunk
			// sits at the container origin.
			position.y = lastLevelTransform.localPosition.y + LevelHeight;
		} else {
			position.y = 0.0f;
		}
		
		position += levelContainer.position;

		var transform = Instantiate(template, position, Quaternion.identity);
		transform.parent = levelContainer;
		levelPool.Add(transform);
		
		// Trims from the front, so levelPool[0] stays the oldest chunk, which UpdateDeadZone
		// relies on.
		while (levelPool.Count > LevelPoolCount)
		{
			Destroy(levelPool[0].gameObject);
			levelPool.RemoveAt(0);
		}
	}

	public void Exit()
	{
		if (isExiting) return;

		isExiting = true;
		StartCoroutine(TransitionExit(0));
	}

	public void Restart()
	{
		if (isExiting) return;

		isExiting = true;
		StartCoroutine(TransitionExit(Application.loadedLevel));
	}

	IEnumerator TransitionEntrance()
	{
		UIManager.instance.fadePanel.gameObject.SetActive(true);

		// Stops any running fade on the panel so the two tweens do not fight over alpha.
		Go.killAllTweensWithTarget(UIManager.instance.fadePanel);
		UIManager.instance.fadePanel.alpha = 1.0f;

		var tween = Go.to(UIManager.instance.fadePanel, 0.5f,
		                  new GoTweenConfig().floatProp("alpha", 0.0f));

		yield return StartCoroutine(tween.waitForCompletion());

		UIManager.instance.fadePanel.gameObject.SetActive(false);
	}
	
	IEnumerator TransitionExit(int level)
	{
		UIManager.instance.fadePanel.gameObject.SetActive(true);

		Go.killAllTweensWithTarget(UIManager.instance.fadePanel);

		var tween = Go.to(UIManager.instance.fadePanel, 0.5f,
		                  new GoTweenConfig().floatProp("alpha", 1.0f));

		yield return StartCoroutine(tween.waitForCompletion());

		Application.LoadLevel(level);
	}
	
}
