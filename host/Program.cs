/*
 * Reads standard input until it ends and turns each line's words into one command on the scene's
 * roots: open or close, send a message, advance engine steps, set a pref, fill the player or
 * monster tables, switch battle mode, or print active objects as an indented tree. An exception
 * from any command is printed as its message, and reading goes on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The console host plays the engine's part: it builds the scene, then runs one command a line (see README).
public static class Program
{
	/// <summary>
	/// Roots by name, as Scene.Build returns them; commands can reach only these.
	/// </summary>
	static Dictionary<string, GameObject> objects;

	static GameObject Find(string name)
	{
		return objects.TryGetValue(name, out var go) ? go : throw new Exception("no object " + name);
	}

	/// <summary>
	/// Handles "player|monster &lt;index&gt; &lt;field&gt; &lt;value&gt;": it creates the entry if
	/// absent, then sets the public field by reflection from the text, so "player 0 hp 30" sets
	/// players[0].hp to 30 and "true" fills a bool field.
	/// </summary>
	static void Set<T>(Dictionary<int, T> entries, string[] words) where T : new()
	{
		var index = int.Parse(words[1]);
		if (!entries.ContainsKey(index))
		{
			entries[index] = new T();
		}
		var field = typeof(T).GetField(words[2]) ?? throw new Exception("no field " + words[2]);
		field.SetValue(entries[index], Convert.ChangeType(words[3], field.FieldType));
	}

	static void Show(Transform transform, string indent)
	{
		var go = transform.gameObject;
		// An inactive object hides its whole subtree, because the return comes before the children
		// are visited.
		if (!go.active)
		{
			return;
		}
		var line = indent + go.name;
		var label = go.GetComponent<UILabel>();
		var sprite = go.GetComponent<UISprite>();
		var slider = go.GetComponent<UISlider>();
		line += label != null ? " \"" + label.text + "\" " + label.color : "";
		line += sprite != null ? " " + sprite.spriteName + " " + sprite.color : "";
		line += slider != null ? " " + slider.sliderValue.ToString("F2") : "";
		// Only a nonzero y is printed; Slot1, for example, adds " at (0.00, 0.20, 0.00)".
		line += transform.position.y != 0f ? " at " + transform.position : "";
		Console.WriteLine(line);
		foreach (Transform child in transform)
		{
			Show(child, indent + "  ");
		}
	}

	public static void Main(string[] args)
	{
		if (args.Length > 0)
		{
			// This must come before Scene.Build, because Crypt's Awake reads the save file from
			// this path while the scene is built.
			Application.persistentDataPath = args[0];
		}
		objects = Scene.Build();
		
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			try
			{
				switch (words.Length > 0 ? words[0] : "")
				{
					case "":
						break;
					case "open":
					case "close":
						Find(words[1]).SetActiveRecursively(words[0] == "open");
						break;
					case "send":
						// Without a fourth word, null is sent as the argument.
						Find(words[1]).SendMessage(words[2], words.Length > 3 ? int.Parse(words[3]) : null);
						break;
					case "step":
						for (int step = words.Length > 1 ? int.Parse(words[1]) : 1; step > 0; step--)
						{
							Engine.FixedStep();
						}
						break;
					case "pref":
						// Changes memory only; the file is written when game code calls
						// SaveLocalFile.
						Crypt.Instance.setPlayerPrefs(words[1], words[2]);
						break;
					case "player":
						Set(GameManager.Instance.players, words);
						break;
					case "monster":
						Set(GameManager.Instance.monsters, words);
						break;
					case "battle":
						MasterManager.Instance.battleMode = words[1] == "on";
						break;
					case "show":
						foreach (var go in words.Length > 1 ? new[] { Find(words[1]) } : objects.Values.ToArray())
						{
							Show(go.transform, "");
						}
						break;
					default:
						Console.WriteLine("unknown command " + words[0]);
						break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine(e.Message);
			}
		}
	}
}
