/*
 * Reads the campaigns from the Campaigns text resource when Awake runs, and finds a place by name
 * across all of them.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class Place
{
	public string placeName;
}

public class Campaign
{
	public string initialPlace;
	public List<Place> places = new List<Place>();
}

public class GameLibrary : MonoBehaviour
{
	public static GameLibrary Instance;

	public List<Campaign> campaigns = new List<Campaign>();

	void Awake()
	{
		Instance = this;
		
		// One campaign a line: its places, separated by commas, the first one where the campaign starts
		foreach (var line in Resources.Load("Campaigns").text.Split('\n').Where(line => line.Trim() != string.Empty))
		{
			var names = line.Split(',').Select(name => name.Trim()).ToList();
			// For example, "Riverside Village, Desert Ruins" gives initialPlace "Riverside
			// Village" and both names as places, the start included.
			campaigns.Add(new Campaign { initialPlace = names[0], places = names.Select(name => new Place { placeName = name }).ToList() });
		}
	}

	public Place GetPlaceFromAllCampaigns(string placeName)
	{
		// Returns the first match in campaign order, or null when no campaign has that place.
		return campaigns.SelectMany(campaign => campaign.places).FirstOrDefault(place => place.placeName == placeName);
	}
}
