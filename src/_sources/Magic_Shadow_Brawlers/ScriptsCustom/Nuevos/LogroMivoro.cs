/*
 * Holds one achievement's inspector data: texts, local ID, per-platform server IDs and four
 * condition values. The unlocked flag lives in PlayerPrefs under achPrefix plus localID.
 */
using UnityEngine;

[System.Serializable]
public class LogroMivoro
{
	public const string achPrefix = "Achievements_";

	public string titulo;
	public string descripcion;
	public string localID;
	/// <summary>
	/// Indexed by the platform enum's int value, so Steam (0) uses serverIDS[0].
	/// </summary>
	[Tooltip("los ids de las diferentes plataformas, en el mismo orden que las plataformas en el enum")]
	public string[] serverIDS;

	[Header("Condiciones")]
	[Tooltip("Son datos que pueden ser ultiles para chequear condiciones de grupos de achievements")]
	[SerializeField]
	private string condicionString;

	[SerializeField]
	private int condicionInt;

	[SerializeField]
	private float condicionFloat;

	[SerializeField]
	private bool condicionBool;

	/// <summary>
	/// A missing key reads as 0, meaning locked.
	/// </summary>
	public bool IsUnlocked { get => PlayerPrefs.GetInt(achPrefix + localID, 0) != 0; set => PlayerPrefs.SetInt(achPrefix + localID, value ? 1 : 0); }

	public string CondicionString { get => condicionString; private set => condicionString = value; }

	public int CondicionInt { get => condicionInt; private set => condicionInt = value; }

	public float CondicionFloat { get => condicionFloat; private set => condicionFloat = value; }

	public bool CondicionBool { get => condicionBool; private set => condicionBool = value; }

	public void Unlock()
	{
		switch (Achievements.Plataforma)
		{
			case Achievements.PlataformaType.Steam:
				if (SteamScript.Instance)
				{
					// The length and empty checks skip the unlock and log instead of indexing out
					// of range, for example when the array is empty.
					if (serverIDS.Length > (int)Achievements.Plataforma && !string.IsNullOrEmpty(serverIDS[(int)Achievements.Plataforma]))
					{
						SteamScript.Instance.UnlockAchievement(serverIDS[(int)Achievements.Plataforma]);
					}
					else Debug.Log($"achievement {localID} no tiene id de server valido");
				}
				else Debug.Log("SteamScript no tiene instancia");
				break;

			default:
				break;
		}
	}
}
