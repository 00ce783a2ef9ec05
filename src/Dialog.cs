/*
 * Drives one shared dialog. Show sets the title and text, stores a target and two message names,
 * and opens the dialog with Yes and No when there is a target, or with OK alone when there is
 * none. Yes and No arrive by SendMessage, close the dialog and forward the stored message.
 */
using UnityEngine;

public class Dialog : MonoBehaviour
{
	public static Dialog Instance;

	public UILabel title;
	public UILabel text;
	public GameObject yesButton;
	public GameObject noButton;
	public GameObject okButton;

	GameObject target;
	string yesMessage;
	string noMessage;

	void Awake()
	{
		Instance = this;
	}

	public void Show(string title, string text, GameObject target, string yesMessage, string noMessage)
	{
		this.title.text = title;
		this.text.text = text;
		this.target = target;
		this.yesMessage = yesMessage;
		this.noMessage = noMessage;
		
		gameObject.SetActiveRecursively(true);
		yesButton.SetActiveRecursively(target != null);
		noButton.SetActiveRecursively(target != null);
		okButton.SetActiveRecursively(target == null);
	}

	// The OK button of an alert sends Yes too
	void Yes()
	{
		Answer(yesMessage);
	}

	void No()
	{
		Answer(noMessage);
	}

	void Answer(string message)
	{
		// The dialog closes before the send, so a handler that calls Show again keeps its new
		// dialog open.
		var answered = target;
		
		gameObject.SetActiveRecursively(false);
		
		if (answered != null)
		{
			answered.SendMessage(message);
		}
	}
}
