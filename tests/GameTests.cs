/*
 * Plays the game through its scene, as the console host does. Each test builds a new scene over an
 * empty data folder, sends button messages to the screens and the dialog, steps engine time, and
 * then checks widgets, prefs and the saved file. Saved reads a value back from disk through a new
 * Crypt, so it checks what was written, not what is in memory.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
	Dictionary<string, GameObject> scene;
	Crypt prefs;

	/// <summary>
	/// xUnit runs this constructor before each test. A new temp folder means there is no save file,
	/// and the path must be set before Build because Crypt's Awake reads it; pays is static, so it
	/// is reset here.
	/// </summary>
	public GameTests()
	{
		Application.persistentDataPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
		scene = Scene.Build();
		prefs = Crypt.Instance;
		GoogleIAB.pays = false;
	}

	/// <summary>
	/// Opens the root first if it is closed, as the host's open command does, so the screen gets
	/// OnEnable before the message.
	/// </summary>
	void Press(string name, string button, int index)
	{
		if (!scene[name].active)
		{
			scene[name].SetActiveRecursively(true);
		}
		scene[name].SendMessage(button, index);
	}

	/// <summary>
	/// Sends with no argument; SendMessage does nothing on an inactive object, so the dialog must
	/// be open.
	/// </summary>
	void Answer(string button)
	{
		scene["Dialog"].SendMessage(button);
	}

	/// <summary>
	/// Each step is 0.02 s of engine time.
	/// </summary>
	void Steps(int count)
	{
		while (count-- > 0)
		{
			Engine.FixedStep();
		}
	}

	/// <summary>
	/// Looks only at direct children; a missing name throws NullReferenceException.
	/// </summary>
	T Part<T>(GameObject go, string name = null) where T : Component
	{
		return (name == null ? go : go.transform.FindChild(name).gameObject).GetComponent<T>();
	}

	/// <summary>
	/// Writes a saved slot in memory only, always placed at Desert Ruins.
	/// </summary>
	void Slot(int index, string days, string gamePlus, bool available = false)
	{
		prefs.setPlayerPrefs("SavedGame_" + index, "1");
		prefs.setPlayerPrefs(index + "campaignDuration", days);
		prefs.setPlayerPrefs(index + "place", "Desert Ruins");
		prefs.setPlayerPrefs(index + "gamePlus", gamePlus);
		if (available)
		{
			prefs.setPlayerPrefs(index + "gamePlusAvailable", "1");
		}
	}

	int Saved(string key)
	{
		// The new Crypt's Awake loads the file and makes the new Crypt Crypt.Instance, so game
		// code uses it from then on, while prefs keeps the first one.
		return new GameObject("Reloaded").AddComponent<Crypt>().getPlayerPrefsInt(key);
	}

	[Fact]
	public void LoadScreenListsTheSlots()
	{
		// Slot 0 is day 1; slot 1 is day 3 with gamePlus 2 and game plus available; slot 2 stays
		// empty. An empty slot's label is expected as "Empty", with black times 0.3, which gives
		// alpha 0.3 as well.
		Slot(0, "1", "0");
		Slot(1, "3", "2", true);
		scene["LoadGame"].SetActiveRecursively(true);
		var screen = Part<LoadGameScreen>(scene["LoadGame"]);
		
		Assert.Equal(new[] { "1 day ", "3 days ++", "Empty" }, screen.labels.Select(label => label.text));
		Assert.Equal(new[] { "Desert Ruins", "Desert Ruins", "" }, screen.labelsPlace.Select(label => label.text));
		Assert.Equal(new[] { Color.black, Color.black, Color.black * 0.3f }, screen.labels.Select(label => label.color));
		// Only slot 1 has gamePlusAvailable, and only its button is expected to show.
		Assert.Equal(new[] { false, true, false }, screen.gamePlusBtns.Select(button => button.active));
		Assert.True(screen.lastplayedGameIcon.active);
		// With no LastPlayedGame key, the icon is expected beside slot 0, 0.09 below its label.
		Assert.Equal(screen.labels[0].transform.position.y - 0.09f, screen.lastplayedGameIcon.transform.position.y);
		
		prefs.setPlayerPrefs("LastPlayedGame", "1");
		// Closing and reopening calls OnDisable and then OnEnable again before the icon is
		// checked.
		scene["LoadGame"].SetActiveRecursively(false);
		scene["LoadGame"].SetActiveRecursively(true);
		Assert.False(screen.lastplayedGameIcon.active);
	}

	[Fact]
	public void ChoosingASlotStartsANewGameOrContinuesIt()
	{
		// Slot 2 is empty, and choosing it is expected to start a new game there and close the
		// screen.
		Press("LoadGame", "ChooseButton", 2);
		Assert.False(scene["LoadGame"].active);
		Assert.Equal(1, Saved("2campaignDuration"));
		Assert.Equal("Riverside Village", prefs.getPlayerPrefs("2place"));
		// The file holds only the IV and the ciphertext, so the place name must not appear in it.
		Assert.DoesNotContain("Riverside", File.ReadAllText(Path.Combine(Application.persistentDataPath, "SavedGames.dat")));
		
		// From the Saved call above on, Crypt.Instance is the reloaded store, while Slot still
		// writes to prefs.
		Slot(1, "5", "0");
		Press("LoadGame", "ChooseButton", 1);
		Assert.False(scene["LoadGame"].active);
		Assert.Equal(1, Saved("LastPlayedGame"));
		Assert.Equal(5, prefs.getPlayerPrefsInt("1campaignDuration"));
	}

	[Fact]
	public void NewGameAsksBeforeReplacingASavedSlot()
	{
		Slot(0, "5", "2", true);
		prefs.setPlayerPrefs("0gold", "700");
		// The test expects a Yes to this first question to bring up a second question, titled
		// Replace game, with Yes and No.
		Press("NewGame", "GamePlus", 0);
		Answer("Yes");
		var dialog = Part<Dialog>(scene["Dialog"]);
		Assert.Equal("Replace game", dialog.title.text);
		Assert.True(dialog.yesButton.active && dialog.noButton.active && !dialog.okButton.active);
		
		// No is expected to leave slot 0 as it was and to close the New Game screen.
		Answer("No");
		Assert.False(scene["NewGame"].active);
		Assert.Equal(5, prefs.getPlayerPrefsInt("0campaignDuration"));
		
		// Press reopens the closed screen first; the Yes that follows is expected to reset the
		// slot as CreateNewGame does, which drops 0gold.
		Press("NewGame", "ChooseButton", 0);
		Answer("Yes");
		Assert.False(scene["Dialog"].active || scene["NewGame"].active);
		Assert.Equal(1, prefs.getPlayerPrefsInt("0campaignDuration"));
		Assert.Equal(0, prefs.getPlayerPrefsInt("0gamePlus"));
		Assert.False(prefs.hasKey("0gold"));
	}

	[Fact]
	public void NewGamePlusUpgradesTheSlotOnYesOnly()
	{
		Slot(0, "9", "1", true);
		prefs.setPlayerPrefs("0Quest", "3");
		// A No keeps game plus at 1. A Yes is expected to raise it to 2, reset the place, clear
		// the quest and availability keys, and close the screen.
		Press("LoadGame", "GamePlus", 0);
		Answer("No");
		Assert.Equal(1, prefs.getPlayerPrefsInt("0gamePlus"));
		
		Press("LoadGame", "GamePlus", 0);
		Answer("Yes");
		Assert.Equal(2, Saved("0gamePlus"));
		Assert.Equal("Riverside Village", prefs.getPlayerPrefs("0place"));
		Assert.False(prefs.hasKey("0gamePlusAvailable") || prefs.hasKey("0Quest") || scene["LoadGame"].active);
	}

	[Fact]
	public void GoldPackFailsUnpaidAndAddsGoldWhenPaid()
	{
		// With pays false, the billing call reports "not paid", which is expected as the text of
		// an OK-only alert; the screen closes and no gold is added.
		Press("GetGold", "BuyGoldPack", 2);
		Assert.Equal("not paid", Part<Dialog>(scene["Dialog"]).text.text);
		Assert.True(Part<Dialog>(scene["Dialog"]).okButton.active);
		Assert.False(scene["GetGold"].active || prefs.hasKey("0gold"));
		
		GoogleIAB.pays = true;
		// With bonus 0.1, pack 2 is expected to store 1650 gold for slot 0, which is
		// currentSavedGame by default.
		GameManager.Instance.goldBonusWhenBought = 0.1f;
		Press("GetGold", "BuyGoldPack", 2);
		Assert.Equal(1650, Saved("0gold"));
		// The chat line must be one of the BuyGold lines of the Chat sheet.
		Assert.Contains(Part<UILabel>(scene["Chat"]).text, Language.Get("BuyGold", "Chat").Split('|'));
		Assert.False(scene["GetGold"].active);
	}

	[Fact]
	public void HUDShowsThePlayers()
	{
		var hud = Part<HUD>(scene["HUD"]);
		// Expected: "Lv.2", health 30/40 = 0.75, mana 5/20 = 0.25, the background at (1, 236/255,
		// 91/255) with myTurn set, and LevelUp shown for levelUpNotice.
		GameManager.Instance.players[0] = new Player { level = 2, hp = 30, maxHP = 40, mp = 5, maxMP = 20, experience = 100, experienceTarget = 150, levelUpNotice = true, myTurn = true };
		GameManager.Instance.players[1] = new Player { isDead = true, maxHP = 10, maxMP = 10 };
		Steps(1);
		
		var panel = hud.playersHUD[0];
		Assert.Equal("Lv.2", Part<UILabel>(panel, "Level").text);
		Assert.Equal(0.75f, Part<UISlider>(panel, "Slider-Health").sliderValue);
		Assert.Equal(0.25f, Part<UISlider>(panel, "Slider-Mana").sliderValue);
		Assert.Equal(new Color(1f, 236f / 255f, 91f / 255f), Part<UISprite>(panel, "Background").color);
		Assert.True(Part<Transform>(panel, "LevelUp").gameObject.active);
		// 0.5 equals experience 100 over Helper.ExpToNextLevel(2), which is 200.
		Assert.Equal(0.5f, Part<UISlider>(hud.experiencePlayersHUD[0]).sliderValue);
		Assert.True(Part<Transform>(hud.playersHUD[1], "Dead").gameObject.active);
		// Player 1 is dead, so Dead is expected shown and its health bar hidden; player 2 has no
		// entry, so its panel is expected hidden.
		Assert.False(Part<Transform>(hud.playersHUD[1], "Slider-Health").gameObject.active || hud.playersHUD[2].active);
		
		GameManager.Instance.players[0].experience = 150;
		// After 90 steps (1.8 s) the experience bar is still expected; after 110 steps (2.2 s) it
		// is expected gone.
		Steps(90);
		Assert.True(hud.experiencePlayersHUD[0].active);
		Steps(20);
		Assert.False(hud.experiencePlayersHUD[0].active);
	}

	[Fact]
	public void HUDShowsTheMonstersAndTheBoss()
	{
		var hud = Part<HUD>(scene["HUD"]);
		var monsters = GameManager.Instance.monsters;
		monsters[0] = new Monster { hp = 10, maxHP = 40, hpTarget = 20, myTurn = true };
		monsters[1] = new Monster { hp = 10, maxHP = 10, isElite = true };
		monsters[2] = new Monster { hp = 0, maxHP = 10 };
		monsters[3] = new Monster { hp = 5, maxHP = 5 };
		Steps(1);
		// The monsters have entries, but battleMode is off, so no panel is expected.
		Assert.DoesNotContain(hud.monstersHUD, panel => panel.active);
		
		MasterManager.Instance.battleMode = true;
		Steps(1);
		// Monster 2 has hp 0 and monsters 4 to 7 have no entry; only those panels are expected
		// hidden.
		Assert.Equal(new[] { true, true, false, true, false, false, false, false }, hud.monstersHUD.Select(panel => panel.active));
		// 0.5 is hpTarget 20 over maxHP 40; hp alone would give 0.25.
		Assert.Equal(0.5f, Part<UISlider>(hud.monstersHUD[0], "Slider-HealthCurrent").sliderValue);
		// Monster 0 (myTurn) and monster 1 (elite) are expected on button_money, and monster 3 on
		// the plain button.
		Assert.Equal(new[] { "button_money", "button_money", "button" }, new[] { 0, 1, 3 }.Select(index => Part<UISlicedSprite>(hud.monstersHUD[index]).spriteName));
		
		monsters.Remove(1);
		monsters.Remove(2);
		monsters[0].isElite = true;
		Steps(1);
		// With monster 0 now elite, its own panel is expected hidden and the last panel shown;
		// 0.25 there is its hp 10 over maxHP 40.
		Assert.Equal(new[] { false, false, false, true, false, false, false, true }, hud.monstersHUD.Select(panel => panel.active));
		Assert.Equal(0.25f, Part<UISlider>(hud.monstersHUD[7], "Slider-Health").sliderValue);
	}
}
