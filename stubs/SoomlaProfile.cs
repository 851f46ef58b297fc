// Stand-in for the Soomla Profile plug-in (Facebook and Twitter sharing). Nobody is logged in here, so a post fails,
// unless a test's own call logs a provider in; then a post succeeds and the finished event fires.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Profile
{
	public sealed class Provider
	{
		public static readonly Provider FACEBOOK = new Provider(0, "facebook"), TWITTER = new Provider(5, "twitter");
		readonly int id;
		readonly string label;
		Provider(int id, string label) { this.id = id; this.label = label; }
		public int toInt() { return id; }
		public override string ToString() { return label; }
	}

	public static class ProfileEvents
	{
		public static event Action<Provider, string> OnSocialActionFinished;
		internal static void Finished(Provider p, string payload) { if (OnSocialActionFinished != null) OnSocialActionFinished(p, payload); }
	}

	public static class SoomlaProfile
	{
		static readonly HashSet<Provider> loggedIn = new HashSet<Provider>();

		public static void UpdateStatus(Provider provider, string status, string payload = "")
		{
			if (!loggedIn.Contains(provider)) { Debug.Log("[" + provider + "] not logged in: nothing posted"); return; }
			Debug.Log("[" + provider + "] posted: " + status);
			ProfileEvents.Finished(provider, payload);
		}

		// ---------- test-facing ----------
		public static void LogInForTest(Provider provider, bool value = true) { if (value) loggedIn.Add(provider); else loggedIn.Remove(provider); }
	}
}
