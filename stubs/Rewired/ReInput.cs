// Stand-in for the Rewired input plugin: ReInput, its static entry point. The players, the project's actions and
// the virtual pads are what the host gives through ReInput.Anfitrion; a pad's elements hold the values the host sets,
// and each AvanzarFrame takes them as the new frame's state (so GetButtonDown is true on one frame only).
using System;
using System.Collections.Generic;

namespace Rewired
{
	public static class ReInput
	{
		public static bool isReady { get; private set; }
		public static PlayerList players { get; } = new PlayerList();
		public static ControllerList controllers { get; } = new ControllerList();
		public static Mapping mapping { get; } = new Mapping();
		public static UserDataStore userDataStore { get; private set; }
		public static event Action<ControllerStatusChangedEventArgs> ControllerPreDisconnectEvent;

		public class PlayerList
		{
			public IList<Player> Players { get; } = new List<Player>();

			public Player GetPlayer(int playerId)
			{
				foreach (Player p in Players)
					if (p.id == playerId) return p;
				return null;
			}
		}

		public class ControllerList
		{
			public IList<Joystick> Joysticks { get; } = new List<Joystick>();
			public int joystickCount => Joysticks.Count;
			public Polling polling { get; } = new Polling();

			// Each pad that has no player goes to the first player without a pad.
			public void AutoAssignJoysticks()
			{
				foreach (Joystick j in Joysticks)
				{
					if (j.jugador != null) continue;
					foreach (Player p in players.Players)
						if (p.controllers.joystickCount == 0)
						{
							Anfitrion.Asignar(j, p);
							break;
						}
				}
			}

			public bool IsControllerAssignedToPlayer(ControllerType controllerType, int controllerId, int playerId)
			{
				Joystick j = controllerType == ControllerType.Joystick ? Anfitrion.Pad(controllerId) : null;
				return j != null && j.jugador != null && j.jugador.id == playerId;
			}
		}

		public class Polling
		{
			// The first element of the pad that went down this frame.
			public ControllerPollingInfo PollControllerForFirstElementDown(ControllerType controllerType, int controllerId)
			{
				Joystick j = controllerType == ControllerType.Joystick ? Anfitrion.Pad(controllerId) : null;
				if (j != null)
					for (int e = 0; e < Anfitrion.Elementos.Length; e++)
						if (j.actual[e] != 0f && j.anterior[e] == 0f)
							return new ControllerPollingInfo(true, ControllerType.Joystick,
								e < Anfitrion.Ejes ? ControllerElementType.Axis : ControllerElementType.Button, e, Anfitrion.Elementos[e]);
				return default;
			}
		}

		public class Mapping
		{
			public IList<InputAction> Actions { get; } = new List<InputAction>();
		}

		// For the host: what the project's Rewired set-up and the players' hands provide.
		public static class Anfitrion
		{
			// The virtual pad's elements; the id of an element is its index, the first Ejes are axes.
			public static readonly string[] Elementos =
			{
				"Left Stick X", "Left Stick Y", "Right Stick X", "Right Stick Y", "Left Trigger", "Right Trigger",
				"A", "B", "X", "Y", "Left Shoulder", "Right Shoulder", "Back", "Start",
				"Left Stick Button", "Right Stick Button", "D-Pad Up", "D-Pad Right", "D-Pad Down", "D-Pad Left"
			};
			public const int Ejes = 6;
			static int siguientePad;

			// Starts (or starts again) with these players (ids 0, 1, ...) and the project's actions; no pads.
			public static void Iniciar(string[] jugadores, params InputAction[] acciones)
			{
				players.Players.Clear();
				controllers.Joysticks.Clear();
				mapping.Actions.Clear();
				siguientePad = 0;
				foreach (InputAction a in acciones) mapping.Actions.Add(a);
				foreach (string nombre in jugadores) players.Players.Add(new Player(players.Players.Count, nombre));
				userDataStore = new UserDataStore();
				isReady = true;
			}

			// Connects a new pad, given to that player (with its default maps and saved data) or, with -1, to none
			// until AutoAssignJoysticks. Returns the pad's id.
			public static int ConectarPad(int playerId = -1)
			{
				Joystick j = new Joystick(siguientePad++);
				controllers.Joysticks.Add(j);
				if (playerId >= 0) Asignar(j, players.GetPlayer(playerId));
				return j.id;
			}

			public static void DesconectarPad(int joystickId)
			{
				Joystick j = Pad(joystickId);
				ControllerPreDisconnectEvent?.Invoke(new ControllerStatusChangedEventArgs(ControllerType.Joystick, j.id, j));
				j.jugador?.controllers.Quitar(j);
				controllers.Joysticks.Remove(j);
			}

			// Sets an element of a pad (buttons 0 or 1, axes -1..1); it counts from the next AvanzarFrame.
			public static void Elemento(int joystickId, int elemento, float valor)
			{
				Pad(joystickId).crudo[elemento] = valor;
			}

			// Sets the element that the player's maps bind to the action; false when none is bound.
			public static bool Accion(int playerId, int actionId, float valor)
			{
				foreach (ControllerMap m in players.GetPlayer(playerId).controllers.maps.mapas)
					foreach (ActionElementMap e in m.elementos)
						if (e.actionId == actionId && e.elementIdentifierId >= 0)
						{
							m.pad.crudo[e.elementIdentifierId] = valor;
							return true;
						}
				return false;
			}

			// Called by the host before each frame: the values set so far become this frame's state.
			public static void AvanzarFrame()
			{
				foreach (Joystick j in controllers.Joysticks)
				{
					Array.Copy(j.actual, j.anterior, j.actual.Length);
					Array.Copy(j.crudo, j.actual, j.crudo.Length);
				}
			}

			internal static Joystick Pad(int joystickId)
			{
				foreach (Joystick j in controllers.Joysticks)
					if (j.id == joystickId) return j;
				return null;
			}

			internal static void Asignar(Joystick j, Player p)
			{
				j.jugador = p;
				p.controllers.joysticks.Add(j);
				foreach (ControllerMap m in p.controllers.maps.AgregarPorDefecto(j))
					UserDataStore.Cargar(m, p.id);
			}
		}
	}
}
