// A stand-in for the platform's cloud saved-games storage: one slot kept in Runtime.DataFolder/CloudSave.txt across runs.
using System;
using System.IO;
using UnityEngine;

public static class CloudStorage
{
	static string FilePath { get { return Path.Combine(Runtime.DataFolder, "CloudSave.txt"); } }

	public static void Save(string data, Action<bool> done)
	{
		Directory.CreateDirectory(Runtime.DataFolder);
		File.WriteAllText(FilePath, data);
		Runtime.Output.WriteLine("CloudStorage: saved");
		done(true);
	}

	public static void Load(Action<string> done)
	{
		string data = File.Exists(FilePath) ? File.ReadAllText(FilePath) : null;
		Runtime.Output.WriteLine(data == null ? "CloudStorage: nothing saved" : "CloudStorage: loaded");
		done(data);
	}
}
