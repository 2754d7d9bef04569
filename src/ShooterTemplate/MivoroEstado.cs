/*
 * Models timed states that each carry a bitmask, plus a list that prunes finished states and
 * merges their masks. A state ends when it is interrupted, or when Duracion seconds have passed
 * since construction or Resetear, in scaled or unscaled time. A negative Duracion never expires by
 * time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
[Serializable]
public class MivoroEstado {
	public string Identificador = "";
	public bool UnscaledTime;
	public float Duracion;
	/// <summary>
	/// All ones by default. Under AND this leaves the other masks unchanged; under OR it makes the
	/// result all ones.
	/// </summary>
	public uint bits = uint.MaxValue;
	public bool Interrumpido;
	double tInicial;

	public bool Eliminar {
		get {
			if (Interrumpido) { return true; }
			if (Duracion < 0) { return false; }
			return ((UnscaledTime)?Time.unscaledTime:Time.time)-tInicial >= Duracion;
		}
	}
	public void VincularInterrupcion(UnityEvent evento) {
		UnityAction accion = null;
		// The lambda captures its own variable so it can unsubscribe itself. Each call therefore
		// interrupts at most once.
		accion = () => {
			Interrumpido = true;
			evento.RemoveListener(accion);
		};
		evento.AddListener(accion);
	}

	public void Resetear() {
		tInicial = (UnscaledTime) ? Time.unscaledTime : Time.time;
		Interrumpido = false;
	}

	#region Constructores
	/// <summary>
	/// Constructors without a duration use -1, so those states last until interrupted.
	/// </summary>
	public MivoroEstado(string identificador) : this(identificador, -1, false, uint.MaxValue) { }
	public MivoroEstado(float duracion) : this("", duracion, false, uint.MaxValue) { }
	public MivoroEstado(float duracion, bool unscaledTime) : this("", duracion, unscaledTime, uint.MaxValue) { }
	public MivoroEstado(string identificador, float duracion) : this(identificador, duracion, false, uint.MaxValue) { }
	public MivoroEstado(string identificador, float duracion, bool unscaledTime) : this(identificador, duracion, unscaledTime, uint.MaxValue) { }

	public MivoroEstado(uint bits) : this("", -1, false, bits) { }
	public MivoroEstado(string identificador, uint bits) : this(identificador, -1, false, bits) { }
	public MivoroEstado(float duracion, uint bits) : this("", duracion, false, bits) { }
	public MivoroEstado(float duracion, bool unscaledTime, uint bits) : this("", duracion, unscaledTime, bits) { }
	public MivoroEstado(string identificador, float duracion, uint bits) : this(identificador, duracion, false, bits) { }

	public MivoroEstado(string identificador, float duracion, bool unscaledTime, uint bits) {
		UnscaledTime = unscaledTime;
		tInicial = (UnscaledTime) ? Time.unscaledTime : Time.time;
		Identificador = identificador;
		Duracion = duracion;
		this.bits = bits;
	}
	public override string ToString() {
		return string.Format("{0} ({1})\nduracion: {2}{3}", Identificador, Interrumpido?"Interrumpido":"", Duracion, (UnscaledTime) ? "unscaled" : "");
	}
	#endregion
}
[Serializable]
public class MivoroPilaDeEstados : List<MivoroEstado> {
	public bool mezclarComoAnd;
	

	public MivoroPilaDeEstados() : base() { }
	public MivoroPilaDeEstados(MivoroEstado[] array) : base(array) { } 
	public MivoroPilaDeEstados(bool mezclarComoAnd) {
		this.mezclarComoAnd = mezclarComoAnd;
	}
	public MivoroPilaDeEstados(bool mezclarComoAnd, MivoroEstado[] array) : base(array) {
		this.mezclarComoAnd = mezclarComoAnd;
	}
	/// <summary>
	/// Both operators change the list in place and return the same instance, so pila += estado
	/// modifies the original.
	/// </summary>
	public static MivoroPilaDeEstados operator +(MivoroPilaDeEstados pila, MivoroEstado estado) {
		pila.Add(estado);
		return pila;
	}
	public static MivoroPilaDeEstados operator -(MivoroPilaDeEstados pila, MivoroEstado estado) {
		pila.Remove(estado);
		return pila;
	}
	/// <summary>
	/// Converting to bool prunes finished states as a side effect. A null stack is false.
	/// </summary>
	public static implicit operator bool(MivoroPilaDeEstados pila) {
		return (pila != null && pila.ChequearEstado());
	}


	public bool ChequearEstado() {
		if (Count == 0) { return false; }
		for (int i = Count-1; i >= 0; i--) {
			if (this[i].Eliminar) {
				RemoveAt(i);
			}
		}
		return Count > 0;
	}
	public uint Bits() {
		return Bits(mezclarComoAnd);
	}
	
	public uint Bits(bool mezclarComoAnd) {
		if(ChequearEstado()) {
			// AND starts from all ones and OR from zero. For example, masks 1100 and 1010 give
			// 1000 under AND and 1110 under OR. Each loop stops early once the result can no
			// longer change.
			uint ret = (uint)((mezclarComoAnd) ? -1 : 0);
			foreach(MivoroEstado estado in this) {
				if (mezclarComoAnd) {
					ret &= estado.bits;
					if (ret == 0) { return 0; }
				}
				else {
					ret |= estado.bits;
					if (ret == uint.MaxValue) { return uint.MaxValue; }
				}
			}
			return ret;
		}
		// A stack that is empty after pruning gives 0 in either mode.
		return 0;
	}
}
