// Stand-in for the Google Play Games plugin (PlayGamesPlatform) behind GooglePlayManager: sign-in,
// achievements and cloud-save slots. No sign-in service is rebuilt: Authenticate signs in the
// local user (UnityEngine.Social.localUser), cloud slots are kept in memory, and the achievements
// screen is not drawn. Answers arrive on a later frame, as the service's do.
using System;
using System.Collections.Generic;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform _instance;

		private Social.LocalUser _signedInUser;
		private readonly Dictionary<int, byte[]> _slots = new Dictionary<int, byte[]>();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new PlayGamesPlatform();
				}
				return _instance;
			}
		}

		/// <summary>
		/// Makes this the game's social platform.
		/// </summary>
		public static PlayGamesPlatform Activate()
		{
			return Instance;
		}

		public void Authenticate(Social.LocalUser user, Action<bool> callback)
		{
			PluginAnswers.Post(() =>
			{
				_signedInUser = user;
				if (callback != null) callback(true);
			});
		}

		public bool IsAuthenticated()
		{
			return _signedInUser != null;
		}

		public string GetUserDisplayName()
		{
			return _signedInUser != null ? _signedInUser.userName : string.Empty;
		}

		public void SignOut()
		{
			_signedInUser = null;
		}

		/// <summary>
		/// There is no achievements screen to show.
		/// </summary>
		public void ShowAchievementsUI()
		{
		}

		/// <summary>
		/// Accepted while signed in; the callback tells whether it was.
		/// </summary>
		public void ReportProgress(string achievementId, double progress, Action<bool> callback)
		{
			bool accepted = IsAuthenticated();
			PluginAnswers.Post(() => { if (callback != null) callback(accepted); });
		}

		/// <summary>
		/// Accepted while signed in; the callback tells whether it was.
		/// </summary>
		public void IncrementAchievement(string achievementId, int steps, Action<bool> callback)
		{
			ReportProgress(achievementId, steps, callback);
		}

		public void UpdateState(int slot, byte[] data, OnStateLoadedListener listener)
		{
			bool saved = IsAuthenticated();
			if (saved)
			{
				_slots[slot] = (byte[])data.Clone();
			}
			PluginAnswers.Post(() => listener.OnStateSaved(saved, slot));
		}

		/// <summary>
		/// Answers the slot's saved bytes, or null for a slot never saved; fails when not signed in.
		/// </summary>
		public void LoadState(int slot, OnStateLoadedListener listener)
		{
			bool loaded = IsAuthenticated();
			byte[] data;
			_slots.TryGetValue(slot, out data);
			byte[] answer = loaded && data != null ? (byte[])data.Clone() : null;
			PluginAnswers.Post(() => listener.OnStateLoaded(loaded, slot, answer));
		}
	}
}
