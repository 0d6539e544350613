// A plain stand-in for the platform's games/sign-in service: one local player, boards and achievements kept in memory, screens printed.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps sign-in state, each board's scores sorted highest first and unlocked achievement ids in
/// static memory, printing sign-in changes, scores, unlocks and screens to Runtime.Output; Reset
/// clears all three.
/// </summary>
public static class GamesService
{
	static Dictionary<string, List<KeyValuePair<long, string>>> boards = new Dictionary<string, List<KeyValuePair<long, string>>>();
	static List<string> achievements = new List<string>();

	public static bool IsSignedIn { get; private set; }

	public static void SignIn()
	{
		IsSignedIn = true;
		Runtime.Output.WriteLine("GamesService: signed in");
	}

	public static void SignOut()
	{
		IsSignedIn = false;
		Runtime.Output.WriteLine("GamesService: signed out");
	}

	public static void SubmitScore(string board, long score, string tag)
	{
		List<KeyValuePair<long, string>> entries;
		if (!boards.TryGetValue(board, out entries)) boards[board] = entries = new List<KeyValuePair<long, string>>();
		entries.Add(new KeyValuePair<long, string>(score, tag));
		entries.Sort((a, b) => b.Key.CompareTo(a.Key));
		Runtime.Output.WriteLine("GamesService: score " + score + " (" + tag + ") submitted to " + board);
	}

	public static void UnlockAchievement(string id)
	{
		if (!achievements.Contains(id)) achievements.Add(id);
		Runtime.Output.WriteLine("GamesService: achievement unlocked " + id);
	}

	public static void ShowLeaderboard(string board)
	{
		Runtime.Output.WriteLine("GamesService: leaderboard " + board);
		List<KeyValuePair<long, string>> entries;
		if (!boards.TryGetValue(board, out entries)) return;
		for (int i = 0; i < entries.Count; i++) Runtime.Output.WriteLine("  " + (i + 1) + ". " + entries[i].Key + " (" + entries[i].Value + ")");
	}

	public static void ShowAchievements()
	{
		Runtime.Output.WriteLine("GamesService: achievements");
		foreach (string id in achievements) Runtime.Output.WriteLine("  " + id);
	}

	public static void Reset()
	{
		IsSignedIn = false;
		boards.Clear();
		achievements.Clear();
	}
}
