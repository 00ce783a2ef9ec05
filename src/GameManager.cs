/*
 * Holds the player and monster tables by index, plus the saved-game state. Each per-slot prefs key
 * is the slot number followed by a name, so slot 2's gold is "2gold".
 */
using UnityEngine;
using System.Collections.Generic;

public class Player
{
	public int level = 1, hp, maxHP, mp, maxMP, experience, experienceTarget;
	public bool isDead, deathMark, levelUpNotice, myTurn;
}

public class Monster
{
	public int hp, maxHP, hpTarget;
	public bool isDead, isElite, myTurn;
}

public class GameManager : MonoBehaviour
{
	public static GameManager Instance;

	public Dictionary<int, Player> players = new Dictionary<int, Player>();
	public Dictionary<int, Monster> monsters = new Dictionary<int, Monster>();
	public float goldBonusWhenBought = 0f;
	public int currentSavedGame = 0;

	void Awake()
	{
		Instance = this;
	}

	public void GainGold(int amount)
	{
		// Missing gold reads as 0, so a first gain of 1500 stores "1500"; the file is not written
		// here.
		Crypt.Instance.setPlayerPrefs(currentSavedGame + "gold", (Crypt.Instance.getPlayerPrefsInt(currentSavedGame + "gold") + amount).ToString());
	}

	/// <summary>
	/// Resets slot currentSavedGame to day 1, no game plus and the first campaign's start place,
	/// removes its progress keys, marks it last played, clears both tables and saves the file; at
	/// least one campaign must exist.
	/// </summary>
	public void CreateNewGame()
	{
		var index = currentSavedGame;
		
		Crypt.Instance.setPlayerPrefs("SavedGame_" + index, "1");
		Crypt.Instance.setPlayerPrefs(index + "campaignDuration", "1");
		Crypt.Instance.setPlayerPrefs(index + "place", GameLibrary.Instance.campaigns[0].initialPlace);
		Crypt.Instance.setPlayerPrefs(index + "gamePlus", "0");
		
		foreach (var key in new[] { "gamePlusAvailable", "QuestsCompleted", "Quest", "gold" })
		{
			Crypt.Instance.deleteKey(index + key);
		}
		
		Crypt.Instance.setPlayerPrefs("LastPlayedGame", index.ToString());
		players.Clear();
		monsters.Clear();
		Crypt.Instance.SaveLocalFile();
	}
}
