using System;
using System.Collections.Generic;
using UnityEngine;

/** @ingroup TOP
	Construcción persistente que contiene una lista de todos los modos de juego existentes, dentro de estos modos existen ciertos datos que se crean en cada modo,
	generalmente son variables estáticas que representan el esado de cualquier modo de juego genérico dentro de los que existen en este juego.
	Además a través de esta clase se accede a los desbloqueos de los modos de juego.
 */
public class ModosDeJuego : MonoBehaviour {
	private static List<DescriptorModoJuego> listaDesbloqueados;
	private static ModosDeJuego instancia;
	public static ModosDeJuego Q {
		get {
			return instancia;
		}
	}
	public static List<DescriptorModoJuego> ListaDesbloqueados {
		get {
			if (listaDesbloqueados == null) {
				GenerarListaDesbloqueados();
			}
			return listaDesbloqueados;
		}
	}
	public static void GenerarListaDesbloqueados() {
		listaDesbloqueados = new List<DescriptorModoJuego>();
		foreach (DescriptorModoJuego modo in Q.Modos) {
			if (!modo.Bloqueado) {
				listaDesbloqueados.Add(modo);
			}
		}
	}
	public static DescriptorModoJuego Get(int i, bool incluirBloqueados = false) {
		if (incluirBloqueados) {
			if (Q.Modos == null) {
				return null;
			}
			if (Q.Modos.Count == 0) {
				return null;
			}
			return Q.Modos[(((i % Q.Modos.Count) + Q.Modos.Count) % Q.Modos.Count)];
		} else {
			if (ListaDesbloqueados == null) {
				return null;
			}
			if (ListaDesbloqueados.Count == 0) {
				return null;
			}
			return ListaDesbloqueados[(((i % ListaDesbloqueados.Count) + ListaDesbloqueados.Count) % ListaDesbloqueados.Count)];
		}
	}
	public static int CantidadUnlocked {
		get {
			return ListaDesbloqueados.Count;
		}
	}
	public static int Cantidad {
		get {
			return Q.Modos.Count;
		}
	}
	public List<DescriptorModoJuego> Modos;
	public DescriptorModoJuego this[int index] {
		get {
			if (Modos == null) {
				return null;
			}
			if (Modos.Count == 0) {
				return null;
			}
			return Modos[(((index % Modos.Count) + Modos.Count) % Modos.Count)];
		}
	}
	void Awake() {
		if (instancia) {
			Destroy(instancia.gameObject);
		}
		instancia = this;
		DontDestroyOnLoad(this.gameObject);
	}
	public static DescriptorModoJuego ModoParaDesbloquear {
		get {
			foreach (DescriptorModoJuego modo in Q.Modos) {
				if (modo.Bloqueado) {
					return modo;
				}
			}
			return null;
		}
	}
}
