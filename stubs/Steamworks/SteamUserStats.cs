// Stand-in for Steamworks.NET: one local user signed in to this app. The achievements the user has earned are kept,
// as Steam keeps them, from one run to the next: in Steam.json beside PlayerPrefs' file (the working folder, or the
// folder of the file SHADOWBRAWLERS_PREFS names), read on first use and written when they are stored or reset.
// Results come as callbacks: they are queued here and SteamManager's Update delivers them to each Callback<T>.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace Steamworks
{
	// For the host: this app's id and the achievements it defines (what the store's site would hold).
	public static class SteamAnfitrion
	{
		public const uint AppId = 1000;

		internal class Logro
		{
			public string nombre, descripcion;
		}

		internal static readonly Dictionary<string, Logro> logros = new Dictionary<string, Logro>();
		static string archivo = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(
			Environment.GetEnvironmentVariable("SHADOWBRAWLERS_PREFS") is string e && e.Length > 0 ? e : "PlayerPrefs.json")), "Steam.json");
		static HashSet<string> logrados;
		internal static readonly List<string> sinGuardar = new List<string>();
		internal static readonly List<object> registrados = new List<object>();
		static readonly Queue<Action> callbacks = new Queue<Action>();

		public static void DefinirLogro(string id, string nombre, string descripcion)
		{
			logros[id] = new Logro { nombre = nombre, descripcion = descripcion };
		}

		// The file the user's achievements are kept in; UsarArchivo uses (and reads) another.
		public static string Archivo => archivo;

		public static void UsarArchivo(string path)
		{
			archivo = path;
			logrados = null;
		}

		internal static HashSet<string> Conjunto
		{
			get
			{
				if (logrados == null)
					logrados = new HashSet<string>(File.Exists(archivo) ? JsonSerializer.Deserialize<string[]>(File.ReadAllText(archivo)) : new string[0]);
				return logrados;
			}
		}

		internal static void Guardar()
		{
			File.WriteAllText(archivo, JsonSerializer.Serialize(Conjunto));
		}

		// A fresh start: no achievements, nothing queued, no callbacks registered.
		public static void Reiniciar()
		{
			logros.Clear();
			sinGuardar.Clear();
			callbacks.Clear();
			registrados.Clear();
		}

		internal static void Encolar<T>(T valor)
		{
			callbacks.Enqueue(() =>
			{
				foreach (object o in registrados.ToArray())
					if (o is Callback<T> c) c.funcion(valor);
			});
		}

		// Delivers what was queued before this call; what the handlers queue waits for the next frame.
		internal static void EntregarCallbacks()
		{
			for (int n = callbacks.Count; n > 0; n--) callbacks.Dequeue()();
		}
	}

	public static class SteamUtils
	{
		public static AppId_t GetAppID() => new AppId_t(SteamAnfitrion.AppId);
	}

	public static class SteamUserStats
	{
		public static bool RequestCurrentStats()
		{
			SteamAnfitrion.Encolar(new UserStatsReceived_t { m_nGameID = SteamAnfitrion.AppId, m_eResult = EResult.k_EResultOK });
			return true;
		}

		public static bool StoreStats()
		{
			SteamAnfitrion.Guardar();
			foreach (string id in SteamAnfitrion.sinGuardar)
				SteamAnfitrion.Encolar(new UserAchievementStored_t { m_nGameID = SteamAnfitrion.AppId, m_rgchAchievementName = id });
			SteamAnfitrion.sinGuardar.Clear();
			return true;
		}

		// As Steam does, the reset is stored at once.
		public static bool ResetAllStats(bool bAchievementsToo)
		{
			if (bAchievementsToo)
			{
				SteamAnfitrion.Conjunto.Clear();
				SteamAnfitrion.sinGuardar.Clear();
				SteamAnfitrion.Guardar();
			}
			return true;
		}

		// False for an achievement the app does not define.
		public static bool SetAchievement(string pchName)
		{
			if (!SteamAnfitrion.logros.ContainsKey(pchName)) return false;
			if (SteamAnfitrion.Conjunto.Add(pchName)) SteamAnfitrion.sinGuardar.Add(pchName);
			return true;
		}

		public static bool GetAchievement(string pchName, out bool pbAchieved)
		{
			bool existe = SteamAnfitrion.logros.ContainsKey(pchName);
			pbAchieved = existe && SteamAnfitrion.Conjunto.Contains(pchName);
			return existe;
		}

		// "name" and "desc"; anything else is empty.
		public static string GetAchievementDisplayAttribute(string pchName, string pchKey)
		{
			if (!SteamAnfitrion.logros.TryGetValue(pchName, out SteamAnfitrion.Logro l)) return string.Empty;
			return pchKey == "name" ? l.nombre : pchKey == "desc" ? l.descripcion : string.Empty;
		}
	}

	// Holds a dispatch function that receives every T result delivered after it was created.
	public sealed class Callback<T>
	{
		public delegate void DispatchDelegate(T param);

		internal readonly DispatchDelegate funcion;

		Callback(DispatchDelegate funcion)
		{
			this.funcion = funcion;
		}

		public static Callback<T> Create(DispatchDelegate func)
		{
			Callback<T> c = new Callback<T>(func);
			SteamAnfitrion.registrados.Add(c);
			return c;
		}
	}
}
