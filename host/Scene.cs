/*
 * Builds the game's object tree in code and returns its roots by name. The manager scripts are
 * added first, to one root, so their static Instance fields are set before the screen, HUD, dialog
 * and chat scripts are added. The four screen and dialog roots end switched off with all their
 * children, while Managers, HUD and Chat stay active.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The scene, built in code as the engine would load it: the host and the tests start from it.
public static class Scene
{
	/// <summary>
	/// A null parent makes a root; y is stored per object and is not offset by the parent's
	/// position.
	/// </summary>
	static GameObject Add(string name, GameObject parent, float y = 0f)
	{
		var go = new GameObject(name);
		go.transform.parent = parent?.transform;
		go.transform.position = new Vector3(0f, y, 0f);
		return go;
	}

	static List<GameObject> Row(string name, GameObject parent)
	{
		// Makes three children, name0 to name2, at y 0.5, 0.2 and -0.1, each 0.3 below the one
		// before.
		return Enumerable.Range(0, 3).Select(index => Add(name + index, parent, 0.5f - 0.3f * index)).ToList();
	}

	public static Dictionary<string, GameObject> Build()
	{
		// Empties the engine's script and coroutine lists, so scripts from an earlier Build get no
		// more steps or coroutine resumes.
		Engine.Reset();
		var managers = Add("Managers", null);
		managers.AddComponent<Crypt>();
		managers.AddComponent<GameManager>();
		managers.AddComponent<SaveManager>();
		managers.AddComponent<GameLibrary>();
		managers.AddComponent<MasterManager>();
		
		// The screens and the dialog start closed: they are made inactive before their scripts are added
		var roots = new[] { "LoadGame", "NewGame", "GetGold", "Dialog" }.Select(name => Add(name, null)).ToList();
		roots.ForEach(root => root.active = false);
		foreach (var go in roots.Take(2))
		{
			var screen = go.AddComponent<LoadGameScreen>();
			// Both screens use LoadGameScreen; only NewGame sets isOverride.
			screen.isOverride = go.name == "NewGame";
			screen.labels = Row("Slot", go).Select(slot => slot.AddComponent<UILabel>()).ToList();
			screen.labelsPlace = Row("Place", go).Select(place => place.AddComponent<UILabel>()).ToList();
			screen.gamePlusBtns = Row("GamePlus", go);
			screen.lastplayedGameIcon = Add("LastPlayed", go);
		}
		
		var getGold = roots[2].AddComponent<GetGoldScreen>();
		getGold.buttons = Add("Buttons", roots[2]);
		getGold.loading = Add("Loading", roots[2]);
		
		// The HUD is active, so its Awake and OnEnable run here, before any panel is added to its
		// lists.
		var hud = Add("HUD", null).AddComponent<HUD>();
		for (int index = 0; index < 5; index++)
		{
			var panel = Add("Player" + index, hud.gameObject);
			Add("Background", panel).AddComponent<UISprite>();
			Add("Level", panel).AddComponent<UILabel>();
			Add("Slider-Health", panel).AddComponent<UISlider>();
			Add("Slider-Mana", panel).AddComponent<UISlider>();
			Add("Dead", panel);
			Add("LevelUp", panel);
			hud.playersHUD.Add(panel);
			// Each experience bar is a direct child of the HUD, not of its player panel; index i
			// pairs it with Player i.
			hud.experiencePlayersHUD.Add(Add("Experience" + index, hud.gameObject));
			hud.experiencePlayersHUD[index].AddComponent<UISlider>();
		}
		for (int index = 0; index < 8; index++)
		{
			var panel = Add("Monster" + index, hud.gameObject);
			panel.AddComponent<UISlicedSprite>().spriteName = "button";
			Add("Slider-Health", panel).AddComponent<UISlider>();
			Add("Slider-HealthCurrent", panel).AddComponent<UISlider>();
			hud.monstersHUD.Add(panel);
		}
		
		var dialog = roots[3].AddComponent<Dialog>();
		dialog.title = Add("Title", dialog.gameObject).AddComponent<UILabel>();
		dialog.text = Add("Text", dialog.gameObject).AddComponent<UILabel>();
		dialog.yesButton = Add("Yes", dialog.gameObject);
		dialog.noButton = Add("No", dialog.gameObject);
		dialog.okButton = Add("OK", dialog.gameObject);
		
		var chat = Add("Chat", null).AddComponent<ChatManager>();
		chat.label = chat.gameObject.AddComponent<UILabel>();
		
		// The children were created active under inactive roots. Because active and FixedStep look
		// only at an object's own flag, each child is switched off as well.
		roots.ForEach(root => root.SetActiveRecursively(false));
		roots.AddRange(new[] { managers, hud.gameObject, chat.gameObject });
		// Root names must be distinct, or ToDictionary throws.
		return roots.ToDictionary(root => root.name);
	}
}
