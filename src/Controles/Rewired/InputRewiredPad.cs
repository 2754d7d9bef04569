/*
 * Reads one Rewired player as a ControlGenerico. Before the first scene loads, the static
 * registration hooks InicializadorDeRewiredPad into Controles. That initializer creates one child
 * object per Rewired player, loads its maps and adds it to the shared list. Each instance resolves
 * its Player lazily from playerId, pauses the game when its controller is about to disconnect, and
 * maps each action to one or two Rewired action ids.
 */
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using RewiredConsts;
using UnityEngine.Events;

public class InputRewiredPad : ControlGenerico
{
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
	public static void RegistrarInicializadorDeRewiredPad()
	{
		Controles.tiposDeControles.Add(typeof(InputRewiredPad));
		Controles.AlInicializarControles.AddListener(InicializadorDeRewiredPad);
	}

	/// <summary>
	/// If Rewired isn't ready, this returns without adding any pad to the list. Joysticks are
	/// auto-assigned only after every player has its component.
	/// </summary>
	public static void InicializadorDeRewiredPad(List<ControlGenerico> Todos, GameObject objeto)
	{
		if (!ReInput.isReady)
		{
			Debug.LogError("Rewired aun no inicializo??");
			return;
		}
		foreach (Rewired.Player player in ReInput.players.Players)
		{
			GameObject nuevo = new GameObject("RewiredPad " + player.descriptiveName);
			InputRewiredPad input = nuevo.AddComponent<InputRewiredPad>();
			input.Player = player;
			input.CargarConfiguracion();
			nuevo.transform.parent = objeto.transform;
			Todos.Add(input);
		}
		ReInput.controllers.AutoAssignJoysticks();
	}

	[PlayerIdProperty(typeof(RewiredPlayer))]
	public int playerId;

	/// <summary>
	/// Stored clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0. Setting Vibracion to false
	/// zeroes both motors.
	/// </summary>
	public override float MotorDerecho
	{
		get { return motorDerecho; }
		set { motorDerecho = Mathf.Clamp(value, 0f, 1f); }
	}

	public override float MotorIzquierdo
	{
		get { return motorIzquierdo; }
		set { motorIzquierdo = Mathf.Clamp(value, 0f, 1f); }
	}

	public bool vibracion = true;
	public bool Vibracion
	{
		get
		{
			// Reads false while Rewired isn't ready, even when the flag is set.
			return vibracion && ReInput.isReady;
		}
		set
		{
			if (!value)
			{
				MotorDerecho = MotorIzquierdo = 0;
			}
			vibracion = value;
		}
	}

	private float motorIzquierdo;
	private float motorDerecho;

	private Rewired.Player player;
	/// <summary>
	/// The getter resolves the player from playerId on first use. The setter ignores null and keeps
	/// playerId in step with the assigned player.
	/// </summary>
	public Rewired.Player Player
	{
		get
		{
			if (player == null)
			{
				AutoInit();
			}
			return player;
		}
		set
		{
			if (value != null)
			{
				player = value;
				playerId = player.id;
			}
		}
	}

	[System.NonSerialized]
	public UnityEvent AlRecargarControles = new UnityEvent();

	private void Awake()
	{
		// The event is static, so OnDestroy must remove this handler or Rewired would go on
		// calling a destroyed component.
		Rewired.ReInput.ControllerPreDisconnectEvent += ControllerPreDisconnectEvent;
	}

	private void OnDestroy()
	{
		MotorDerecho = MotorIzquierdo = 0;
		Rewired.ReInput.ControllerPreDisconnectEvent -= ControllerPreDisconnectEvent;
	}

	private void ControllerPreDisconnectEvent(ControllerStatusChangedEventArgs status)
	{
		// Pauses only when the leaving controller belongs to this player and some Jugador uses
		// this pad or an InputTodos; the first match is enough.
		if (ReInput.controllers.IsControllerAssignedToPlayer(status.controllerType, status.controllerId, Player.id) &&
			Player.controllers.ContainsController(status.controller))
		{
			foreach (Jugador jugador in Jugador.Todes)
			{
				if (jugador.Control is InputTodos || jugador.Control == this)
				{
					MenuPausa.PausarAutomatico();
					break;
				}
			}
		}
	}

	[ContextMenu("Init")]
	public void AutoInit()
	{
		player = ReInput.players.GetPlayer(playerId);
	}

	public override Traductor.String Nombre
	{
		get
		{
			return "inputdevice/rewiredpad";
		}
	}

	public override void CargarConfiguracion()
	{
		if (ReInput.isReady && ReInput.userDataStore != null)
		{
			// Defaults load first so the saved user data then overrides them. Any action that has
			// no saved mapping keeps its default.
			Player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
			ReInput.userDataStore.LoadPlayerData(Player.id);
			AlRecargarControles.Invoke();
		}
	}

	public override void GuardarConfiguracion()
	{
		if (ReInput.isReady && ReInput.userDataStore != null)
		{
			ReInput.userDataStore.SavePlayerData(Player.id);
		}
	}

	public override void OlvidarConfiguracion()
	{
		if (ReInput.isReady)
		{
			// Restores the default maps in memory only. Stored data stays as it was until
			// GuardarConfiguracion runs.
			Player.controllers.maps.LoadDefaultMaps(ControllerType.Joystick);
			AlRecargarControles.Invoke();
		}
	}

	public override float X
	{
		get
		{
			return Player.GetAxis(19);
		}
	}

	public override float Y
	{
		get
		{
			return Player.GetAxis(20);
		}
	}

	public override bool Saltar
	{
		get
		{
			// True only on the frame in which either of the two action ids goes down.
			return Player.GetButtonDown(2) || Player.GetButtonDown(13);
		}
	}

	public override bool SaltarReleased
	{
		get
		{
			// Released needs both ids up, so holding either one keeps the action counted as held.
			return !Player.GetButton(2) && !Player.GetButton(13);
		}
	}

	public override bool Atacar
	{
		get
		{
			return Player.GetButtonDown(3) || Player.GetButtonDown(14);
		}
	}

	public override bool AtacarReleased
	{
		get
		{
			return !Player.GetButton(3) && !Player.GetButton(14);
		}
	}

	public override bool Escudar
	{
		get
		{
			return Player.GetButtonDown(4) || Player.GetButtonDown(15);
		}
	}

	public override bool Dashear
	{
		get
		{
			return Player.GetButtonDown(5) || Player.GetButtonDown(16);
		}
	}

	public override bool DashearReleased
	{
		get
		{
			return !Player.GetButton(5) && !Player.GetButton(16);
		}
	}

	public override bool Camuflar
	{
		get
		{
			return Player.GetButtonDown(6) || Player.GetButtonDown(17);
		}
	}

	public override bool CamuflarReleased
	{
		get
		{
			return !Player.GetButton(6) && !Player.GetButton(17);
		}
	}

	public override bool Bailar
	{
		get
		{
			// Uses the held state rather than the press frame, unlike the other actions.
			return Player.GetButton(9);
		}
	}

	public override bool Aceptar
	{
		get
		{
			return Player.GetButtonDown(1) || Player.GetButtonDown(12);
		}
	}

	public override bool Pausa
	{
		get
		{
			return Player.GetButtonDown(0) || Player.GetButtonDown(11);
		}
	}

	public override bool Start
	{
		get
		{
			return Player.GetButtonDown(7);
		}
	}

	public override bool Volver
	{
		get
		{
			return Player.GetButtonDown(8) || Player.GetButtonDown(18);
		}
	}

	public override bool Config
	{
		get
		{
			return Player.GetButtonDown(10);
		}
	}
}
