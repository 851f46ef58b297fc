/*
 * Tracks one in-game day as a timeline of waves: AddWave arms a countdown to the second wave, and
 * Update, called each frame, advances the clock and switches waves when the countdown expires.
 */
using UnityEngine;
using System.Collections.Generic;

public class Day
{
	public int number;
	
	public string tip;
	public string intel;
	public string tip_pl = string.Empty;
	public string intel_pl = string.Empty;
	
	public int tipMinRetries;

	protected float dayTime;
	
	public List<Wave> waves = new List<Wave>();
	
	protected int currentWave;
	protected int nextWave;
	protected float nextWaveIn;

	public Day()
	{
		
	}
	
	/// <summary>
	/// Only the first and second additions set state: the first makes wave 0 current, and the
	/// second starts the countdown from its startTime.
	/// </summary>
	public void AddWave(Wave wave)
	{
		if(waves.Count == 0)
		{
			currentWave = 0;
		}
		else if(waves.Count == 1)
		{
			nextWave = 1;
			nextWaveIn = wave.startTime;
		}
		waves.Add(wave);
	}
	
	public bool Update()
	{
		dayTime += Time.deltaTime;
		
		if(nextWaveIn > 0.0f)
		{
			nextWaveIn -= Time.deltaTime;
			if(nextWaveIn <= 0.0f)
			{
				return SwitchToNextWave();
			}
		}
		return false;
	}
	
	protected bool SwitchToNextWave()
	{
		currentWave = nextWave;
		
		if(CurrentWave.IsEndWave)
		{
			return false;
		}
		
		if(HasNextWave)
		{
			nextWave = currentWave+1;
			// Clamping to one frame's deltaTime keeps the countdown positive, so a wave that is
			// already due still switches next frame; e.g. startTime 30 at dayTime 31 gives about
			// 0.016.
			nextWaveIn = Mathf.Max(waves[nextWave].startTime-dayTime, Time.deltaTime);
		}
		else
		{				
			// A negative value stops Update counting down, so the current wave stays.
			nextWaveIn = -999.0f;
		}
		return true;
	}
	
	public bool HasNextWave {get {return currentWave < waves.Count-1;}}
	public Wave CurrentWave {get {return waves[currentWave];}}
	public Wave NextWave {get {return waves[nextWave];}}
	public float DayTime {get {return dayTime;}}
	public float Progress {get {return dayTime/waves[waves.Count-1].startTime;}}
	
	public void Reset()
	{
		dayTime = 0.0f;
		currentWave = 0;
		if(HasNextWave)
		{
			nextWave = 1;
			nextWaveIn = NextWave.startTime;
		}
	}
	
	public string Tip()
	{
		return (TextManager.language == "en") ? tip : tip_pl;
	}
	
	public string Intel()
	{
		return (TextManager.language == "en") ? intel : intel_pl;
	}
}
