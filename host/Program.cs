// The console start: plays the engine's part. Loads the menu, then runs each typed command (see Shell) until
// the input ends or the game quits; PlayerPrefs are written at the end, as Unity does when the app quits.
using System;
using UnityEngine;

static class Program
{
	static void Main()
	{
		Runtime.DataFolder = Environment.GetEnvironmentVariable("GAME_DATA") ?? ".";
		Scenes.Register();
		Runtime.LoadScene("MenuScene");
		string line;
		while (!Runtime.QuitRequested && (line = Console.ReadLine()) != null) Console.Write(Shell.Run(line));
		PlayerPrefs.Save();
	}
}
