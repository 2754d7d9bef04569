/*
 * Builds the main menu from up to five option entries. Each entry that is assigned and active in
 * the scene gets a click handler and a localized label, and is appended to the inherited option
 * list; the menu is then ordered. Every handler ignores clicks while Transicion.Activa is true,
 * otherwise turns this component off and hands off to Navegacion to change scene or close the app.
 * Labels are set again on each language change, through a listener added in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;

public class MenuPrincipal : MenuGenerico
{
    public TemplateOpcion solo;
    public TemplateOpcion multiplayer;
    public TemplateOpcion options;
    public TemplateOpcion creditos;
    public TemplateOpcion salir;

    [Header("Misc")]
    [SceneAssetPathAsString] public string escenaOpciones;
    [SceneAssetPathAsString] public string escenaCreditos;
    [Header("Nombre")]
    public Traductor.String sSolo = (Traductor.String)"portada/solo";
    public Traductor.String sMultiplayer = (Traductor.String)"portada/multiplayer";
    public Traductor.String sOptions = (Traductor.String)"portada/options";
    public Traductor.String sCreditos = (Traductor.String)"portada/credits";
    public Traductor.String sSalir = (Traductor.String)"portada/exit";
    /// <summary>
    /// when true, Awake runs ChequearAchsDeColeccion before building the menu
    /// </summary>
    public bool chequearAchsDeColeccion = true;

    void AlCambiarIdioma()
    {
        // the null checks let any of the five slots be left empty in the inspector
        if (solo) solo.Nombre = sSolo;
        if (multiplayer) multiplayer.Nombre = sMultiplayer;
        if (options) options.Nombre = sOptions;
        if (creditos) creditos.Nombre = sCreditos;
        if (salir) salir.Nombre = sSalir;
    }
    void OnDestroy()
    {
        Traductor.AlCambiarIdioma.RemoveListener(AlCambiarIdioma);
    }

    void ChequearAchsDeColeccion()
    {
        // an item counts when it is locked by default but no longer locked; weapons and power-ups
        // go to DesbloquearAchColectable, while skins go to DesbloquearAchSkin and come from
        // Skin.ListaDesbloqueados
        foreach (var w in ConfiguracionShadowBrawlers.ListaArmaDisponibles)
        {
            // si debiera estar bloqueado pero esta desbloqueado cuando no deberia
            if (w.bloqueadoPorDefecto && !w.Bloqueado)
            {
                Desbloqueatron.DesbloquearAchColectable(w);
            }
        }
        foreach (PowerUp p in ConfiguracionShadowBrawlers.ListaPowerUpsDisponibles)
        {
            // si debiera estar bloqueado pero esta desbloqueado cuando no deberia
            if (p.bloqueadoPorDefecto && !p.Bloqueado)
            {
                Desbloqueatron.DesbloquearAchColectable(p);
            }
        }
        foreach (Skin s in Skin.ListaDesbloqueados)
        {
            // si debiera estar bloqueado pero esta desbloqueado cuando no deberia
            if (s.bloqueadoPorDefecto && !s.Bloqueado)
            {
                Desbloqueatron.DesbloquearAchSkin(s);
            }
        }
    }

    void Awake()
    {
        if (chequearAchsDeColeccion) ChequearAchsDeColeccion();


        // registered here and removed in OnDestroy, so a destroyed menu is not called on a
        // language change
        Traductor.AlCambiarIdioma.AddListener(AlCambiarIdioma);

        // poner todas las opciones que van (excepto la extension) es esto o codigo? 
        // lo pongo todo aca porque sino no lo voy a encontrar
        // ademas tiene sonentido y fue mas rapido quedarse con el setter 
        // que implemntar la interfaz de que cada opcion se auto activa
        if (solo && solo.gameObject.activeSelf)
        {
            // an entry inactive at Awake is never added to opciones, so it stays out of the
            // ordering even if activated later
            solo.Iniciar(() =>
            {
                if (!Transicion.Activa)
                {
                    // enabled is cleared only after the transition check passes, so a click
                    // dropped during a transition leaves the menu usable
                    enabled = false;
                    Navegacion.DoNavegarAMenuSolo();
                }
            });
            solo.Nombre = sSolo;
            opciones.Add(solo);
        }

        if (multiplayer && multiplayer.gameObject.activeSelf)
        {
            multiplayer.Iniciar(() =>
            {
                if (!Transicion.Activa)
                {
                    enabled = false;
                    Navegacion.DoNavegarAMenuVersus();
                }
            });
            multiplayer.Nombre = sMultiplayer;
            opciones.Add(multiplayer);
        }

        if (options && options.gameObject.activeSelf)
        {
            options.Iniciar(() =>
            {
                if (!Transicion.Activa)
                {
                    enabled = false;
                    Navegacion.DoNavegar(escenaOpciones);
                }
            });
            options.Nombre = sOptions;
            opciones.Add(options);
        }

        if (creditos && creditos.gameObject.activeSelf)
        {
            creditos.Iniciar(() =>
            {
                if (!Transicion.Activa)
                {
                    enabled = false;
                    Navegacion.DoNavegar(escenaCreditos);
                }
            });
            creditos.Nombre = sCreditos;
            opciones.Add(creditos);
        }

        if (salir && salir.gameObject.activeSelf)
        {
            salir.Iniciar(() =>
            {
                if (!Transicion.Activa)
                {
                    enabled = false;
                    Navegacion.DoCerrarAplicacion();
                }
            });
            salir.Nombre = sSalir;
            opciones.Add(salir);
        }

        // runs once, after every active entry has been added in the order solo, multiplayer,
        // options, credits, exit
        OrdenarMenu(true);
    }
}
