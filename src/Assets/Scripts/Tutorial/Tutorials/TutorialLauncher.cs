/*
 * Decides when to launch each of five tutorials from per-tutorial counters that game code feeds
 * through UpdateForTut and SetForTut. Each LateUpdate, CheckReqs turns counters into launch flags.
 * Each flagged tutorial is then either launched, by switching to a TutorialState, or, if already
 * done this session or in PlayerInfo, has its counter set to -1 and its flag cleared. The static
 * calls rely on Awake setting the instance and on Start filling the dictionaries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class TutorialLauncher : MonoBehaviour {
  Dictionary<string, int> elemCountForTut;
  Dictionary<string, bool> shouldLaunchTut, tutAlreadyDone;
  string[] tutorials = { 
    "targeting", 
    "medal",
    "multitargeting",
    "grenade",
    "artillery",
  };
  void Awake() {
    instance = this;
  }

  void Start() {
    elemCountForTut = new Dictionary<string, int>();
    shouldLaunchTut = new Dictionary<string, bool>();
    tutAlreadyDone = new Dictionary<string, bool>();
    Reset();
  }

  void LateUpdate() {
    CheckReqs();
    // Keys are copied to a list because the loop writes into the dictionaries while it iterates.
    var keys = new List<string>(shouldLaunchTut.Keys);
    foreach(var id in keys) {
      if(shouldLaunchTut[id]) {
        // check if tut has already been done
        if(!tutAlreadyDone[id] && !PlayerInfo.IsTutorialDone(id)) {
          LaunchTutorial(id);
        } else {
          // With -1 the counter sits below every threshold. Later reports, if accepted by
          // _UpdateForTut, must first bring it back to 0.
          elemCountForTut[id] = -1;
          shouldLaunchTut[id] = false;
        }
      }
    }
  }

  void LaunchTutorial(string tutId) {
    // Outside the GAME state nothing changes, so the flag stays set and the launch is retried next
    // LateUpdate.
    if (StateManager.CurrentState.Type() != StateManager.GAME) {
      return;
    }
    StateManager.ChangeState(new TutorialState(tutId));
    elemCountForTut[tutId] = 0;
    tutAlreadyDone[tutId] = true;
    PlayerInfo.SetTutorialDone(tutId, true);
  }

  void CheckReqs() {
    var keys = elemCountForTut.Keys;
    foreach(var id in keys) {
      bool shouldLaunch = false;
      switch(id) {
        // Multitargeting needs a count of 2; at 1 it stays false. The other ids need 1.
        case "targeting": shouldLaunch = (elemCountForTut[id] >= 1); break;
        case "medal": shouldLaunch = (elemCountForTut[id] >= 1); break;
        case "multitargeting": shouldLaunch = (elemCountForTut[id] >= 2); break;
        case "grenade": shouldLaunch = (elemCountForTut[id] >= 1); break;
        case "artillery": shouldLaunch = (elemCountForTut[id] >= 1); break;
      }
      shouldLaunchTut[id] = shouldLaunch;
    }
  }

  public static void UpdateForTut(string tutId, int val = 1) {
    instance._UpdateForTut(tutId, val);
  }

  public void _UpdateForTut(string tutId, int val) {
    // Reports made while a TutorialState is current are dropped.
    if(StateManager.CurrentState.GetType() == typeof(TutorialState)) { return; }
    // tutId must be one of the five listed ids; any other throws KeyNotFoundException here.
    if(tutAlreadyDone[tutId]) { return; }
    elemCountForTut[tutId] += val;
  }

  public void SetForTut(string tutId, int val) {
    if(StateManager.CurrentState.GetType() == typeof(TutorialState)) { return; }
    // Unlike _UpdateForTut, this does not check tutAlreadyDone.
    elemCountForTut[tutId] = val;
  }

  /// <summary>
  /// Clears session flags and counters only; PlayerInfo's done records are untouched.
  /// </summary>
  public void Reset() {
    for(int i = 0; i < tutorials.Length; ++i) {
      var id = tutorials[i];
      shouldLaunchTut[id] = false;
      tutAlreadyDone[id] = false;
      elemCountForTut[id] = 0;
    }
  }

  static TutorialLauncher instance;
}
