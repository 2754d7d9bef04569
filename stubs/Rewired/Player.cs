// Stand-in for the Rewired input plugin: a player, its pads and its maps. An action's value is read from the pad
// elements that the player's maps bind to it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Rewired
{
	public class Player
	{
		public int id { get; }
		public string descriptiveName { get; }
		public ControllerSet controllers { get; }

		internal Player(int id, string descriptiveName)
		{
			this.id = id;
			this.descriptiveName = descriptiveName;
			controllers = new ControllerSet(this);
		}

		// The bound value of largest size.
		public float GetAxis(int actionId)
		{
			float v = 0f;
			foreach (ActionElementMap e in controllers.maps.ConAccion(actionId))
			{
				float x = e.Valor(false);
				if (Math.Abs(x) > Math.Abs(v)) v = x;
			}
			return v;
		}

		public bool GetButton(int actionId) => Pulsado(actionId, false);

		public bool GetButtonDown(int actionId) => Pulsado(actionId, false) && !Pulsado(actionId, true);

		bool Pulsado(int actionId, bool anterior)
		{
			foreach (ActionElementMap e in controllers.maps.ConAccion(actionId))
				if (e.Valor(anterior) != 0f) return true;
			return false;
		}

		public class ControllerSet
		{
			internal readonly List<Joystick> joysticks = new List<Joystick>();
			public MapSet maps { get; }
			public int joystickCount => joysticks.Count;
			public IList<Joystick> Joysticks => joysticks;

			internal ControllerSet(Player jugador)
			{
				maps = new MapSet(jugador);
			}

			public bool ContainsController(Controller controller) => controller is Joystick j && joysticks.Contains(j);

			internal void Quitar(Joystick j)
			{
				joysticks.Remove(j);
				maps.mapas.RemoveAll(m => m.pad == j);
				j.jugador = null;
			}
		}

		public class MapSet
		{
			readonly Player jugador;
			internal readonly List<ControllerMap> mapas = new List<ControllerMap>();

			internal MapSet(Player jugador)
			{
				this.jugador = jugador;
			}

			// Only pads have maps here.
			public void LoadDefaultMaps(ControllerType controllerType)
			{
				if (controllerType != ControllerType.Joystick) return;
				mapas.Clear();
				foreach (Joystick j in jugador.controllers.joysticks) AgregarPorDefecto(j);
			}

			// One map per action category for the pad, binding each action to its default element.
			internal List<ControllerMap> AgregarPorDefecto(Joystick j)
			{
				List<ControllerMap> nuevos = new List<ControllerMap>();
				foreach (InputAction a in ReInput.mapping.Actions)
				{
					ControllerMap m = nuevos.Find(x => x.categoryId == a.categoryId);
					if (m == null)
					{
						m = new JoystickMap(a.categoryId, j);
						nuevos.Add(m);
					}
					if (a.elementoPorDefecto >= 0) m.Agregar(a.id, a.elementoPorDefecto, Pole.Positive, AxisRange.Full, false);
				}
				mapas.AddRange(nuevos);
				return nuevos;
			}

			public IEnumerable<T> GetAllMaps<T>() where T : ControllerMap => mapas.OfType<T>();

			public T GetFirstMapInCategory<T>(int controllerId, int categoryId) where T : ControllerMap
				=> mapas.OfType<T>().FirstOrDefault(m => m.controllerId == controllerId && m.categoryId == categoryId);

			// Every map is enabled here, so skipDisabledMaps changes nothing.
			public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabledMaps)
				=> ConAccion(actionId).FirstOrDefault();

			internal IEnumerable<ActionElementMap> ConAccion(int actionId)
				=> mapas.SelectMany(m => m.elementos).Where(e => e.actionId == actionId);
		}
	}

	public class Controller
	{
		public int id { get; }

		internal Controller(int id)
		{
			this.id = id;
		}
	}

	// A virtual pad: what the host set (crudo), and the state of this frame and of the one before.
	public class Joystick : Controller
	{
		internal Player jugador;
		internal readonly float[] crudo = new float[ReInput.Anfitrion.Elementos.Length];
		internal readonly float[] actual = new float[ReInput.Anfitrion.Elementos.Length];
		internal readonly float[] anterior = new float[ReInput.Anfitrion.Elementos.Length];

		internal Joystick(int id) : base(id)
		{
		}
	}
}
