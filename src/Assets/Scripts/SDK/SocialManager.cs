/*
 * Keeps one instance that activates the Play Games platform and starts authentication at Start.
 * Score reports and the leaderboard screen depend on that authentication. A leaderboard request
 * made before sign-in sets a flag and starts another attempt; ProcessAuthentication shows the
 * leaderboard if that attempt succeeds and clears the flag either way.
 */
using UnityEngine;
using System;
using GooglePlayGames;

public class SocialManager : MonoBehaviour
{ 	
	protected static SocialManager instance;
	protected bool authenticated;
	protected bool shouldShowLeaderboards;
	
	public static string GPSERVICES_URL = "market://details?id=com.google.android.gms";
	
	void Awake()
	{
		// A later duplicate destroys its whole GameObject, so the static instance stays the first
		// one.
		if (instance != null && instance != this) {
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
	}
	
	void Start()
	{
		PlayGamesPlatform.DebugLogEnabled = true;
    	PlayGamesPlatform.Activate();
		
		AuthenticateSilent();
	}
	
	public void AuthenticateSilent()
	{
		Authenticate(true);
	}
	
	public void Authenticate(bool silent = false)
	{
		try {
			Social.localUser.Authenticate((bool success) => {
		        ProcessAuthentication(success);
		    });
		} catch (Exception e) {
			Debug.Log("Failed to authenticate Social: " + e.Message);
		}

	}
	
	public void ProcessAuthentication(bool success)
	{
	    authenticated = success;
		if (shouldShowLeaderboards && success) {
			ShowLeaderboardUI();
		}
		shouldShowLeaderboards = false;
	}
	
	public static void ReportScore(int score, string leaderboardId)
	{
		// Without authentication the score is dropped, not queued.
		if (!instance.authenticated) {
			return;
		}
		
		Social.ReportScore(score, 
			leaderboardId, (bool success) => {
		});
	}
	
	public static void ShowLeaderboardUI()
	{
		if (!instance.authenticated) {
			// A request is already waiting for sign-in, so repeated calls start no second attempt.
			if (instance.shouldShowLeaderboards) return;
			instance.shouldShowLeaderboards = true;
			instance.Authenticate();
			return;
		}
		
		Social.ShowLeaderboardUI();
		MainMenuButtonChecker.Locked = false;
	}
}
