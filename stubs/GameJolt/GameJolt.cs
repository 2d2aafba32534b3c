// Stand-in for the Game Jolt sign-in and score service (GameJolt.API, GameJolt.UI), not rebuilt:
// no network. The API manager holds the signed-in user, Scores.Add keeps a score for that user, and
// the UI manager's sign-in window opens and reports true when the host enters a name, false when
// it closes the window.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GameJolt.API.Core
{
	/// <summary>The first instance is kept across scene loads; a later one removes itself.</summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoSingleton<T>
	{
		static T instance;

		public static T Instance => instance;

		protected virtual void Awake()
		{
			if (instance != null && instance != this)
			{
				Destroy(gameObject);
				return;
			}
			instance = (T)this;
			DontDestroyOnLoad(gameObject);
		}
	}
}

namespace GameJolt.API.Objects
{
	public class User
	{
		public User(string name) { Name = name; }

		public string Name { get; }
		public override string ToString() => Name;
	}

	public class Score
	{
		public int Value { get; internal set; }
		public string Text { get; internal set; }
		public int TableID { get; internal set; }
		public string UserName { get; internal set; }
	}
}

namespace GameJolt.API
{
	public class Manager : Core.MonoSingleton<Manager>
	{
		public Objects.User CurrentUser { get; internal set; }
	}

	public static class Scores
	{
		/// <summary>Host-facing: the scores the service has kept, in order.</summary>
		public static readonly List<Objects.Score> Posted = new List<Objects.Score>();

		/// <summary>Keeps the score for the signed-in user and reports true; with no user it reports
		/// false, as a guest score without a guest name fails.</summary>
		public static void Add(int value, string text, int tableID = 0, string extraData = "", Action<bool> callback = null)
		{
			var user = Manager.Instance != null ? Manager.Instance.CurrentUser : null;
			if (user != null) Posted.Add(new Objects.Score { Value = value, Text = text, TableID = tableID, UserName = user.Name });
			Debug.Log(user != null ? "Game Jolt: score " + text + " kept for " + user.Name : "Game Jolt: no user signed in, score not kept");
			callback?.Invoke(user != null);
		}
	}
}

namespace GameJolt.UI
{
	/// <summary>The sign-in window: inactive until ShowSignIn opens it.</summary>
	public class SignInWindow : MonoBehaviour
	{
		Action<bool> callback;

		internal void Open(Action<bool> callback)
		{
			this.callback = callback;
			gameObject.SetActive(true);
		}

		/// <summary>Host-facing: the player enters a name; it becomes the signed-in user.</summary>
		public void Submit(string userName)
		{
			API.Manager.Instance.CurrentUser = new API.Objects.User(userName);
			Close(true);
		}

		/// <summary>Host-facing: the player closes the window without signing in.</summary>
		public void Dismiss() => Close(false);

		void Close(bool signedIn)
		{
			gameObject.SetActive(false);
			var handler = callback;
			callback = null;
			handler?.Invoke(signedIn);
		}
	}

	public class Manager : API.Core.MonoSingleton<Manager>
	{
		public SignInWindow signinWindow;

		public void ShowSignIn(Action<bool> callback) => signinWindow.Open(callback);
	}
}
