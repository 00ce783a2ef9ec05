// Stand-in for the localization package: a sheet is Resources/Languages/<sheet>.txt, plain key=value lines.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Language
{
	static Dictionary<string, Dictionary<string, string>> sheets = new Dictionary<string, Dictionary<string, string>>();

	public static string Get(string key, string sheet)
	{
		if (!sheets.ContainsKey(sheet))
		{
			sheets[sheet] = Resources.Load("Languages/" + sheet).text.Split('\n').Where(line => line.Contains('='))
				.ToDictionary(line => line.Substring(0, line.IndexOf('=')), line => line.Substring(line.IndexOf('=') + 1).Trim());
		}
		return sheets[sheet].TryGetValue(key, out var text) ? text : key;
	}
}
