// Stand-in for the rewarded-video ad network. No ad is ever available here, unless a test's own call provides one;
// then Show plays it at once and reports it watched to the callback.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AdNetwork
{
	static readonly HashSet<string> ready = new HashSet<string>();

	public static bool IsReady(string zone) { return ready.Contains(zone); }

	public static void Show(string zone, Action<bool> finished)
	{
		bool played = ready.Remove(zone);
		Debug.Log(played ? "[ad] " + zone + " played" : "[ad] no ad available in " + zone);
		finished(played);
	}

	// ---------- test-facing ----------
	public static void ProvideForTest(string zone, bool value = true) { if (value) ready.Add(zone); else ready.Remove(zone); }
}
