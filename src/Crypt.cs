/*
 * Holds string prefs in memory and persists them, AES-CBC encrypted, to SavedGames.dat under the
 * persistent data path. Awake loads the file if it exists. The setters change memory only, and
 * SaveLocalFile rewrites the whole file.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

public class Crypt : MonoBehaviour
{
	public static Crypt Instance;

	/// <summary>
	/// A 32-byte SHA-256 digest, so AES runs with a 256-bit key, the same on every run.
	/// </summary>
	static readonly byte[] key = SHA256.HashData(Encoding.UTF8.GetBytes("SavedGames"));
	Dictionary<string, string> prefs = new Dictionary<string, string>();

	string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "SavedGames.dat"); }
	}

	void Awake()
	{
		Instance = this;
		
		if (File.Exists(FilePath))
		{
			var data = File.ReadAllBytes(FilePath);
			
			using (var aes = Aes.Create())
			{
				aes.Key = key;
				
				// File layout: a 16-byte IV, then the ciphertext of "key=value" lines joined by
				// '\n'.
				foreach (var line in Encoding.UTF8.GetString(aes.DecryptCbc(data.Skip(16).ToArray(), data.Take(16).ToArray())).Split('\n', System.StringSplitOptions.RemoveEmptyEntries))
				{
					// Splits at the first '=', so a value may contain '=' but a key may not.
					var separator = line.IndexOf('=');
					prefs[line.Substring(0, separator)] = line.Substring(separator + 1);
				}
			}
		}
	}

	public bool hasKey(string key)
	{
		return prefs.ContainsKey(key);
	}

	public string getPlayerPrefs(string key)
	{
		return hasKey(key) ? prefs[key] : string.Empty;
	}

	public int getPlayerPrefsInt(string key, string defaultValue = "0")
	{
		// A missing key parses defaultValue, so it reads as 0 unless another default is given.
		return int.Parse(hasKey(key) ? prefs[key] : defaultValue);
	}

	public void setPlayerPrefs(string key, string value)
	{
		prefs[key] = value;
	}

	public void deleteKey(string key)
	{
		prefs.Remove(key);
	}

	public void SaveLocalFile()
	{
		var text = string.Join("\n", prefs.Select(pref => pref.Key + "=" + pref.Value));
		
		using (var aes = Aes.Create())
		{
			aes.Key = key;
			Directory.CreateDirectory(Application.persistentDataPath);
			// Aes.Create supplies a random IV, which is written ahead of the ciphertext, so equal
			// prefs give different bytes on each save.
			File.WriteAllBytes(FilePath, aes.IV.Concat(aes.EncryptCbc(Encoding.UTF8.GetBytes(text), aes.IV)).ToArray());
		}
	}
}
