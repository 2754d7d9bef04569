/*
 * Holds one language's translations as serialized key/value pairs and looks them up through a
 * dictionary built on the first Traducir call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaqueteIdioma : ScriptableObject {
	public string id = "indefinido";
	public string tipografia = "";
	public bool rightToLeft;
	[HideInInspector] public List<ComboKeyString> textosEditables = new List<ComboKeyString>();
	private Dictionary<string, string> diccionario;


	public const char SEPARADOR = '/';

	public string this[string s] {
		get { return Traducir(s); }
	}


	

	public string Traducir(string traducir) {
		// Built once, so edits to textosEditables after that are not seen, and a duplicate key
		// makes Add throw.
		if(diccionario == null) IniciarDiccionario();
		if(diccionario.ContainsKey(traducir)) {
			var traducido = diccionario[traducir];
			// A missing key or an empty translation returns the key itself.
			return string.IsNullOrEmpty(traducido) ? traducir : traducido;
		}
		return traducir;
	}


	private void IniciarDiccionario() {
		diccionario = new Dictionary<string, string>();
		foreach(ComboKeyString cmk in textosEditables) {
			diccionario.Add(cmk.Key, cmk.valor);
		}
	}




	[Serializable] public class ComboKeyString{
		[SerializeField] private string key;
		public string valor;
		/// <summary>
		/// Keys are lower-cased on set, while Traducir matches exactly, so lookups only hit with
		/// lower-case text.
		/// </summary>
		public string Key { get => key; set => key = value.ToLowerInvariant(); }

		public string Categoria{
			get {
				// Returns the part before the first separator. For example, "menu/jugar" gives
				// "menu", and a key with no separator gives an empty string.
				if(string.IsNullOrEmpty(key)) return string.Empty;
				if(key.IndexOf(SEPARADOR) == -1) return string.Empty;
				return key.Split(SEPARADOR)[0];
			}
		}

		public ComboKeyString(string key) :
			this(key, "indefinido")
		{ }


		public ComboKeyString(string key, string valor) {
			Key = key;
			this.valor = valor;
		}
	}
}
