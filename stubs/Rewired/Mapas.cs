// Stand-in for the Rewired input plugin: controller maps (which pad element each action reads), the project's actions,
// and the user data store that saves and loads a player's maps in PlayerPrefs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Rewired
{
	public class ControllerMap
	{
		static int siguienteId;
		internal readonly Joystick pad;
		internal readonly List<ActionElementMap> elementos = new List<ActionElementMap>();
		public int categoryId { get; }
		public int controllerId => pad.id;

		internal ControllerMap(int categoryId, Joystick pad)
		{
			this.categoryId = categoryId;
			this.pad = pad;
		}

		public ActionElementMap GetFirstElementMapWithAction(int actionId) => elementos.Find(e => e.actionId == actionId);

		// Every element map is enabled here, so skipDisabled changes nothing.
		public ActionElementMap GetFirstElementMapWithAction(int actionId, bool skipDisabled) => GetFirstElementMapWithAction(actionId);

		// The element's type follows from its id on the pad.
		public bool CreateElementMap(int actionId, Pole axisContribution, int elementIdentifierId, ControllerElementType elementType,
			AxisRange axisRange, bool invert, out ActionElementMap result)
		{
			result = Agregar(actionId, elementIdentifierId, axisContribution, axisRange, invert);
			return true;
		}

		// Rebinds the element map with the assignment's id, or adds one when the map has none with it.
		public bool ReplaceElementMap(ElementAssignment a)
		{
			ActionElementMap e = elementos.Find(x => x.id == a.elementMapId);
			if (e == null)
			{
				Agregar(a.actionId, a.elementIdentifierId, a.axisContribution, a.axisRange, a.invert);
				return true;
			}
			e.actionId = a.actionId;
			e.elementIdentifierId = a.elementIdentifierId;
			e.polo = a.axisContribution;
			e.rango = a.axisRange;
			e.invertir = a.invert;
			return true;
		}

		internal ActionElementMap Agregar(int actionId, int elementIdentifierId, Pole polo, AxisRange rango, bool invertir)
		{
			ActionElementMap e = new ActionElementMap(this, ++siguienteId)
			{
				actionId = actionId, elementIdentifierId = elementIdentifierId, polo = polo, rango = rango, invertir = invertir
			};
			elementos.Add(e);
			return e;
		}
	}

	public class JoystickMap : ControllerMap
	{
		internal JoystickMap(int categoryId, Joystick pad) : base(categoryId, pad)
		{
		}
	}

	// Binds an action to one element of a pad (-1: to none).
	public class ActionElementMap
	{
		public ControllerMap controllerMap { get; }
		public int id { get; }
		public int actionId { get; internal set; }
		public int elementIdentifierId { get; internal set; }
		public string elementIdentifierName => elementIdentifierId >= 0 ? ReInput.Anfitrion.Elementos[elementIdentifierId] : string.Empty;
		internal Pole polo;
		internal AxisRange rango;
		internal bool invertir;

		internal ActionElementMap(ControllerMap controllerMap, int id)
		{
			this.controllerMap = controllerMap;
			this.id = id;
		}

		// The element's value in this frame (or the one before), taken through the binding's range, inversion and pole.
		internal float Valor(bool anterior)
		{
			if (elementIdentifierId < 0) return 0f;
			float v = (anterior ? controllerMap.pad.anterior : controllerMap.pad.actual)[elementIdentifierId];
			if (rango == AxisRange.Positive) v = Math.Max(v, 0f);
			else if (rango == AxisRange.Negative) v = Math.Min(v, 0f);
			if (invertir) v = -v;
			return polo == Pole.Negative ? -v : v;
		}
	}

	public class InputAction
	{
		public int id { get; }
		public string descriptiveName { get; }
		public int categoryId { get; }
		public bool userAssignable { get; }
		internal readonly int elementoPorDefecto;

		// For the host: an action of the project's set-up and the pad element its default map binds it to (-1: none).
		public InputAction(int id, string descriptiveName, int categoryId, bool userAssignable, int elementoPorDefecto)
		{
			this.id = id;
			this.descriptiveName = descriptiveName;
			this.categoryId = categoryId;
			this.userAssignable = userAssignable;
			this.elementoPorDefecto = elementoPorDefecto;
		}
	}

	// Keeps each of a player's maps in PlayerPrefs, one key per action category:
	// "action,element,pole,range,invert" entries separated by ';'.
	public class UserDataStore
	{
		public void SavePlayerData(int playerId)
		{
			foreach (ControllerMap m in ReInput.players.GetPlayer(playerId).controllers.maps.mapas)
			{
				List<string> entradas = new List<string>();
				foreach (ActionElementMap e in m.elementos)
					entradas.Add(e.actionId + "," + e.elementIdentifierId + "," + (int)e.polo + "," + (int)e.rango + "," + (e.invertir ? 1 : 0));
				PlayerPrefs.SetString(Clave(playerId, m.categoryId), string.Join(";", entradas));
			}
			PlayerPrefs.Save();
		}

		public void LoadPlayerData(int playerId)
		{
			foreach (ControllerMap m in ReInput.players.GetPlayer(playerId).controllers.maps.mapas)
				Cargar(m, playerId);
		}

		internal static void Cargar(ControllerMap m, int playerId)
		{
			string clave = Clave(playerId, m.categoryId);
			if (!PlayerPrefs.HasKey(clave)) return;
			m.elementos.Clear();
			foreach (string entrada in PlayerPrefs.GetString(clave).Split(';', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] v = entrada.Split(',');
				m.Agregar(int.Parse(v[0]), int.Parse(v[1]), (Pole)int.Parse(v[2]), (AxisRange)int.Parse(v[3]), v[4] == "1");
			}
		}

		static string Clave(int playerId, int categoryId) => "Rewired.Player" + playerId + ".JoystickMap" + categoryId;
	}
}
