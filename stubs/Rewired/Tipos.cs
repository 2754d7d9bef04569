// Stand-in for the Rewired input plugin: the plain values and enums its callers pass around.
using System;
using UnityEngine;

namespace Rewired
{
	public enum ControllerType { Keyboard, Mouse, Joystick, Custom }

	public enum Pole { Positive, Negative }

	public enum ControllerElementType { Axis, Button }

	public enum AxisRange { Full, Positive, Negative }

	[Flags]
	public enum ModifierKeyFlags { None = 0 }

	public struct ControllerPollingInfo
	{
		public bool success { get; }
		public ControllerType controllerType { get; }
		public ControllerElementType elementType { get; }
		public int elementIdentifierId { get; }
		public string elementIdentifierName { get; }

		internal ControllerPollingInfo(bool success, ControllerType controllerType, ControllerElementType elementType,
			int elementIdentifierId, string elementIdentifierName)
		{
			this.success = success;
			this.controllerType = controllerType;
			this.elementType = elementType;
			this.elementIdentifierId = elementIdentifierId;
			this.elementIdentifierName = elementIdentifierName;
		}
	}

	// A new binding for a map's element map; a pad map has no keyboard keys, so keyboardKey and modifiers go unused.
	public struct ElementAssignment
	{
		internal readonly int elementIdentifierId, actionId, elementMapId;
		internal readonly AxisRange axisRange;
		internal readonly Pole axisContribution;
		internal readonly bool invert;

		public ElementAssignment(ControllerType controllerType, ControllerElementType elementType, int elementIdentifierId,
			AxisRange axisRange, KeyCode keyboardKey, ModifierKeyFlags modifierKeyFlags, int actionId, Pole axisContribution,
			bool invert, int elementMapId)
		{
			this.elementIdentifierId = elementIdentifierId;
			this.axisRange = axisRange;
			this.actionId = actionId;
			this.axisContribution = axisContribution;
			this.invert = invert;
			this.elementMapId = elementMapId;
		}
	}

	public class ControllerStatusChangedEventArgs
	{
		public ControllerType controllerType { get; }
		public int controllerId { get; }
		public Controller controller { get; }

		internal ControllerStatusChangedEventArgs(ControllerType controllerType, int controllerId, Controller controller)
		{
			this.controllerType = controllerType;
			this.controllerId = controllerId;
			this.controller = controller;
		}
	}

	// Marks a field as holding a player id from the given consts type (an editor aid).
	public class PlayerIdPropertyAttribute : PropertyAttribute
	{
		internal readonly Type playerIdsType;

		public PlayerIdPropertyAttribute(Type playerIdsType)
		{
			this.playerIdsType = playerIdsType;
		}
	}
}
