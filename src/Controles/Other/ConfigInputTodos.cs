/*
 * Registers at runtime load a config-menu generator for InputTodos that builds no options itself
 * and passes the menu to Controles.GenerarOpcionesParaConfiguracion with Controles.Dominante.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Animations;

public static class ConfigInputTodos
{
    [RuntimeInitializeOnLoadMethod]
    static void Registrar()
    {
        Controles.generadoresConfig.Add(typeof(InputTodos), Generador);
    }

    static void Generador(SubmenuConfigControl menu, ControlGenerico generico)
    {
            Controles.GenerarOpcionesParaConfiguracion(menu, Controles.Dominante);
    }
}
