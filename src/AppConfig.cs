using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using SimpleJSON;
using UnityEngine;

/// <summary>
/// A class with static members to hold a global copy of the app configuration data so that we don't
/// have to load multiple copies and handle updates between them.
/// </summary>
/// <remarks>
/// This uses static members instead of a singleton because Singletons have indeterminate
/// initialization order which would require initialization guards all over the place.
/// We don't have that problem with static members because these values should not be read
/// until after initialization is complete.
/// </remarks>
public class AppConfig : IEnumerable, IEnumerable<KeyValuePair<string, object>>
{
	// Internal storage of our config data
	private static Config cfg;

	// Get an enumerator - required because both IEnumerable and
	// IEnumerable<KeyValuePair<string, object>> declare GetEnumerator()
	IEnumerator IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}

	/// <summary>
	/// Initializes the AppConfig, setting all config values to a starting state.
	/// </summary>
	public static void Initialize(string localConfigPath)
	{
		// Load the local default config file (if it exists)
		cfg = Config.Load(localConfigPath);
	}

	public static T Get<T>(string key, T defaultValue = default(T))
	{
		if (cfg != null)
		{
			return cfg.Get(key, defaultValue);
		}
		else
		{	
			return defaultValue;
		}
	}

	public IEnumerator<KeyValuePair<string, object>> GetEnumerator()
	{
		return cfg.GetEnumerator();
	}

	/// <summary>
	/// Downloads a config file from a pre-defined location.
	/// </summary>
	/// <returns>The co-routine enumerator</returns>
	public static IEnumerator DownloadConfig()
	{
		// The config file name depends on the platform
		string configUrlTemplate = AppConfig.Get<string>("Config.WebUrlTemplateAndroid");
		if (configUrlTemplate == null)
		{
			yield break;
		}

		Debug.Log(BuildVersion.BuildId());

		// Get differentiated builds
		string buildId = BuildVersion.BuildId().Replace(".", "_");
		string buildSpecificConfigUrl = configUrlTemplate.Replace("{configFilename}", "Config_" + buildId + ".json");
		buildSpecificConfigUrl += "?t=" + UnityEngine.Random.Range(10000, 10000000).ToString();
		WWW configWebRequest = new WWW(buildSpecificConfigUrl);
		yield return configWebRequest;
		if (configWebRequest.error != null)
		{
			Logger.Log("[Config] Could not load build specific config file. [" + buildSpecificConfigUrl + "] - Error: " + configWebRequest.error);

			// Fall-back - Get global/default build
			string defaultConfigUrl = configUrlTemplate.Replace("{configFilename}", "Config.json");
			defaultConfigUrl += "?t=" + UnityEngine.Random.Range(10000, 10000000).ToString();
			configWebRequest = new WWW(defaultConfigUrl);

			yield return configWebRequest;
			
			if (configWebRequest.error != null)
			{
				Logger.Log("[Config] Could not load default config file. [" + defaultConfigUrl + "] - Error: " + configWebRequest.error);
				Logger.Log("[Config] No config loaded from the web.");

				// Load our last seen config instead
				LoadCachedConfig();
			}
			else
			{
				Logger.Log("[Config] Merging in default config file. [" + defaultConfigUrl + "]");
				
				// Merge the web config with the local/default one.
				UpdateConfig(configWebRequest.text);

				// Store the data in local cache
				CacheConfig(configWebRequest.text);
			}
		}
		else
		{
			Logger.Log("[Config] Merging in build specific config file. [" + buildSpecificConfigUrl + "]");

			// Merge the web config with the local/default one.
			UpdateConfig(configWebRequest.text);
			Logger.Log(configWebRequest.text);
			
			// Store the data in local cache
			CacheConfig(configWebRequest.text);
		}
	}

	/// <summary>
	/// Loads a local copy of the config file, cached from the last web fetching.
	/// </summary>
	private static void LoadCachedConfig()
	{
		// Filename based on build
		string filename = String.Format("CachedConfig{0}.json", BuildVersion.BuildId());
		string fullPath = String.Format("{0}/{1}", Application.persistentDataPath, filename);

		try
		{
			using(StreamReader reader = new StreamReader(fullPath))
			{
				// Read all of the characters
				string fileContents = reader.ReadToEnd();
				
				// Update the in-memory config
				UpdateConfig(fileContents);
			}
		}
		catch (Exception e)
		{
			Console.WriteLine("The file could not be read:");
			Console.WriteLine(e.Message);
		}
	}

	/// <summary>
	/// Caches the config data in local storage for reading when we cannot fetch from the web.
	/// </summary>
	/// <param name="jsonData">Raw Json config data</param>
	private static void CacheConfig(string jsonData)
	{
		// Filename based on build
		string filename = String.Format("CachedConfig{0}.json", BuildVersion.BuildId());
		string fullPath = String.Format("{0}/{1}", Application.persistentDataPath, filename);	

		// Write out the cached config data
		using (StreamWriter writer = new StreamWriter(fullPath))
		{
			writer.Write(jsonData);
		}
	}

	/// <summary>
	/// Updates the in-memory config with the provided config data.
	/// </summary>
	/// <param name="jsonData">Raw Json config data</param>
	private static void UpdateConfig(string jsonData)
	{
		JSONNode json = JSON.Parse(jsonData);
		Config newCfg = new Config(json as JSONClass);
#if DEBUG
        Logger.Log("[Config] Updating cfg...");
#endif
		// Merge with the existing app config data
		if (cfg != null)
		{
			cfg.ApplyUpdatedConfig(newCfg);
		}
	}
}
