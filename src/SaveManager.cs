/*
 * Marks the current slot as the last played and writes all prefs to the save file.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
	public static SaveManager Instance;

	void Awake()
	{
		Instance = this;
	}

	public void ContinueSavedGame()
	{
		Crypt.Instance.setPlayerPrefs("LastPlayedGame", GameManager.Instance.currentSavedGame.ToString());
		Crypt.Instance.SaveLocalFile();
	}
}
