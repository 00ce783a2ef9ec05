/*
 * With probability chance, sets the label to a line picked at random from the '|'-separated text
 * that the Chat sheet holds under the category's name.
 */
using UnityEngine;

public enum ChatCategory
{
	BuyGold
}

public class ChatManager : MonoBehaviour
{
	public static ChatManager Instance;

	public UILabel label;

	void Awake()
	{
		Instance = this;
	}

	public void RandomChat(ChatCategory category, float chance)
	{
		if (Random.value < chance)
		{
			var lines = Language.Get(category.ToString(), "Chat").Split('|');
			label.text = lines[Random.Range(0, lines.Length)];
		}
	}
}
