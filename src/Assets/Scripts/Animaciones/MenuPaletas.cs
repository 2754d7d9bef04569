/*
 * Lets the player preview and pick a colour palette: the list holds an optional palette-cycling
 * toggle, then one option per palette, and moving up or down applies the highlighted palette at
 * once. Choosing one keeps it and turns cycling off, while Volver restores the palette active when
 * the menu opened.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;

public class MenuPaletas : MenuGenerico {

    public VerticalLayoutGroup padreLista;
    public TemplateOpcion templateOpcionRefe;
    public TemplateOpcion tildeCiclaPaletas;
    public Traductor.String sCiclaPaletas;

    /// <summary>
    /// Palette restored by Volver, which undoes previews; updated when a palette is chosen.
    /// </summary>
    private int paletaInicial;
    private TemplateOpcion opciclapaletas;

    private bool CiclaPaletas { get => ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool; set => ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool = value; }

    public override void Volver()
    {
        PaletasDeColores.IndiceActual = paletaInicial;
        base.Volver();
    }

    void Awake()
    {
        if (tildeCiclaPaletas)
        {
            opciclapaletas = Instantiate(tildeCiclaPaletas, padreLista.transform);
            opciclapaletas.Iniciar(() => CiclaPaletas, valor => CiclaPaletas = valor);
            opciclapaletas.Nombre = sCiclaPaletas;
            opciones.Add(opciclapaletas);
        }

        paletaInicial = PaletasDeColores.IndiceActual;
        if (templateOpcionRefe)
        {
            for (int i = 0; i < PaletasDeColores.CantidadDePaletas; i++)
            {
                // Each palette gets a clone, except that when the template sits in the scene the
                // last palette reuses the template and moves it to the end: with 4 palettes,
                // options 0-2 are clones and 3 is the template.
                var creado = (templateOpcionRefe.gameObject.scene.rootCount == 0) | (i < PaletasDeColores.CantidadDePaletas - 1) ? Instantiate(templateOpcionRefe, padreLista.transform) : templateOpcionRefe;
                if(templateOpcionRefe.gameObject.scene.rootCount > 0 && i >= PaletasDeColores.CantidadDePaletas - 1) creado.transform.SetAsLastSibling();
                creado.Iniciar(() => ElegirPaleta());
                creado.Nombre = PaletasDeColores.Q[i].NombreVisible;
                opciones.Add(creado);
            }
        }

        OrdenarMenu(true);
        ControlEventos.AlAbajo.AddListener(MostrarPaleta);
        ControlEventos.AlArriba.AddListener(MostrarPaleta);

        if(!CiclaPaletas || !tildeCiclaPaletas)
            IndexOpcionSeleccionada = paletaInicial + (opciclapaletas ? 1 : 0);
    }

    private void MostrarPaleta()
    {
        // The toggle row previews nothing; for palette rows the offset is removed to get the
        // palette index.
        if(OpcionSeleccionada != opciclapaletas)
        PaletasDeColores.IndiceActual = IndexOpcionSeleccionada - (opciclapaletas ? 1: 0);
    }

    private void ElegirPaleta()
    {
        paletaInicial = PaletasDeColores.IndiceActual;
        CiclaPaletas = false;
        enabled = false;
    }
}
