// Stand-in for the Google Play Games plug-in (sign-in and leaderboards). Activate does nothing here;
// sign-in and scores go through UnityEngine.Social, where nobody is signed in unless a test's own call signs in.
using UnityEngine;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool DebugLogEnabled;
		public static void Activate() { }
	}
}
