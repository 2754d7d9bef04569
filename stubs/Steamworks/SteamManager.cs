// Stand-in for Steamworks.NET's SteamManager script: the object that starts Steam (here: the local user of
// Steamworks.SteamAnfitrion) and delivers its queued callbacks every frame. One lives across scene loads.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instancia;

	/// <summary>
	/// Here true as soon as an instance exists; Steamworks.NET's also needs SteamAPI.Init to have
	/// succeeded.
	/// </summary>
	public static bool Initialized => instancia != null;

	void Awake()
	{
		if (instancia != null)
		{
			Destroy(gameObject);
			return;
		}
		instancia = this;
		DontDestroyOnLoad(gameObject);
	}

	void OnDestroy()
	{
		if (instancia == this) instancia = null;
	}

	void Update()
	{
		Steamworks.SteamAnfitrion.EntregarCallbacks();
	}
}
