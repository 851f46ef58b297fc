/*
 * Holds a level's settings and its ordered list of days, tracking which day is current and which
 * comes next. Update forwards to the current day, SetDay replays NextDay from a reset, and Reset
 * rewinds every day and the cursor.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Level
{
	public string id;
	public string name;
	public string briefing;
	public string name_pl = string.Empty;
	public string briefing_pl = string.Empty;
	
	public string background;
	public int bunkerLife;
	public List<Vector2> gunPositions = new List<Vector2>();
	public Level backgroundLevel;
	public Dictionary<UnitNameEnum, int> enemies = new Dictionary<UnitNameEnum, int>();
	public List<Day> days = new List<Day>();
	
	public int gun1Dmg;
	public int gun2Dmg;
	public int gun3Dmg;
	public int artilleryDmg;
	
	public int slot1Dmg;
	public int slot2Dmg;
	public int slot3Dmg;
	
	public float gun1Freq;
	public float gun2Freq;
	public float gun3Freq;
	public float artilleryFreq;

	public float slot1Freq;
	public float slot2Freq;
	public float slot3Freq;
	
	public float slot1Radius;
	public float slot2Radius;
	public float slot3Radius;
	
	protected int currentDay;
	protected int nextDay;
	
	public Level()
	{
		
	}
	
	public void AddDay(Day day)
	{
		if(days.Count == 0)
		{
			currentDay = 0;
		}
		else if(days.Count == 1)
		{
			nextDay = 1;
		}
		days.Add(day);
		// Day numbers are one-based: the first day added gets number 1.
		day.number = days.Count;
	}
	
	public bool Update()
	{
		return CurrentDay.Update();
	}
	
	public void SetDay(int day)
	{
		Reset();
		// day is a zero-based index; e.g. SetDay(2) with five days resets to 0 and calls NextDay
		// twice. Zero or negative values stay on day 0, and running out of days stops early.
		while(day > 0 && day > currentDay)
		{
			if(!NextDay())
			{
				break;
			}
		}
	}

	public bool NextDay()
	{
		// nextDay is -999 once the last day is current, which is how the end is detected.
		if(nextDay < currentDay)
		{
			return false;
		}
		currentDay = nextDay;
		if(HasNextDay)
		{
			nextDay = currentDay+1;
		}
		else
		{
			nextDay = -999;
		}
		return true;
	}
	
	public bool HasNextDay {get {return currentDay < days.Count-1;}}
	/// <summary>
	/// DayTime and CurrentWave guard the index, while CurrentDay indexes directly and needs at
	/// least one day.
	/// </summary>
	public float DayTime {get {return (currentDay >= 0 && currentDay < days.Count) ? days[currentDay].DayTime : 0.0f;}}
	public Day CurrentDay {get {return days[currentDay];}}
	public Wave CurrentWave {get {return (currentDay >= 0 && currentDay < days.Count) ? days[currentDay].CurrentWave : null;}}
	
	public void Reset()
	{
		for(int i = 0; i < days.Count; ++i)
		{
			days[i].Reset();
		}
		currentDay = 0;
		if(days.Count > 1)
		{
			nextDay = 1;
		}
		else
		{
			nextDay = -999;
		}
	}
	
	public string Briefing()
	{
		return (TextManager.language == "en") ? briefing : briefing_pl;
	}
	
	public string Name()
	{
		return (TextManager.language == "en") ? name : name_pl;
	}
}
