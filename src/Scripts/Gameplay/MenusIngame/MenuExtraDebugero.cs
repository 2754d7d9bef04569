/*
 * Builds a debug menu of buttons and checkboxes from the shared templates. Under ModoEarly it
 * offers only a full PlayerPrefs wipe. Otherwise it offers toggles for unlock and tutorial flags,
 * lock/unlock-all actions for worlds, skins, weapons, power-ups and modes, and read-only
 * statistics rows. Every row goes through the two Opcion overloads, except the editable match
 * counter, which is added directly.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuExtraDebugero : MenuGenerico
{
    public RectTransform contenedorLista;
    public TemplateOpcion templateBoton;
    public TemplateOpcion templateTilde;
    public TemplateOpcion templateBotonConfirm;
    public Traductor.String sBorrarTodo;

    /// <summary>
    /// Static, so the setting persists across scene loads while the process runs.
    /// </summary>
    static bool botsApagados;
    static bool BotsApagados
    {
        get
        {
            return botsApagados;
        }
        // Always unsubscribes first, so sceneLoaded holds at most one subscription, and
        // re-subscribes only while the flag is true.
        set
        {
            botsApagados = value;
            SceneManager.sceneLoaded -= AlCargarEscenaDestruirBots;
            if (botsApagados)
            {
                SceneManager.sceneLoaded += AlCargarEscenaDestruirBots;
            }
        }
    }

    /// <summary>
    /// After each scene load in play mode, destroys every BotBasico, OjoVolador and
    /// TorretaNoTanBasica object that is found.
    /// </summary>
    static void AlCargarEscenaDestruirBots(Scene escenaDestruir, LoadSceneMode modo)
    {
        if (Application.isPlaying)
        {
            foreach (var b in FindObjectsOfType<BotBasico>())
            {
                Destroy(b.gameObject);
            }
            foreach (var b in FindObjectsOfType<OjoVolador>())
            {
                Destroy(b.gameObject);
            }
            foreach (var b in FindObjectsOfType<TorretaNoTanBasica>())
            {
                Destroy(b.gameObject);
            }
        }
    }

    public bool TodosMundosBloqueados
    {
        get
        {
            // Reads as locked when there is no scene list or at most one world is unlocked; the
            // setter does nothing without a scene list.
            return !Navegacion.ListaDeEscenas || Navegacion.ListaDeEscenas.MundosDesbloqueadosCount <= 1;
        }
        set
        {
            if (Navegacion.ListaDeEscenas)
            {
                foreach (var m in Navegacion.ListaDeEscenas.Mundos)
                {
                    if (value)
                    {
                        m.Reset();
                    }
                    else
                    {
                        m.Bloqueado = false;
                    }
                }
            }
        }
    }

    public bool TodosSkinsBloqueados
    {
        get
        {
            // "Locked" means every skin matches its default lock state; an empty list also reads
            // as locked.
            foreach (var s in ConfiguracionShadowBrawlers.ListaDeSkins)
            {
                if (s.bloqueadoPorDefecto != s.Bloqueado)
                {
                    return false;
                }
            }
            return true;
        }
        set
        {
            if (value)
            {
                foreach (var s in ConfiguracionShadowBrawlers.ListaDeSkins)
                {
                    s.Reset();
                }
            }
            else
            {
                foreach (var s in ConfiguracionShadowBrawlers.ListaDeSkins)
                {
                    s.Bloqueado = false;
                }
            }
        }
    }

    public bool TodasArmasBloqueadas
    {
        get
        {
            foreach (var a in ConfiguracionShadowBrawlers.ListaArmas)
            {
                if (a.bloqueadoPorDefecto != a.Bloqueado)
                {
                    return false;
                }
            }
            return true;
        }
        // Restores each weapon's default lock or unlocks all of them. Both branches then set
        // DiccionarioArmas to null.
        set
        {
            if (value)
            {
                foreach (var a in ConfiguracionShadowBrawlers.ListaArmas)
                {
                    a.Bloqueado = a.bloqueadoPorDefecto;
                }
            }
            else
            {
                foreach (var a in ConfiguracionShadowBrawlers.ListaArmas)
                {
                    a.Bloqueado = false;
                }
            }
            ConfiguracionShadowBrawlers.DiccionarioArmas = null;
        }
    }

    public bool TodosPowerUpBloqueados
    {
        get
        {
            foreach (var pu in ConfiguracionShadowBrawlers.ListaPowerUps)
            {
                if (pu.bloqueadoPorDefecto != pu.Bloqueado)
                {
                    return false;
                }
            }
            return true;
        }
        // Mirrors the weapons setter for power-ups, setting DiccionarioPowerUps to null after
        // either branch.
        set
        {
            if (value)
            {
                foreach (var pu in ConfiguracionShadowBrawlers.ListaPowerUps)
                {
                    pu.Bloqueado = pu.bloqueadoPorDefecto;
                }
            }
            else
            {
                foreach (var pu in ConfiguracionShadowBrawlers.ListaPowerUps)
                {
                    pu.Bloqueado = false;
                }
            }
            ConfiguracionShadowBrawlers.DiccionarioPowerUps = null;
        }
    }

    public bool TodosModosBloqueados
    {
        get
        {
            // True when at most one mode is unlocked; the setter resets or unlocks every mode in
            // ModosDeJuego.Q.Modos.
            return ModosDeJuego.ListaDesbloqueados.Count <= 1;
        }
        set
        {
            if (value)
            {
                foreach (var m in ModosDeJuego.Q.Modos)
                {
                    m.Reset();
                }
            }
            else
            {
                foreach (var m in ModosDeJuego.Q.Modos)
                {
                    m.Bloqueado = false;
                }
            }
        }
    }

    private void Awake()
    {
        if (ConfiguracionShadowBrawlers.ModoEarly)
        {
            AwakeEarly();
        }
        else
        {
            AwakeNormal();
        }
        // Runs after either set of options is built, so both layouts are sorted the same way.
        OrdenarMenu(true);
    }

    private void AwakeEarly()
    {
        Opcion(sBorrarTodo, () =>
        {
            PlayerPrefs.DeleteAll();
        }, true);
    }

    private void AwakeNormal()
    {
        // Calls with a getter and a setter become checkboxes; calls with an action become buttons.
        Opcion("Desactivar Enemigos en Challenge", () => BotsApagados, valor => BotsApagados = valor);
        Opcion("Mostrar Siempre Tutorial", () => ConfiguracionShadowBrawlers.ValoresConfigurables.mostrarSiempreTutorialModo.Bool, (valor) => ConfiguracionShadowBrawlers.ValoresConfigurables.mostrarSiempreTutorialModo.Bool = valor);
        Opcion("Zoom Campana Lobby", () => ConfiguracionShadowBrawlers.ValoresConfigurables.zoomCampanaLobby.Bool, (valor) => ConfiguracionShadowBrawlers.ValoresConfigurables.zoomCampanaLobby.Bool = valor);
        Opcion("Saltear lobby en Rematch", () => ConfiguracionShadowBrawlers.ValoresConfigurables.saltearLobbyEnRematch.Bool, (valor) => ConfiguracionShadowBrawlers.ValoresConfigurables.saltearLobbyEnRematch.Bool = valor);
        Opcion("Clear Solo Mode Stats", () => ModoSinglePlayer.ClearAllSingleStat(), true);
        Opcion("Next Round Unlocks World", () => Desbloqueatron.forzarDesbloquearMundo, (valor) => Desbloqueatron.forzarDesbloquearMundo = valor);
        Opcion("Next Round Unlocks Character", () => Desbloqueatron.forzarDesbloquearSkin, (valor) => Desbloqueatron.forzarDesbloquearSkin = valor);
        Opcion("Desbloquear Modo al Final Partida", () => Desbloqueatron.forzarDesbloquearModo, (valor) => Desbloqueatron.forzarDesbloquearModo = valor);
        Opcion("Desbloquear Powerup al Final Partida", () => Desbloqueatron.forzarDesbloquearPowerup, (valor) => Desbloqueatron.forzarDesbloquearPowerup = valor);
        Opcion("Borrar los achievments de steam", () => Achievements.ClearAll());
        Opcion("Worlds Lock All", () => TodosMundosBloqueados = true, true);
        Opcion("Worlds Unlock All", () => TodosMundosBloqueados = false, true);
        Opcion("Skins Lock All", () => TodosSkinsBloqueados = true, true);
        Opcion("Skins Unock All", () => TodosSkinsBloqueados = false, true);
        Opcion("Weapons Lock All", () => TodasArmasBloqueadas = true, true);
        Opcion("Weapons Unock All", () => TodasArmasBloqueadas = false, true);
        Opcion("PowerUps Lock All", () => TodosPowerUpBloqueados = true, true);
        Opcion("PowerUps Unock All", () => TodosPowerUpBloqueados = false, true);
        Opcion("Modes Lock All", () => TodosModosBloqueados = true, true);
        Opcion("Modes Unock All", () => TodosModosBloqueados = false, true);
        // Rows with an empty action and no confirmation are labels. Their numbers are concatenated
        // once here, so they do not update while the menu stays open.
        Opcion("-- Tiempos y Partidos --", () => { }, false);
        Opcion("+ Tiempo Total : " + Desbloqueatron.TiempoGameplay, () => { }, false);

        if (templateTilde)
        {
            var opPartidas = Instantiate(ConfiguracionShadowBrawlers.TemplateOpcion.textoIzqDer, contenedorLista);
            opPartidas.Nombre = "+ Partidas Total (editable)";
            // Editable counter that changes in steps of 5 between 0 and 300. It is added straight
            // to opciones rather than through Opcion.
            opPartidas.Iniciar(() => Desbloqueatron.PartidasCompletadas, val => Desbloqueatron.PartidasCompletadas = val, 5, 0, 300);
            opciones.Add(opPartidas);
        }
        // One row per world, showing the play time recorded for it when the menu was built.
        foreach (var m in Navegacion.ListaDeEscenas.Mundos)
        {
            Opcion("+ Tiempo " + m.nombre + " : " + Desbloqueatron.GetTiempoJugadoMundo(m), () => { }, false);
        }

        Opcion("-- Ojo con esto --", () => { }, false);
        Opcion("Clear ALL Game Data", () => PlayerPrefs.DeleteAll(), true);
        Opcion("Clear Achievements Steam", () => Achievements.ClearAll(), true);
    }

    /// <summary>
    /// Prefers the confirmation template when confirmar is set and the plain template otherwise,
    /// falling back to the other one; with neither assigned, the option is skipped.
    /// </summary>
    private void Opcion(string nombre, System.Action accion, bool confirmar = false)
    {
        TemplateOpcion template = confirmar ? templateBotonConfirm : templateBoton;
        if (!template)
        {
            template = confirmar ? templateBoton : templateBotonConfirm;
        }

        if (template)
        {
            var opcion = Instantiate(template, contenedorLista);
            opcion.Nombre = nombre;
            opcion.Iniciar(accion);
            opciones.Add(opcion);
        }
    }

    private void Opcion(string nombre, System.Func<bool> getValor, System.Action<bool> setValor)
    {
        // Without templateTilde, every checkbox option is silently left out.
        if (templateTilde)
        {
            var opcion = Instantiate(templateTilde, contenedorLista);
            opcion.Nombre = nombre;
            opcion.Iniciar(getValor, setValor);
            opciones.Add(opcion);
        }
    }
}
