/*
 * Wraps Unity's Social API for leaderboards. Opening a leaderboard view signs the local user in
 * first when needed and shows the view only if sign-in succeeds. A score is reported only when the
 * user is already signed in; otherwise it is dropped.
 */
using UnityEngine;
using System;
using GooglePlayGames;

public class SocialStatisticManager
{
	static SocialStatisticManager sharedManager;
	public static SocialStatisticManager SharedManager
	{
		get
		{
			if (sharedManager == null)
			{
				sharedManager = new SocialStatisticManager ();
			}
			return sharedManager;
		}
	}

	public void auth(Action<bool> callback = null) {
		Social.localUser.Authenticate ((bool res) => {
			if (callback != null) {
				callback (res);
			}
		});
	}

	public void showLeaderboards() {
		if (!Social.localUser.authenticated) {
			this.auth((bool res) => {
				if (res) {
					Social.ShowLeaderboardUI();		
				}			
			});
		}
		else {
			Social.ShowLeaderboardUI ();		
		}
	}

	public void showLeaderboard(string tableId) {

		Action callback = () => {
			// A single table is opened through PlayGamesPlatform rather than the generic Social
			// UI.
			PlayGamesPlatform.Instance.ShowLeaderboardUI (tableId);  
		};

		if (!Social.localUser.authenticated) {
			this.auth((bool res) => {
				if (res) {
					callback();	
				}			
			});
		}
		else {
			callback ();
		}
	}

	public void reportScore(int count, string tableId) {
		if (Social.localUser.authenticated) {
			// The outcome is only logged.
			Social.ReportScore(count, tableId, (res) => {
				if (res) {
					Debug.Log("report success");
				}
				else {
					Debug.Log("report fail");
				}
			});
		}
	}
}
