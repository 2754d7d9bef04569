/*
 * Keeps a lookup of achievement definitions keyed by local ID, built from the configured list, and
 * forwards unlocks and resets to the platform, of which Steam is the only case. Init runs at load
 * through RuntimeInitializeOnLoadMethod. It subscribes to server events, then fills the dictionary
 * and starts SteamScript. The query methods return defaults (false, null, -1, empty string) before
 * Init finishes or for unknown IDs.
 */
using System.Collections.Generic;
using UnityEngine;

public static class Achievements
{
	/// <summary>
	/// When no list is configured, Steam is assumed.
	/// </summary>
	public static PlataformaType Plataforma => Lista ? Lista.plataforma : PlataformaType.Steam;

	public enum PlataformaType { Steam }

	private static Dictionary<string, LogroMivoro> logrosDict;

	/// <summary>
	/// Empty when no list exists, so Init and ClearAll then loop over nothing.
	/// </summary>
	public static LogroMivoro[] LogrosMivoro => Lista ? Lista.achievements : new LogroMivoro[0];

	private static bool initialized;

	public static bool Initialized { get => initialized; private set => initialized = value; }

    public static ListaDeLogros Lista => ConfiguracionShadowBrawlers.ListaDeLogros;

    public static void Subscribe()
	{
		switch (Plataforma)
		{
			case PlataformaType.Steam:
				SteamScript.OnAchievementStoredEvent += OnAchievementFromServer;
				break;

			default:
				break;
		}
	}

	public static void Unsubscribe()
	{
		switch (Plataforma)
		{
			case PlataformaType.Steam:
				SteamScript.OnAchievementStoredEvent -= OnAchievementFromServer;
				break;

			default:
				break;
		}
	}

	/// <summary>
	/// Only known IDs are written, and the write goes to the PlayerPrefs flag behind IsUnlocked.
	/// </summary>
	public static void OnAchievementFromServer(string achievementID, bool unlocked)
	{
		if (logrosDict.ContainsKey(achievementID))
		{
			logrosDict[achievementID].IsUnlocked = unlocked;
		}
	}

	/// <summary>
	/// Subscribe runs before the Initialized check, so it runs on every call to Init.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	public static void Init()
	{
		Subscribe();
		if (Initialized) return;
		logrosDict = new Dictionary<string, LogroMivoro>();
		foreach (var achievement in LogrosMivoro)
		{
			// A duplicate localID makes Add throw, which ends Init before Initialized is set.
			logrosDict.Add(achievement.localID, achievement);
		}
		switch (Plataforma)
		{
			case PlataformaType.Steam:
				if (SteamScript.Instance)
					SteamScript.Instance.Init(LogrosMivoro);
				else Debug.Log("SteamScript no tiene instancia");
				break;

			default:
				break;
		}
		Initialized = true;
	}

	public static void Unlock(string localAchId)
	{
		if (!Initialized || !logrosDict.ContainsKey(localAchId))
		{
			Debug.LogWarning("achievement no existe");
			return;
		}
		// This does not set the local flag; in the shown code that happens only in
		// OnAchievementFromServer.
		logrosDict[localAchId].Unlock();
	}

	public static bool IsUnlocked(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return false;
		}
		return logrosDict[achId].IsUnlocked;
	}

	/// <summary>
	/// Works without Init, because it reads the list directly and deletes the same keys LogroMivoro
	/// builds from achPrefix.
	/// </summary>
	public static void ClearAll()
	{
		Debug.Log("limpiando Achievements");
		foreach (var achievement in LogrosMivoro)
		{
			PlayerPrefs.DeleteKey("Achievements_" + achievement.localID);
		}
		switch (Plataforma)
		{
			case PlataformaType.Steam:
				if (SteamScript.Instance)
				{
					Debug.Log("limpiando Achievements steam");
					SteamScript.Instance.ClearAchievements();
				}
				else Debug.Log("SteamScript no tiene instancia");
				break;

			default:
				break;
		}
	}

	public static LogroMivoro GetAchievement(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return null;
		}
		return logrosDict[achId];
	}

	/// <summary>
	/// A stored -1 can't be told apart from a missing ID.
	/// </summary>
	public static int GetCondicionInt(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return -1;
		}
		return logrosDict[achId].CondicionInt;
	}

	public static float GetCondicionFloat(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return -1;
		}
		return logrosDict[achId].CondicionFloat;
	}

	public static bool GetCondicionBool(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return false;
		}
		return logrosDict[achId].CondicionBool;
	}

	public static string GetCondicionString(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return string.Empty;
		}
		return logrosDict[achId].CondicionString;
	}

	public static bool AchExiste(string achId)
	{
		if (!Initialized || !logrosDict.ContainsKey(achId))
		{
			return false;
		}
		return true;
	}
}
