/*
 * Keeps one persistent instance that holds the texts of the chosen language. They are read from
 * the Resources asset Texts/texts.<language> as key=>value lines into a dictionary. The language
 * comes from PlayerPrefs and defaults to en. SetLanguage stores a new language and reloads, and
 * Get looks keys up through the static instance.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class TextManager : MonoBehaviour
{
	static private TextManager instance = null;
	static public string language;
	
	private Dictionary<string, string> data;
	
	private string PL = "pl";
	private string EN = "en";
	
	void Awake()
	{
		if (instance)
		{
			Destroy(this.gameObject);
			return;
		}
		instance = this;
 		DontDestroyOnLoad(this);
		
		string playerPrefLanguage = PlayerPrefs.GetString("Language");
		if (string.IsNullOrEmpty(playerPrefLanguage)) {
			language = EN;
		} else {
			language = playerPrefLanguage;
		}
		
		LoadTexts();
	}
	
	private void LoadTexts()
	{
		string[] splitPattern = new string[]{"=>"};

		TextAsset data = (TextAsset)Resources.Load("Texts/texts." + language);


		string fileContent = data.text;
		
		string[] splittedTexts = fileContent.Split('\n');
		
		this.data = new Dictionary<string, string>();
		
		foreach (string fileLine in splittedTexts) {
			if (string.IsNullOrEmpty(fileLine) 
				|| string.IsNullOrEmpty(fileLine.Trim())
				|| fileLine.Trim().StartsWith("//")) continue;
			
			// Splits on every =>. For example, "title=>Hello" stores the key "title" with the
			// value "Hello", and any spaces around the arrow stay in the key and the value.
			string[] keyValue = fileLine.Split(splitPattern, StringSplitOptions.None);
			
			this.data[keyValue[0]] = keyValue[1];
		}
	}
	
	public static bool UsingPolish()
	{
		return language == instance.PL ? true : false;
	}
	
	public static string Get(string tag)
	{
		// Null or blank tags are returned unchanged instead of being looked up.
		if (tag == null || string.IsNullOrEmpty(tag.Trim())) {
			return tag;
		}
		if (!instance.data.ContainsKey(tag)) {
			Debug.LogError("No key named '" + tag + "'!");
			return string.Empty;
		}
		return instance.data[tag];
	}
	
	public static bool HasKey(string tag)
	{
		return instance.data.ContainsKey(tag);
	}

	public static void SetLanguage(string lang)
	{
		if (lang.ToLower() == language)
			return;
		
		language = lang.ToLower();
		PlayerPrefs.SetString("Language", lang.ToLower());
		instance.LoadTexts();
	}
}
