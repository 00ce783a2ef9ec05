/*
 * Redraws the battle HUD on each physics tick from GameManager state: five player panels and eight
 * monster panels. Start caches each panel's child widgets in lists that line up with the public
 * panel lists. Each slot number therefore indexes both the caches and GameManager's players and
 * monsters dictionaries. FixedUpdate shows or hides panels by slot occupancy and sets health, mana
 * and experience sliders. It also tints backgrounds and sprites for death, turn and elite status.
 * Monster panel 7 is a separate boss panel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class HUD : MonoBehaviour
{
	public List<GameObject> playersHUD = new List<GameObject>();
	List<UISprite> playersBg = new List<UISprite>();
	List<UILabel> playersLevel = new List<UILabel>();
	List<UISlider> playersHealth = new List<UISlider>();
	List<UISlider> playersMana = new List<UISlider>();
	List<GameObject> playersDead = new List<GameObject>();
	List<GameObject> playersLevelUp = new List<GameObject>();
	
	public List<GameObject> experiencePlayersHUD = new List<GameObject>();
	List<UISlider> experienceBars = new List<UISlider>();
	
	public List<GameObject> monstersHUD = new List<GameObject>();
	List<UISlider> monstersHealth = new List<UISlider>();
	List<UISlider> monstersHealthCurrent = new List<UISlider>();

	/// <summary>
	/// Widgets are found by fixed child names; the i-th entry of each cache belongs to the i-th
	/// panel in the matching inspector list.
	/// </summary>
	void Start()
	{
		playersLevel = new List<UILabel>();
		playersHealth = new List<UISlider>();
		playersMana = new List<UISlider>();
		playersBg = new List<UISprite>();
		playersDead = new List<GameObject>();
		playersLevelUp = new List<GameObject>();
		
		foreach (var member in playersHUD)
		{
			playersBg.Add(member.transform.FindChild("Background").GetComponent<UISprite>());
			playersLevel.Add(member.GetComponentInChildren<UILabel>());
			playersHealth.Add(member.transform.FindChild("Slider-Health").GetComponent<UISlider>());
			playersMana.Add(member.transform.FindChild("Slider-Mana").GetComponent<UISlider>());
			playersDead.Add(member.transform.FindChild("Dead").gameObject);
			playersLevelUp.Add(member.transform.FindChild("LevelUp").gameObject);
		}
		
		experienceBars = new List<UISlider>();
		foreach (var member in experiencePlayersHUD)
		{
			experienceBars.Add(member.GetComponentInChildren<UISlider>());
			
			// Experience panels start hidden and appear only while a player's experience differs
			// from its target.
			member.SetActiveRecursively(false);
		}
		
		monstersHealth = new List<UISlider>();
		monstersHealthCurrent = new List<UISlider>();
		foreach (var member in monstersHUD)
		{
			monstersHealth.Add(member.transform.FindChild("Slider-Health").GetComponent<UISlider>());
			monstersHealthCurrent.Add(member.transform.FindChild("Slider-HealthCurrent").GetComponent<UISlider>());
		}
	}
	
	void FixedUpdate()
	{
		// Update players information
		for (int index = 0; index < 5; index++)
		{
			// Player slots 0 to 4 are read every tick, so playersHUD and its caches need at least
			// five entries; an empty slot just hides its panel.
			if (GameManager.Instance.players.ContainsKey(index))
			{
				// Activate each player HUD
				if (!playersHUD[index].active)
				{
					playersHUD[index].SetActiveRecursively(true);
				}
				
				// The health-bar check also lets this branch run when the Dead marker is already
				// on but the HP bars still show, as after a deathMark while alive; the background
				// is greyed to 0.7.
				if ((GameManager.Instance.players[index].isDead) && ((!playersDead[index].active) || (playersHealth[index].gameObject.active)))
				{
					// Hide HP and enable DEAD message
					playersDead[index].SetActiveRecursively(true);
					playersHealth[index].gameObject.SetActiveRecursively(false);
					playersMana[index].gameObject.SetActiveRecursively(false);
					playersLevelUp[index].SetActiveRecursively(false);
					playersBg[index].color = new Color(0.7f, 0.7f, 0.7f);
				}
				else if ((!GameManager.Instance.players[index].isDead) && playersDead[index].active)
				{
					// Show HP and disable DEAD message
					playersDead[index].SetActiveRecursively(false);
					playersHealth[index].gameObject.SetActiveRecursively(true);
					playersMana[index].gameObject.SetActiveRecursively(true);
					playersBg[index].color = new Color(1f, 1f, 1f);
				}
								
				// For a living player with deathMark, the branch above hides the marker and this
				// line turns it back on in the same tick, so it stays visible beside the HP bars.
				if ((GameManager.Instance.players[index].deathMark) && (!playersDead[index].active))
				{
					playersDead[index].SetActiveRecursively(true);
				}
				
				playersLevel[index].text = "Lv." + GameManager.Instance.players[index].level;
				
				if (!GameManager.Instance.players[index].isDead)
				{					
					if ((GameManager.Instance.players[index].levelUpNotice) && (!playersLevelUp[index].active))
					{
						playersLevelUp[index].SetActiveRecursively(true);
					}
					else if ((!GameManager.Instance.players[index].levelUpNotice) && (playersLevelUp[index].active))
					{
						playersLevelUp[index].SetActiveRecursively(false);
					}
					
					if (GameManager.Instance.players[index].myTurn)
					{
						// The player whose turn it is gets a yellow background (255, 236, 91 on a
						// 0–255 scale); the others get white.
						playersBg[index].color = new Color(1f, 236f/255f, 91f/255f);
					}
					else
					{
						playersBg[index].color = new Color(1f, 1f, 1f);
					}
					
					// Bars show fractions of the maximum; 45 hp of 60 sets the slider to 0.75.
					playersHealth[index].sliderValue = (float)GameManager.Instance.players[index].hp / (float)GameManager.Instance.players[index].maxHP;
					playersHealth[index].ForceUpdate();
					
					playersMana[index].sliderValue = (float)GameManager.Instance.players[index].mp / (float)GameManager.Instance.players[index].maxMP;
					playersMana[index].ForceUpdate();
					
					if (GameManager.Instance.players[index].experience != GameManager.Instance.players[index].experienceTarget)
					{
						if (!experiencePlayersHUD[index].active)
						{
							experiencePlayersHUD[index].SetActiveRecursively(true);
						}
						
						// Fill is experience over the amount needed at the current level, capped
						// at 1; 150 of 200 gives 0.75, and 250 of 200 stays full.
						experienceBars[index].sliderValue = Mathf.Min((float)GameManager.Instance.players[index].experience / (float)Helper.ExpToNextLevel(GameManager.Instance.players[index].level), 1f);
					}
					else if (experiencePlayersHUD[index].active)
					{
						// Once experience matches its target, the coroutine hides every experience
						// panel after two seconds, not only this player's. It is started again on
						// each tick while the panel stays active.
						StartCoroutine(DeactivateExperienceBars());
					}
				}
			}
			else if (playersHUD[index].active)
			{
				playersHUD[index].SetActiveRecursively(false);
			}
		}
		
		// Update monsters
		if (!MasterManager.Instance.battleMode)
		{
			monstersHUD.ForEach(go => go.SetActiveRecursively(false));
		}
		else if (MasterManager.Instance.battleMode)
		{
			// If there's a boss, it's the first monster
			if ((GameManager.Instance.monsters.ContainsKey(0)) &&
				(GameManager.Instance.monsters[0].isElite) &&
				(!GameManager.Instance.monsters.ContainsKey(1)) &&
				(!GameManager.Instance.monsters.ContainsKey(2)))
			{
				// Boss layout applies when monster 0 is elite and slots 1 and 2 are empty: panels
				// 0 to 6 are cleared, and monster 0 is drawn on panel 7.
				for (int index = 0; index < 7; index++)
				{
					if (monstersHUD[index].active)
					{
						monstersHUD[index].SetActiveRecursively(false);
					}
				}

				if ((!GameManager.Instance.monsters[0].isDead) && (!monstersHUD[7].active))
				{
					monstersHUD[7].SetActiveRecursively(true);
				}
				else if ((GameManager.Instance.monsters[0].hp <= 0) && (monstersHUD[7].active))
				{
					monstersHUD[7].SetActiveRecursively(false);
				}

				// Each monster has two bars: Slider-Health follows hp and Slider-HealthCurrent
				// follows hpTarget, both divided by maxHP.
				monstersHealth[7].sliderValue = (float)GameManager.Instance.monsters[0].hp / (float)GameManager.Instance.monsters[0].maxHP;
				monstersHealth[7].ForceUpdate();
				
				monstersHealthCurrent[7].sliderValue = (float)GameManager.Instance.monsters[0].hpTarget / (float)GameManager.Instance.monsters[0].maxHP;
				monstersHealthCurrent[7].ForceUpdate();

				// Update the remaining monsters
				for (int index = 3; index < 7; index++)
				{
					// Slots 3 to 6 can still hold other monsters beside the boss and use their own
					// panels.
					if (GameManager.Instance.monsters.ContainsKey(index))
					{
						if (GameManager.Instance.monsters[index].hp <= 0)
						{
							monstersHUD[index].SetActiveRecursively(false);
						}
						else
						{
							if (!monstersHUD[index].active)
							{
								monstersHUD[index].SetActiveRecursively(true);
								// The sprite is picked only when the panel turns on: button_money
								// for elite monsters, button for the rest.
								monstersHUD[index].GetComponentInChildren<UISlicedSprite>().spriteName = GameManager.Instance.monsters[index].isElite ? "button_money" : "button";
							}
							
							monstersHealth[index].sliderValue = (float)GameManager.Instance.monsters[index].hp / (float)GameManager.Instance.monsters[index].maxHP;
							monstersHealth[index].ForceUpdate();
							
							monstersHealthCurrent[index].sliderValue = (float)GameManager.Instance.monsters[index].hpTarget / (float)GameManager.Instance.monsters[index].maxHP;
							monstersHealthCurrent[index].ForceUpdate();
						}
					}
					else
					{
						monstersHUD[index].SetActiveRecursively(false);
					}
				}
			}
			else
			{
				// Update monsters
				for (int index = 0; index < 7; index++)
				{
					if (GameManager.Instance.monsters.ContainsKey(index))
					{
						if (GameManager.Instance.monsters[index].hp <= 0)
						{
							monstersHUD[index].SetActiveRecursively(false);
						}
						else
						{
							if (!monstersHUD[index].active)
							{
								monstersHUD[index].SetActiveRecursively(true);
								monstersHUD[index].GetComponentInChildren<UISlicedSprite>().spriteName = GameManager.Instance.monsters[index].isElite ? "button_money" : "button";
							}

							monstersHealth[index].sliderValue = (float)GameManager.Instance.monsters[index].hp / (float)GameManager.Instance.monsters[index].maxHP;
							monstersHealth[index].ForceUpdate();
							
							monstersHealthCurrent[index].sliderValue = (float)GameManager.Instance.monsters[index].hpTarget / (float)GameManager.Instance.monsters[index].maxHP;
							monstersHealthCurrent[index].ForceUpdate();
						}
					}
					else
					{
						monstersHUD[index].SetActiveRecursively(false);
					}
				}
				
				// Without a boss, panel 7 is hidden so it does not remain beside the regular
				// panels.
				if (monstersHUD[7].active)
				{
					monstersHUD[7].SetActiveRecursively(false);
				}
			}
			
			for (int index = 0; index < 7; index++)
			{
				if (GameManager.Instance.monsters.ContainsKey(index))
				{
					// Non-elite monsters switch to button_money on their own turn and back to
					// button otherwise; elite ones keep the sprite set on activation.
					if ((!GameManager.Instance.monsters[index].isElite) && (monstersHUD[index].active))
					{
						monstersHUD[index].GetComponentInChildren<UISlicedSprite>().spriteName = GameManager.Instance.monsters[index].myTurn ? "button_money" : "button";
					}
				}
			}
		}
	}
	
	IEnumerator DeactivateExperienceBars()
	{
		yield return new WaitForSeconds(2f);
		
		foreach (var go in experiencePlayersHUD)
		{
			go.SetActiveRecursively(false);
		}
	}
}
