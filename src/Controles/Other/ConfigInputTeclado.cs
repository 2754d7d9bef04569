/*
 * Builds the keyboard section of the controls settings menu. At runtime load, Registrar maps the
 * InputTeclado type to Generador in Controles.generadoresConfig. Generador asks the menu for one
 * option per binding, passing the template together with a label, a getter that shows the current
 * KeyCode and a setter built by AsignarValorTecladoFactory, and gives some options a preview
 * animation. Each setter reads the key pressed in the current frame through NuevoValorTeclado and
 * writes it into the InputTeclado instance the options were built for.
 */
using UnityEngine;

public static class ConfigInputTeclado
{
    [RuntimeInitializeOnLoadMethod]
    static void Registrar()
    {
        Controles.generadoresConfig.Add(typeof(InputTeclado), Generador);
    }

    static void Generador(SubmenuConfigControl menu, ControlGenerico generico)
    {
            // configui is captured by every getter and setter below, so all options read and write
            // this one instance.
            InputTeclado configui = generico as InputTeclado;
            TemplateOpcion basev = menu.opcionBase;

            if(basev)
            {
                // A prefab asset's scene holds no roots, so only a template placed in a loaded
                // scene gets hidden; an asset is left as it is.
                if(basev.gameObject.scene.rootCount > 0)
                {
                    basev.gameObject.SetActive(false);
                }
                
                menu.OpcionControl(basev, menu.sArriba, () => configui.TeclaArriba.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaArriba = valor; })
                );

                // The returned option is kept only to attach a preview animation. Bindings without
                // an animation ignore the return value.
                TemplateOpcion opcvacia = menu.OpcionControl(basev, menu.sDer, () => configui.TeclaDerecha.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaDerecha = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animCorre);

                menu.OpcionControl(basev, menu.sAbajo, () => configui.TeclaAbajo.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaAbajo = valor; })
                );

                opcvacia = menu.OpcionControl(basev, menu.sIzq, () => configui.TeclaIzquierda.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaIzquierda = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animCorre);

                opcvacia = menu.OpcionControl(basev, menu.sSaltar, () => configui.TeclaSaltar.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaSaltar = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animSaltar);
                
                opcvacia = menu.OpcionControl(basev, menu.sAtacar, () => configui.TeclaAtacar.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaAtacar = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animAtacar);

                menu.OpcionControl(basev, menu.sCamuflar, () => configui.TeclaCamuflar.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaCamuflar = valor; })
                );

                opcvacia = menu.OpcionControl(basev, menu.sEscudo, () => configui.TeclaEscudar.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaEscudar = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animEscudo);

                opcvacia = menu.OpcionControl(basev, menu.sDash, () => configui.TeclaDashear.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaDashear = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animDash);

                opcvacia = menu.OpcionControl(basev, menu.sTaunt, () => configui.TeclaBailar.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaBailar = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animBailar);


                // From here on every binding is an alternative key, labelled by appending
                // sAlternativo. The dash alternative leaves out true, so unlike the others Escape
                // cannot clear it.
                opcvacia = menu.OpcionControl(basev, menu.sDash + menu.sAlternativo, () => configui.TeclaDashearAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaDashearAlt = valor; })
                );
                menu.AnimDeOpcion(opcvacia, menu.animDash);

                menu.OpcionControl(basev, menu.sArriba + menu.sAlternativo, () => configui.TeclaArribaAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaArribaAlt = valor; }, true)
                );

                opcvacia = menu.OpcionControl(basev, menu.sDer + menu.sAlternativo, () => configui.TeclaDerechaAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaDerechaAlt = valor; }, true)
                );
                menu.AnimDeOpcion(opcvacia, menu.animCorre);

                menu.OpcionControl(basev, menu.sAbajo + menu.sAlternativo, () => configui.TeclaAbajoAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaAbajoAlt = valor; }, true)
                );

                opcvacia = menu.OpcionControl(basev, menu.sIzq + menu.sAlternativo, () => configui.TeclaIzquierdaAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaIzquierdaAlt = valor; }, true)
                );
                menu.AnimDeOpcion(opcvacia, menu.animCorre);

                menu.OpcionControl(basev, menu.sPausa + menu.sAlternativo, () => configui.TeclaPausaAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaPausaAlt = valor; }, true)
                );

                menu.OpcionControl(basev, menu.sAceptar + menu.sAlternativo, () => configui.TeclaAceptarAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaAceptarAlt = valor; }, true)
                );

                menu.OpcionControl(basev, menu.sVolver + menu.sAlternativo, () => configui.TeclaVolverAlt.ToString(),
                    AsignarValorTecladoFactory((KeyCode valor) => { configui.TeclaVolverAlt = valor; }, true)
                );
            }
    }

    /// <summary>
    /// Builds a setter that returns false when nothing was assigned and true once a key has been
    /// written through asignar. Return and the absence of a key are refused. Escape clears the
    /// binding to KeyCode.None only when permiteVaciar is set, and is refused otherwise. Example:
    /// pressing Escape on an alternative-key option stores None and returns true.
    /// </summary>
    static System.Func<bool> AsignarValorTecladoFactory(System.Action<KeyCode> asignar, bool permiteVaciar = false)
    {
        return () => {
            KeyCode teclamovien = NuevoValorTeclado();
            if(teclamovien == KeyCode.Return || teclamovien == KeyCode.None) return false;
            if(teclamovien == KeyCode.Escape)
            {
                if(permiteVaciar) teclamovien = KeyCode.None;
                else return false;
            }
            asignar(teclamovien);
            return true;
        };
    }

    /// <summary>
    /// Returns the first KeyCode, in enum order, that went down this frame and whose name contains
    /// neither "Mouse" nor "Joystick", or KeyCode.None if there is none. It relies on
    /// Input.GetKeyDown, so it only sees presses from the current frame.
    /// </summary>
    static KeyCode NuevoValorTeclado()
    {
        // anyKeyDown skips the full enum scan on frames with no new press.
        if(Input.anyKeyDown)
        {
            foreach (KeyCode kc in System.Enum.GetValues(typeof(KeyCode)))
            {
                if(Input.GetKeyDown(kc))
                {
                    string kcs = kc.ToString();
                    // Mouse and joystick buttons are KeyCodes too; filtering them out by name
                    // keeps the binding keyboard-only.
                    if(!kcs.Contains("Mouse") && !kcs.Contains("Joystick"))
                    return kc;
                }
            }
        }
        return KeyCode.None;
    }
}
