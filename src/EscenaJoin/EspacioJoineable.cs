/*
 * Drives one player slot of a join screen through a step counter, eleccion: 0 picks a skin, 1 a
 * colour, 2 a weapon, 3 is ready. Llenar creates a Jugador for a controller and Vaciar destroys
 * it; UpdateManual dispatches to the current step's input handler. Colour claims go through the
 * shared dispColorManager as preselect, occupy and release calls paired with each step change.
 * Reaching ready spawns a character at the spawn point and listens for creation and death events
 * so the player is freed again on death; undoing the final step removes the character and the
 * listeners.
 */
using Rewired;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class EspacioJoineable : MonoBehaviour
{
	/// <summary>
	/// Static, so the events are shared by every slot and fire whenever any slot accepts a skin or
	/// colour.
	/// </summary>
	public static UnityEvent alAceptarColor = new UnityEvent();
	public static UnityEvent alAceptarSkin = new UnityEvent();

	public Traductor.String textoListo = "Ready";
	public Traductor.String textoColor = "Color";

	[HideInInspector]
	public bool seleccionaArma = true;

	public Jugador jugador;

	public RectTransform splash;
	public GameObject fondoHalfTone;

	public Text Nombre;
	public Text Join;
	public Text ErrorEquipo;

	public RectTransform PosReferenciaSpawn;
	/// <summary>
	/// Falls back to this object's own position when no reference rect is assigned.
	/// </summary>
	private Vector2 PosSpawn => PosReferenciaSpawn ? (Vector2)PosReferenciaSpawn.position : (Vector2)transform.position;

	public Animator teamStampAnimator;
	public ColorAgrupado teamStampColor;
	public string stampVariableOn;

	int eleccion;

	ShadowBrawler personaje;

	[SerializeField]
	private int seleccionActualSkin = 0;
	[System.NonSerialized]
	public int seleccionActualColor = 0;

	PerfilSkin skinMostrado;

	[System.NonSerialized]
	public DisponibilidadColorManager dispColorManager;

	public MuestraArma muestraArma;

	/// <summary>
	/// Set after each handled input; while set, a handler only polls Control.Actividad, so one held
	/// press advances a single step.
	/// </summary>
	bool esperandoRelease = false;

	// Mostradores
	public int Equipo
	{
		get
		{
			return seleccionActualColor;
		}
	}

	public bool Start
	{
		get
		{
			return jugador && jugador.Control && jugador.Control.Start;
		}
	}

	public bool Listo
	{
		get
		{
			return eleccion == 3;
		}
	}

	List<Arma> armas;
	/// <summary>
	/// Built once and cached per slot. Locked weapons are replaced by ArmaLockeada when it exists,
	/// then the list is sorted: regular weapons keep their ListaArmas order, ArmaLockeada entries
	/// follow, and ArmaFalsa goes last.
	/// </summary>
	List<Arma> Armas
	{
		get
		{
			if (armas == null)
			{
				armas = new List<Arma>();
				foreach (Arma a in ConfiguracionShadowBrawlers.ListaArmas)
				{
					if (a.Bloqueado && ConfiguracionShadowBrawlers.ArmaLockeada)
					{
						armas.Add(ConfiguracionShadowBrawlers.ArmaLockeada);
					}
					else
					{
						armas.Add(a);
					}
				}
				armas.Sort(
					(Arma a, Arma b) =>
					{
						if (a == b)
						{
							return 0;
						}
						else if (a == ConfiguracionShadowBrawlers.ArmaFalsa)
						{
							return 1;
						}
						else if (b == ConfiguracionShadowBrawlers.ArmaFalsa)
						{
							return -1;
						}
						else if (a == ConfiguracionShadowBrawlers.ArmaLockeada)
						{
							return 1;
						}
						else if (b == ConfiguracionShadowBrawlers.ArmaLockeada)
						{
							return -1;
						}
						else
						{
							return ConfiguracionShadowBrawlers.ListaArmas.IndexOf(a).CompareTo(ConfiguracionShadowBrawlers.ListaArmas.IndexOf(b));
						}
					}
				);
			}

			return armas;
		}
	}
	/// <summary>
	/// Kept across undo, so returning to weapon selection shows the previous pick.
	/// </summary>
	int armaSeleccionada;

	//Llamadas externas
	public void Llenar( ControlGenerico c )
	{
		if (jugador)
		{
			Debug.LogError("Espacio Joineable ya ocupado");
			return;
		}

		jugador = new GameObject( "Jugador " + c.name ).AddComponent<Jugador>();
		jugador.Control = c;
		jugador.Equipo = Equipo;
		// Prevents the press that joined the slot from also being read as a skin choice.
		esperandoRelease = true;

		jugador.Skin = Skin.GetUnlocked( seleccionActualSkin );

		// Modificación visual
		if (Join)
		{
			Join.gameObject.SetActive( false );
		}

		if (splash)
		{
			skinMostrado = Instantiate( jugador.Skin.perfilSkin, splash );
			skinMostrado.Material = ConfiguracionShadowBrawlers.MaterialEnmascarado;
		}

		if (Nombre)
		{
			Nombre.gameObject.SetActive(true);
			if (fondoHalfTone)
			{
				fondoHalfTone.SetActive(true);
			}

			Nombre.text = jugador.Skin.NombreVisible;
			Nombre.color = PaletasDeColores.Luz;
		}
	}

	public void Vaciar()
	{
		if (Join)
		{
			Join.gameObject.SetActive( true );
		}

		if (skinMostrado)
		{
			Destroy( skinMostrado.gameObject );
		}

		if (Nombre)
		{
			Nombre.gameObject.SetActive( false );
			if (fondoHalfTone)
			{
				fondoHalfTone.SetActive(false);
			}
		}

		// The visuals are reset before this guard, so a repeated call still restores the Join
		// text.
		if (!jugador)
		{
			Debug.LogError( "Espacio Joineable ya desocupado" );
			return;
		}

		Destroy( jugador.gameObject );
		jugador = null;
	}

	public void UpdateManual()
	{
		if (!jugador)
		{
			return;
		}

		if (eleccion == 0)
		{
			SeleccionSkin();
			return;
		}
		else if (eleccion == 1)
		{
			SeleccionColor();
			return;
		}
		else if (eleccion == 2)
		{
			SeleccionArma();
			return;
		}
		else if (eleccion == 3)
		{
			// Back is ignored while AccionDePersonaje is held at the same time.
			if (jugador.Control.Volver && !jugador.Control.AccionDePersonaje)
			{
				if (seleccionaArma)
				{
					DeshacerArma();
				}
				else
				{
					DeshacerColor();
				}
			}
			return;
		}
	}

	// Algoritmo de selección
	public void AceptarSkin()
	{
		eleccion = 1;
		// Each slot keeps exactly one preselected colour; DeshacerSkin and colour browsing
		// deselect it before moving on.
		seleccionActualColor = jugador.Color = (ColorIndexado)dispColorManager.PrimerColorLibre();
		dispColorManager.Preseleccionar((int)jugador.Color);

		if (skinMostrado)
		{
			skinMostrado.Color = jugador.Color;
		}

		if (Nombre)
		{
			Nombre.color = jugador.Color;
			Nombre.text = textoColor;
		}

		ChequearEquipo();
		alAceptarSkin.Invoke();
	}

	public void DeshacerSkin()
	{
		eleccion = 0;
		dispColorManager.Deseleccionar( (int)jugador.Color );

		if (skinMostrado)
		{
			skinMostrado.Color = PaletasDeColores.Luz;
		}

		if (Nombre)
		{
			Nombre.color = PaletasDeColores.Luz;
			Nombre.text = jugador.Skin.NombreVisible;
		}

		EstadoTeamStamp( false );
	}

	public void AceptarColor()
	{
		// When the colour can't be occupied, the step stays at 1 and the error text is shown.
		if (dispColorManager.ColorOcupable( (int)jugador.Color ))
		{
			if (skinMostrado)
			{
				Destroy( skinMostrado.gameObject );
			}

			dispColorManager.Ocupar( (int)jugador.Color );
			// The team becomes the colour index, replacing the value assigned in Llenar.
			jugador.Equipo = (int)jugador.Color;
			alAceptarColor.Invoke();

			if (seleccionaArma)
			{
				eleccion = 2;
				SetEstadoMuestraArma( true );
			}
			else
			{
				eleccion = 3;
				AceptarFinal();
			}
		}
		else
		{
			if (ErrorEquipo)
			{
				ErrorEquipo.enabled = true;
			}
		}

		EstadoTeamStamp( false );
	}

	public void AceptarArma()
	{
		// Locked or ineligible entries can be browsed but not confirmed.
		if (Armas[armaSeleccionada].Bloqueado || Armas[armaSeleccionada].noElegible)
		{
			return;
		}
		eleccion = 3;
		SetEstadoMuestraArma( false );
		AceptarFinal();
	}

	public void DeshacerColor()
	{
		// Reached from ready only when there is no weapon step, where the spawned character must
		// also go; from the weapon step, only the weapon display is hidden.
		eleccion = 1;

		dispColorManager.Desocupar( (int)jugador.Color );
		if (!seleccionaArma)
		{
			DeshacerFinal();
		}
		else
		{
			SetEstadoMuestraArma( false );
		}

		if (splash)
		{
			// The splash skin was destroyed in AceptarColor, so it is rebuilt here in the chosen
			// colour.
			skinMostrado = Instantiate( jugador.Skin.perfilSkin, splash );
			skinMostrado.Material = ConfiguracionShadowBrawlers.MaterialEnmascarado;
			skinMostrado.Color = jugador.Color;
		}

		if (Nombre)
		{
			Nombre.text = textoColor;
		}

		if (teamStampAnimator)
		{
			teamStampAnimator.SetBool( stampVariableOn, false );
		}

		ChequearEquipo();
	}

	void DeshacerFinal()
	{
		if (personaje)
		{
			Destroy( personaje.gameObject );
		}

		// Also removes any Fantasmin registered for this player in the shared dictionary.
		if (Fantasmin.fantasmines.ContainsKey( jugador ) && Fantasmin.fantasmines[jugador])
		{
			Destroy( Fantasmin.fantasmines[jugador].gameObject );
		}

		ShadowBrawler.AlReportarMuerte.RemoveListener( AlReportarMuerte );
		ShadowBrawler.AlReportarCreacion.RemoveListener( AlReportarCreacion );
	}

	void SetEstadoMuestraArma( bool estado )
	{
		if (estado)
		{
			muestraArma.gameObject.SetActive( true );
			muestraArma.Color = jugador.Color;
			// If the current entry is null, the name and icon of the prefab's default weapon are
			// shown instead.
			jugador.armaInicial = Armas[armaSeleccionada];

			if (jugador.armaInicial)
			{
				Nombre.text = jugador.armaInicial.Nombre;
				muestraArma.Icono = jugador.armaInicial.icono;
			}
			else if (jugador.PersonajePrefab.armaInicial)
			{
				Nombre.text = jugador.PersonajePrefab.armaInicial.Nombre;
				muestraArma.Icono = jugador.PersonajePrefab.armaInicial.icono;
			}
		}
		else
		{
			muestraArma.gameObject.SetActive( false );
		}
	}

	void DeshacerArma()
	{
		eleccion = 2;
		DeshacerFinal();
		SetEstadoMuestraArma( true );
	}

	void AceptarFinal()
	{
		// personaje is set here, and AlReportarCreacion replaces it with any later character
		// created for this player.
		personaje = jugador.Crear( PosSpawn, true );

		ShadowBrawler.AlReportarMuerte.AddListener( AlReportarMuerte );
		ShadowBrawler.AlReportarCreacion.AddListener( AlReportarCreacion );

		if (Nombre)
		{
			Nombre.text = textoListo;
		}
	}

	//Procedimiento interno

	void SeleccionSkin()
	{
		if (esperandoRelease)
		{
			// Waiting continues as long as the controller reports any activity.
			esperandoRelease = jugador.Control.Actividad;
			return;
		}

		if (jugador.Control.Aceptar || jugador.Control.Start)
		{
			esperandoRelease = true;
			AceptarSkin();
		}
		else if (jugador.Control.Volver)
		{
			Vaciar();
		}
		else if (jugador.Control.X != 0)
		{
			esperandoRelease = true;
			// Moves by exactly one skin per press, whatever the stick magnitude.
			seleccionActualSkin += jugador.Control.X > 0 ? 1 : -1;
			jugador.Skin = Skin.GetUnlocked( seleccionActualSkin );

			if (splash)
			{
				if (skinMostrado)
				{
					Destroy( skinMostrado.gameObject );
				}

				skinMostrado = Instantiate( jugador.Skin.perfilSkin, splash );
				skinMostrado.Material = ConfiguracionShadowBrawlers.MaterialEnmascarado;
			}

			if (Nombre)
			{
				Nombre.text = jugador.Skin.NombreVisible;
			}
		}
	}

	void SeleccionColor()
	{
		if (esperandoRelease)
		{
			esperandoRelease = jugador.Control.Actividad;
			return;
		}

		if (jugador.Control.Aceptar || jugador.Control.Start)
		{
			esperandoRelease = true;
			AceptarColor();
		}
		else if (jugador.Control.Volver)
		{
			DeshacerSkin();
		}
		else if (jugador.Control.X != 0)
		{
			esperandoRelease = true;
			if (ErrorEquipo)
			{
				ErrorEquipo.enabled = false;
			}
			dispColorManager.Deseleccionar( (int)jugador.Color );
			// Deselect the old colour, step to the next, then preselect it, so the slot never
			// holds two preselections.
			jugador.Color = dispColorManager.ColorSiguiente( (int)jugador.Color, jugador.Control.X > 0 ? 1 : -1 );
			dispColorManager.Preseleccionar( (int)jugador.Color );

			if (skinMostrado)
			{
				skinMostrado.Color = jugador.Color;
			}

			if (Nombre)
			{
				Nombre.color = jugador.Color;
			}
		}
	}

	void SeleccionArma()
	{
		if (esperandoRelease)
		{
			esperandoRelease = jugador.Control.Actividad;
			return;
		}

		if (jugador.Control.Aceptar || jugador.Control.Start)
		{
			esperandoRelease = true;
			AceptarArma();
		}
		else if (jugador.Control.Volver)
		{
			DeshacerColor();
		}
		else if (jugador.Control.X != 0)
		{
			esperandoRelease = true;
			armaSeleccionada += jugador.Control.X > 0 ? 1 : -1;

			// Wraps both ways: with 5 weapons, right from index 4 gives 0 and left from 0 gives 4.
			if (armaSeleccionada >= Armas.Count)
			{
				armaSeleccionada = 0;
			}
			else if (armaSeleccionada < 0)
			{
				armaSeleccionada = Armas.Count - 1;
			}

			muestraArma.Icono = Armas[armaSeleccionada].icono;
			muestraArma.Color = jugador.Color;

			jugador.armaInicial = Armas[armaSeleccionada];
			Nombre.text = jugador.armaInicial.Nombre;
		}
	}

	#region Funciones auxiliares

	public void ChequearEquipo()
	{
		// The stamp shows only during the colour step, and only for a colour the manager reports
		// as a team colour.
		EstadoTeamStamp( eleccion == 1 && dispColorManager.ColorTeam( (int)jugador.Color ) );
	}

	void EstadoTeamStamp( bool activa )
	{
		if (activa)
		{
			teamStampAnimator.SetBool( stampVariableOn, true );
			teamStampColor.Color = jugador.Color;
		}
		else
		{
			teamStampAnimator.SetBool( stampVariableOn, false );
		}
	}

	private void AlReportarCreacion( ShadowBrawler sb )
	{
		if (sb.Jugador == jugador)
		{
			personaje = sb;
		}
	}

	private void AlReportarMuerte( Ataque origen, ShadowBrawler pj )
	{
		if (pj.Jugador == jugador)
		{
			// Runs only for this slot's own character; the coroutine is started on this component.
			StartCoroutine( jugador.Liberar( gameObject, true, PosSpawn ) );
		}
	}
	#endregion
}
