/*
 * Opens the shared dialog as an OK-only alert or as a Yes/No question; ExpToNextLevel(3) gives
 * 300.
 */
using UnityEngine;

public static class Helper
{
	public static void Alert(string title, string text)
	{
		Dialog.Instance.Show(title, text, null, null, null);
	}

	public static void Question(string title, string text, GameObject target, string yesMessage, string noMessage)
	{
		Dialog.Instance.Show(title, text, target, yesMessage, noMessage);
	}

	public static int ExpToNextLevel(int level)
	{
		return level * 100;
	}
}
