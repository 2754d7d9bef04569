/*
 * An options menu that wires each assigned option entry either to open a submenu or, for language,
 * to read and write the translator's current index, then sorts the entries. Opening a submenu
 * instantiates a copy, disables this menu, and returns once the copy becomes disabled. A closed
 * copy is disabled and destroyed after its canvas turns off. Back either closes the open submenu
 * or, with none open, disables this menu and raises the close event.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MenuOpciones : MenuGenerico
{
    public UnityEvent AlCerrar;
    public MivoroPlayerPrefsVariable debugEnEarly = new MivoroPlayerPrefsVariable(false);

    public MenuControles menuControles;
    public MenuPaletas menuPaleta;
    public MenuGraficos menuGraficos;
    public MenuAudio menuAudio;
    public MenuExtraDebugero menuDebugero;
    public string sDebugero = "Debug";
    private MenuGenerico menuAbierto;

    private int idiomaInicial;

    public TemplateOpcion controles, paleta, graficos, idioma, debugero, audio;

    int Idioma { get => Traductor.ActualIndex; set => Traductor.ActualIndex = value; }
    void Awake()
    {
        if (Canvas) Canvas.worldCamera = Camera.main;

        if (controles)
        {
            controles.Iniciar(() => AbrirMenu(menuControles));
            opciones.Add(controles);
        }
        if (paleta)
        {
            paleta.Iniciar(() => AbrirMenu(menuPaleta));
            opciones.Add(paleta);
        }
        if (graficos)
        {
            graficos.Iniciar(() => AbrirMenu(menuGraficos));
            opciones.Add(graficos);
        }

        if (audio)
        {
            audio.Iniciar(() => AbrirMenu(menuAudio));
            opciones.Add(audio);
        }

        if (idioma)
        {
            idioma.Iniciar(
                () => Idioma,
                delegate (int valor) { Idioma = valor; },
                Traductor.Keys, true
            );
            opciones.Add(idioma);
        }
        // The debug entry is added only when it and its menu are both set, and either early mode
        // is off or the saved flag allows it. A zero root count means the template is not in a
        // loaded scene, so it is cloned under the controls entry's parent, or this transform,
        // before use.
        if(debugero && menuDebugero) if(!ConfiguracionShadowBrawlers.ModoEarly || debugEnEarly.Bool)
        if (debugero.gameObject.scene.rootCount == 0)
        {
            debugero = Instantiate(debugero, controles ? controles.transform.parent : transform);
            debugero.Nombre = sDebugero;
            debugero.Iniciar(() => AbrirMenu(menuDebugero));
            opciones.Add(debugero);
        }

        OrdenarMenu(true);

    }

    private void AbrirMenu(MenuGenerico menu)
    {
        if (menuAbierto) CerrarOtroMenu(menuAbierto);
        menuAbierto = Instantiate(menu);
        if (menuAbierto.Canvas && Canvas) menuAbierto.Canvas.worldCamera = Canvas.worldCamera;
        if (controlDefault) menuAbierto.controlDefault = controlDefault;
        enabled = false;
        menuAbierto.enabled = true;
        // If the submenu disables itself, this coroutine calls Volver, which re-enables this menu.
        StartCoroutine(Mivoro.EsperarFalseYEntonces(
            () => menuAbierto ? menuAbierto.enabled : false,
            delegate { if (menuAbierto) Volver(); }
            ));
    }

    private void CerrarOtroMenu(MenuGenerico cerrando)
    {
        cerrando.enabled = false;
        cerrando.StartCoroutine(Mivoro.EsperarFalseYEntonces(
            () => cerrando.Canvas ? cerrando.Canvas.enabled : false,
            delegate {
                // Destruction is deferred until the closing menu's canvas is disabled.
                Destroy(cerrando.gameObject);
            }));
    }

    public override void Volver()
    {
        // Back does nothing while a transition is active; on every other path base.Volver still
        // runs.
        if (Transicion.Activa) return;
        if (menuAbierto)
        {
            // A submenu awaiting confirmation stays open.
            if (!menuAbierto.Confirmacion)
            {
                enabled = true;
                CerrarOtroMenu(menuAbierto);
                menuAbierto = null;
            }
        }    
        else if (!idioma || !idioma.Confirmacion)
        {
            enabled = false;
            AlCerrar.Invoke();
        }
        
        base.Volver();
    }
}
