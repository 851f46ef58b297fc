// The host: does Unity's part for a player. It builds the scenes, runs frames at a fixed step, takes commands
// from standard input (tap NAME | tap X Y | drag X1 Y1 X2 Y2 | key NAME | wait S | show | quit) and prints
// scene loads, the game's log and, for show, what is on screen.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		PlayerPrefs.FilePath = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "defense39.prefs");
		Scenes.Start();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line == "" || line.StartsWith("#")) continue;
			if (line == "quit") break;
			try
			{
				string said = Commands.Run(line);
				if (said != "") Console.WriteLine(said);
			}
			catch (Exception e) { Console.WriteLine("error: " + e.Message); }
		}
		PlayerPrefs.Save();
		return 0;
	}
}
