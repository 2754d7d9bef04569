/*
 * Loads language packs from the JSON files in a folder, one ScriptableObject per file, keyed by
 * each pack's id, and keeps one pack active. The pack is chosen from the configured language
 * index, wrapped into range. Loading runs when the game starts and again when Actual or Keys is
 * read while no pack is active. Setting ActualIndex switches the pack, stores the index in
 * configuration and raises AlCambiarIdioma. Traductor.String holds a key and turns it into text
 * through the active pack.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

public static class Traductor {
	public static readonly string jsonExtensionPattern = "*.json";
	public static string urlLocalization = null;
	public static PaqueteIdioma actual;
	private static List<string> keys =
		new List<string>();

	private static Dictionary<string, PaqueteIdioma> paquetesIdiomas =
		new Dictionary<string, PaqueteIdioma>();


	public static PaqueteIdioma Actual {
		get {
			if(actual == null) IniciarTraductor();
			return actual;
		}
	}

	public static int ActualIndex {
		get {
			// The double modulo wraps negative values into range: with 3 keys, a stored -1 gives
			// (-1 % 3 + 3) % 3 = 2.
			return	(ConfiguracionShadowBrawlers.ValoresConfigurables
					.idioma.Int % keys.Count + keys.Count) % keys.Count;
		}
		set {
			if(actual == null) IniciarTraductor();
			if(keys.Count > 0 && paquetesIdiomas.Count > 0){
				value = (value % keys.Count + keys.Count) % keys.Count;
				var key = keys[value];
				if(paquetesIdiomas.ContainsKey(key)) {
					actual = paquetesIdiomas[key];
				} else Debug.LogError("paquetesIdiomas.ContainsKey(key) == false");
			} else Debug.LogError("keys.Count > 0 && paquetesIdiomas.Count > 0 == false");

			// When packs are loaded, the stored index is the wrapped one.
			ConfiguracionShadowBrawlers.ValoresConfigurables
					.idioma.Int = value;
			AlCambiarIdioma.Invoke();
		}
	}
	public static List<string> Keys {
		get {
			if (actual == null) IniciarTraductor();
			return keys;
		}
	}
	public static UnityEvent AlCambiarIdioma = new UnityEvent();



	[System.Serializable]
	public class String{
		[Delayed]
		public string key;

		public static implicit operator String(string st) {
			return new String(){key = st};
		}

		public static implicit operator string(String st) {
			return st.ToString();
		}
		public override string ToString() {
			// Unity's object truth test is used here, so the raw key is shown when there is no
			// active pack.
			return Actual ? Actual[key] : key;
		}
	}

	[RuntimeInitializeOnLoadMethod]
	public static void IniciarTraductor() {
		paquetesIdiomas.Clear();
		keys.Clear();
		// Setting urlLocalization before loading replaces this default folder.
		if(urlLocalization == null)
			urlLocalization = Application.dataPath + "/textoslocalizacion";
		
		if (Directory.Exists(urlLocalization)) {
			foreach (var file in Directory.GetFiles(
					urlLocalization, jsonExtensionPattern)
			) {
				var json = File.ReadAllText(file);
				var paqueteIdioma =
					ScriptableObject.CreateInstance<PaqueteIdioma>();
				JsonUtility.FromJsonOverwrite(json, paqueteIdioma);
				// A file whose id is already loaded is skipped, so the first file read with that
				// id is kept.
				if (keys.Contains(paqueteIdioma.id)) {
					Debug.LogError("paqueteIdioma.id duplicado ("
						+ paqueteIdioma.id + ")");
					continue;
				}
				keys.Add(paqueteIdioma.id);
				paquetesIdiomas.Add(paqueteIdioma.id, paqueteIdioma);
			}

			// An empty pack is registered under its name so that Actual still has a pack to
			// return.
			if(paquetesIdiomas.Count == 0){
				Debug.LogError("Ningun paquete idioma cargado");
				actual = ScriptableObject.CreateInstance<PaqueteIdioma>();
				paquetesIdiomas.Add(actual.name, actual);
			} else {
				var key = keys[
							(ActualIndex % keys.Count + keys.Count) %
							keys.Count
				];
				if(paquetesIdiomas.ContainsKey(key)){
					actual = paquetesIdiomas[key];
				}else{
					Debug.LogError(
						"paquetesIdiomas.ContainsKey(key) == false");
					actual = ScriptableObject.CreateInstance<PaqueteIdioma>();
					paquetesIdiomas.Add(actual.name, actual);
				}
			}
		} else
			Debug.LogError(
				"No esta la carpeta de localization (" 
				+ urlLocalization + ")");
	}
}
