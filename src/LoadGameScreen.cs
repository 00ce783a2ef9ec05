/*
 * Lists three save slots. The player can continue, start or overwrite a game, or move a finished
 * save up a game-plus level. Slot data comes through Crypt under keys prefixed with the slot
 * number. ignoreInput blocks the buttons while a Helper.Question dialog is open, and
 * currentSelectedGame carries the slot from GamePlus to ConfirmGamePlus.
 */
using UnityEngine;
using System.Collections.Generic;

public class LoadGameScreen : MonoBehaviour
{
	public bool isOverride = false;
	public GameObject lastplayedGameIcon;
	public List<UILabel> labels;
	public List<UILabel> labelsPlace;
	public List<GameObject> gamePlusBtns;

	int currentSelectedGame = -1;
	bool ignoreInput = false;
	
	void OnEnable()
	{
		ignoreInput = false;
		
		for (int index = 0; index < 3; index++)
		{
			if (Crypt.Instance.hasKey("SavedGame_" + index))
			{
				var duration = Crypt.Instance.getPlayerPrefsInt(index + "campaignDuration");
				var placeName = Crypt.Instance.getPlayerPrefs(index + "place");
				var place = GameLibrary.Instance.GetPlaceFromAllCampaigns(placeName).placeName;
				var gamePlus = Crypt.Instance.getPlayerPrefsInt(index + "gamePlus");
				// The label shows days played, singular only for exactly 1, then one plus per
				// game-plus level; 3 days at level 2 gives "3 days ++", and 0 days gives "0 day ".
				labels[index].text = duration + (duration > 1 ? " days" : " day") + " ";
				
				for (int i = 0; i < gamePlus; i++)
				{
					labels[index].text += "+";
				}
				
				labelsPlace[index].text = place;
				labels[index].color = Color.black;
				gamePlusBtns[index].SetActiveRecursively(Crypt.Instance.hasKey(index + "gamePlusAvailable"));
			}
			else
			{
				labels[index].text = Language.Get("LoadGame_Empty", "Interface");
				labelsPlace[index].text = string.Empty;
				labels[index].color = (Color.black * 0.3f);
				gamePlusBtns[index].SetActiveRecursively(false);
			}
			
			if (!isOverride)
			{
				if (index == Crypt.Instance.getPlayerPrefsInt("LastPlayedGame", "0"))
				{
					// Moves the last-played marker 0.09 units below that slot's label, keeping its
					// x and z; the marker is hidden if that slot offers game plus.
					lastplayedGameIcon.transform.position = new Vector3(lastplayedGameIcon.transform.position.x, labels[index].transform.position.y - 0.09f, lastplayedGameIcon.transform.position.z);
					
					if (Crypt.Instance.hasKey(index + "gamePlusAvailable"))
					{
						lastplayedGameIcon.SetActiveRecursively(false);
					}
				}
			}
		}
	}
	
	void ChooseButton(int index)
	{
		if (ignoreInput)
		{
			return;
		}
		
		// The slot is stored before branching, so it already holds this choice when
		// ConfirmOverride runs from the dialog.
		GameManager.Instance.currentSavedGame = index;
		
		if (Crypt.Instance.hasKey("SavedGame_" + index))
		{			
			if (!isOverride)
			{
				SaveManager.Instance.ContinueSavedGame();
				
				Close();
			}
			else
			{
				// The answers call ConfirmOverride or Close, and neither clears this flag, so
				// input stays blocked until OnEnable runs again.
				ignoreInput = true;
				Helper.Question(Language.Get("GameManager_Override_Title", "Interface"), Language.Get("GameManager_Override", "Interface"), 
					gameObject, "ConfirmOverride", "Close");
			}
		}
		else
		{
			GameManager.Instance.CreateNewGame();
			Close();
		}
	}
	
	void ConfirmOverride()
	{
		GameManager.Instance.CreateNewGame();
		Close();
	}
	
	void GamePlus(int index)
	{
		if (ignoreInput)
		{
			return;
		}
		
		currentSelectedGame = index;
		ignoreInput = true;
		
		Helper.Question(Language.Get("GamePlus_Upgrade_Title", "Interface"), Language.Get("GamePlus_Upgrade", "Interface"), 
			gameObject, "ConfirmGamePlus", "CancelGamePlus");
	}
	
	void CancelGamePlus()
	{
		currentSelectedGame = -1;
		ignoreInput = false;
	}
	
	void ConfirmGamePlus()
	{
		if (currentSelectedGame < 0)
		{
			return;
		}
		
		var index = currentSelectedGame;
		
		if (Crypt.Instance.hasKey(index + "gamePlusAvailable"))
		{
			// The upgrade removes the game-plus flag, raises the gamePlus counter, clears quest
			// progress and moves the save back to the first campaign's initial place.
			Crypt.Instance.deleteKey(index + "gamePlusAvailable");
			Crypt.Instance.setPlayerPrefs(index + "gamePlus", (Crypt.Instance.getPlayerPrefsInt(index + "gamePlus") + 1).ToString());
			Crypt.Instance.deleteKey(index + "QuestsCompleted");
			Crypt.Instance.deleteKey(index + "Quest");
			Crypt.Instance.setPlayerPrefs(index + "InitialQuestNotCompleted", "1");
			Crypt.Instance.setPlayerPrefs(index + "place", GameLibrary.Instance.campaigns[0].initialPlace);
			gamePlusBtns[index].SetActiveRecursively(false);
			
			MetricsManager.Instance.SendData("NewGamePlus", Crypt.Instance.getPlayerPrefs(index + "gamePlus"));
		}
		
		// The flag is cleared first because ChooseButton would otherwise return at once; that call
		// then continues the upgraded save, or asks to overwrite it in override mode.
		ignoreInput = false;
		currentSelectedGame = -1;
		
		ChooseButton(index);
	}
	
	void Close()
	{
		gameObject.SetActiveRecursively(false);
	}
}
