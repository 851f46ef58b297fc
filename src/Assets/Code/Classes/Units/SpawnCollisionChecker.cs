/*
 * Moves one trigger collider to a requested point and gathers every transform that enters it for a
 * little over 0.1 seconds, then switches the collider off to end the check. Targets reports null
 * while a check is still running and the gathered list once it has ended.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawnCollisionChecker : MonoBehaviour {
	public Collider collider;

	private float checkTime = 0f, checkLimit = 0.1f;
	private int current = 0;
	private List<Transform> possibleTargets = new List<Transform>();

	private static SpawnCollisionChecker _instance;

	private void Awake () {
		_instance = this;
	}

	// Use this for initialization
	void Start () {
		collider.enabled = false;
	}
	
	// Update is called once per frame
	void Update () {
		if(collider.enabled) {
			checkTime += Time.deltaTime;
			if(checkTime > checkLimit) {
				GetTargets();
			}
		}
	}

	public void CheckAtPosition(Vector3 pos) {
		transform.position = pos;
		collider.enabled = true;
		checkTime = 0;
		possibleTargets.Clear();
	}

	private void OnTriggerEnter(Collider other) {
		possibleTargets.Add(other.transform);
	}

	private void GetTargets() {
		collider.enabled = false;
	}

	public List<Transform> Targets {
		get {
			// A null result means the check has not ended yet, so callers must ask again on a
			// later frame.
			if(collider.enabled) return null;
			return possibleTargets;
		}
	}
}
