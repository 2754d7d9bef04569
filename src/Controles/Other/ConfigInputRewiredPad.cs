/*
 * Builds the gamepad rebinding options of a control settings submenu for InputRewiredPad controls,
 * using Rewired. A generator registered by control type first checks that Rewired is ready and a
 * joystick is present, then gathers one joystick map per category for the player. For each
 * user-assignable action it finds or creates an element map, and adds a menu option with a label
 * function and an assign function. Both factories add listeners to AlRecargarControles that fetch
 * the map and binding again, so their closures follow reloaded controls. The menu's AlClear event
 * removes those listeners.
 */
using UnityEngine;
using Rewired;

public static class ConfigInputRewiredPad
{
    /// <summary>
    /// Runs once at load, so the generator is in Controles.generadoresConfig under the
    /// InputRewiredPad type before any menu looks for it.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    static void Registrar()
    {
        Controles.generadoresConfig.Add(typeof(InputRewiredPad), Generador);
    }

    readonly static Traductor.String conectarPad = (Traductor.String)"controles/connectpad";
    readonly static Traductor.String vibracionText = (Traductor.String)"controles/vibracion";
    readonly static Traductor.String rewiredNotInit = (Traductor.String)"rewired/notinit";

    /// <summary>
    /// Shared static state that is cleared on each generation. It keeps the first JoystickMap seen
    /// for each categoryId, so all actions in one category read and write the same map.
    /// </summary>
    static System.Collections.Generic.Dictionary<int, JoystickMap> mapasParaConfig = new System.Collections.Generic.Dictionary<int, JoystickMap>();

    static void Generador(SubmenuConfigControl menu, ControlGenerico generico)
    {
        // With Rewired not ready or no joystick connected, the menu only shows a notice and builds
        // no options.
        if(!ReInput.isReady)
        {
            menu.Notificacion = rewiredNotInit;
            return;
        }
        if(ReInput.controllers.joystickCount == 0)
        {
            menu.Notificacion = conectarPad;
            return;
        }

        InputRewiredPad configui = generico as InputRewiredPad;
        TemplateOpcion basev = menu.opcionBase;
        // Starts with the first system joystick and switches to the player's own first joystick
        // when the player has one. This joystick is the one the assign functions poll.
        Rewired.Joystick joystick = ReInput.controllers.Joysticks[0];

        if(configui.Player != null && configui.Player.controllers.joystickCount > 0)
        {
            joystick = configui.Player.controllers.Joysticks[0];
        }

        mapasParaConfig.Clear();
        if(configui.Player == null)
        {
            menu.Notificacion = conectarPad;
            return;
        }
        foreach (JoystickMap map in configui.Player.controllers.maps.GetAllMaps<JoystickMap>())
        {
            // When a category has duplicate maps, only the first one is used.
            if(!mapasParaConfig.ContainsKey(map.categoryId))
                mapasParaConfig.Add(map.categoryId, map);
        }

        if(basev)
        {
            // Hides the template only when its scene has root objects.
            if(basev.gameObject.scene.rootCount > 0)
            {
                basev.gameObject.SetActive(false);
            }

            foreach (InputAction ia in ReInput.mapping.Actions)
            {
                if(ia.userAssignable)
                {
                    ActionElementMap match = null;
                    // The first map holding a binding for the action wins.
                    foreach (JoystickMap joy in mapasParaConfig.Values)
                    {
                        match = joy.GetFirstElementMapWithAction(ia.id);
                        if(match != null)
                            break;
                    }
                    if(match == null)
                    {
                        // With no binding anywhere, an empty button element map (element id -1) is
                        // created in the action's category map. The option then always has a match
                        // to show and to replace.
                        mapasParaConfig[ia.categoryId].CreateElementMap(ia.id, Pole.Positive, -1, ControllerElementType.Button, AxisRange.Full, false, out match);
                    }

                    string nameaccion = ia.descriptiveName;
                    // A descriptive name "A+B" gives the translation of "controles/A" followed by
                    // that of "controles/B". Any parts after the second are ignored.
                    string txto = Traductor.Actual[$"controles/{nameaccion.Split('+')[0]}"];
                    if(nameaccion.IndexOf('+') >= 0)
                    {
                        txto += Traductor.Actual[$"controles/{nameaccion.Split('+')[1]}"];
                    }

                    TemplateOpcion opcvacia = menu.OpcionControl(basev,
                        txto,
                        FactoryTextoElementoAsignado(match, menu, configui),
                        AsignarValorRewiredFactory(mapasParaConfig[ia.categoryId], match, joystick, configui)
                    );

                    // Attaches a preview animation for known actions. Any other id gets none.
                    switch (ia.id)
                    {
                        case InputActions.Jump:
                        case InputActions.ALTJump:
                            menu.AnimDeOpcion(opcvacia, menu.animSaltar);
                            break;
                        case InputActions.Attack:
                        case InputActions.ALTAttack:
                            menu.AnimDeOpcion(opcvacia, menu.animAtacar);
                            break;
                        case InputActions.Block:
                        case InputActions.ALTBlock:
                            menu.AnimDeOpcion(opcvacia, menu.animEscudo);
                            break;
                        case InputActions.Dash:
                        case InputActions.ALTDash:
                            menu.AnimDeOpcion(opcvacia, menu.animDash);
                            break;
                        case InputActions.Run:
                            menu.AnimDeOpcion(opcvacia, menu.animCorre);
                            break;
                        case InputActions.Taunt:
                            menu.AnimDeOpcion(opcvacia, menu.animBailar);
                            break;
                    }
                }
            }
            // Clearing the menu drops every reload listener, including those the factories added.
            menu.AlClear.AddListener(configui.AlRecargarControles.RemoveAllListeners);
        }
    }

    /// <summary>
    /// The label function reads the captured match on each call, and the reload listener reassigns
    /// it. The label therefore shows the current binding, or sSinAsignar while the element id is
    /// -1.
    /// </summary>
    static System.Func<string> FactoryTextoElementoAsignado(ActionElementMap match, SubmenuConfigControl menu, InputRewiredPad rewiredpad)
    {
        ControllerMap mapacontrols = match.controllerMap;
        int actionId = match.actionId;
        UnityEngine.Events.UnityAction a = () => {
            mapacontrols = rewiredpad.Player.controllers.maps.GetFirstMapInCategory<JoystickMap>
            (mapacontrols.controllerId, mapacontrols.categoryId);
            // Searches all of the player's maps for the action, not only mapacontrols.
            match = rewiredpad.Player.controllers.maps.GetFirstElementMapWithAction(actionId, false);
            if(match == null)
            {
                mapacontrols.CreateElementMap(actionId, Pole.Positive, -1, ControllerElementType.Button, AxisRange.Full, false, out match);
            }
        };
        rewiredpad.AlRecargarControles.AddListener(a);
        return () => (match != null && match.elementIdentifierId != -1) ?
                        match.elementIdentifierName :
                        menu.sSinAsignar.ToString();
    }

    /// <summary>
    /// Returns a function to call repeatedly while waiting for input. It returns false until an
    /// accepted element is pressed, then rebinds and returns true.
    /// </summary>
    static System.Func<bool> AsignarValorRewiredFactory(JoystickMap map, ActionElementMap match, Rewired.Joystick currentJoystick, InputRewiredPad rewiredpad)
    {
        int actionId = match.actionId;
        UnityEngine.Events.UnityAction a = () => {
            map = rewiredpad.Player.controllers.maps.GetFirstMapInCategory<JoystickMap>
                (currentJoystick.id, map.categoryId);
            match = map.GetFirstElementMapWithAction(actionId, false);
            if(match == null)
            {
                map.CreateElementMap(actionId, Pole.Positive, -1, ControllerElementType.Button, AxisRange.Full, false, out match);
            }
        };
        rewiredpad.AlRecargarControles.AddListener(a);
        return () => {
            // Only the joystick chosen during generation is polled.
            ControllerPollingInfo pollingInfo = ReInput.controllers.polling.PollControllerForFirstElementDown(ControllerType.Joystick, currentJoystick.id);
            if (pollingInfo.success)
            {
                // D-Pad, Start and stick axes cannot be bound. Returning false keeps the menu
                // waiting.
                if (pollingInfo.elementIdentifierName.Contains("D-Pad") || pollingInfo.elementIdentifierName.Contains("Start")) return false;
                if (pollingInfo.elementType == ControllerElementType.Axis && pollingInfo.elementIdentifierName.Contains("Stick")) return false;
                
                // Passing match.id makes ReplaceElementMap overwrite the action's existing element
                // map instead of adding another.
                ElementAssignment newBinding = new ElementAssignment(pollingInfo.controllerType, 
                        pollingInfo.elementType, 
                        pollingInfo.elementIdentifierId,
                        AxisRange.Full,
                        KeyCode.None,
                        ModifierKeyFlags.None,
                        match.actionId,
                        Pole.Positive,                        
                        false, match.id);
                // Pressing Back unbinds the action: element id -1 leaves it unassigned, which the
                // label shows as sSinAsignar.
                if(pollingInfo.elementIdentifierName.Contains("Back"))
                {
                    newBinding = new ElementAssignment(ControllerType.Joystick, 
                        ControllerElementType.Button, 
                        -1,
                        AxisRange.Full,
                        KeyCode.None,
                        ModifierKeyFlags.None,
                        match.actionId,
                        Pole.Positive,                        
                        false, match.id);
                }

                map.ReplaceElementMap(newBinding);
                return true;
            }
            return false;
        };
    }
}
