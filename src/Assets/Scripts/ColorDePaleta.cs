/*
 * Tints the SpriteRenderer, Image, Text or ParticleSystem on the same object with the serialized
 * indexed palette color, keeping each target's own alpha. It also runs in edit mode, so changes
 * show in the editor. Awake and the context menu both call AplicarColor, which fetches the
 * components again each time. On a camera, OnPreRender saves the clear flags, sets them to Nothing
 * and clears by hand with the current palette's dark scenery color. OnPostRender then restores the
 * saved flags, so the two must run as a pair around each render.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Aplica el color de paleta seleccionado a las cosas
/// </summary>
[ExecuteInEditMode]
[DisallowMultipleComponent]
public class ColorDePaleta : MonoBehaviour, InstantReplay.IInstantReplayKeep
{
    [SerializeField]
    private ColorIndexado color = new ColorIndexado(2, false);
    /// <summary>
    /// The setter copies into the existing value through Set instead of replacing the field, and it
    /// does not reapply the color, so call AplicarColor afterwards.
    /// </summary>
    public ColorIndexado Color { get => color; set => color.Set(value); }

    private SpriteRenderer sr;
    private Image img;
    private Text txt;
    private ParticleSystem pSys;
    private ParticleSystem.MainModule pSysMainModulo;

    private bool paletaJugador;
    private Camera camara;
    private CameraClearFlags clearFlags;

    private void Awake()
    {
        AplicarColor();
    }

    [ContextMenu("Aplicar Color")]
    public void AplicarColor()
    {
        sr = GetComponent<SpriteRenderer>();
        img = GetComponent<Image>();
        txt = GetComponent<Text>();
        pSys = GetComponent<ParticleSystem>();

        // Aplicarle a los renderers
        if (sr)
            sr.color = ((UnityEngine.Color)color).ColorAlfa(sr.color.a);
        if (img)
            img.color = ((UnityEngine.Color)color).ColorAlfa(img.color.a);
        if (txt)
            txt.color = ((UnityEngine.Color)color).ColorAlfa(txt.color.a);
        if (pSys)
        {
            pSysMainModulo = pSys.main;
            ParticleSystem.MinMaxGradient c = pSysMainModulo.startColor;
            // Only the max end of the start-color gradient is tinted. For a
            // random-between-two-colors start color, colorMin keeps its old value.
            c.colorMax = ((UnityEngine.Color)color).ColorAlfa(c.colorMax.a);
            pSysMainModulo.startColor = c;
        }
    }

    private void OnPreRender()
    {
        if (!camara)
            camara = GetComponent<Camera>();
        if (camara)
        {
            // The saved flags are what OnPostRender puts back after this camera has rendered.
            clearFlags = camara.clearFlags;
            camara.clearFlags = CameraClearFlags.Nothing;

            // Depth is cleared when the saved flags were Color or Depth, and color only when they
            // were Color. With Skybox or Nothing saved, nothing is cleared and no skybox is drawn,
            // because the flags are now Nothing.
            GL.Clear(
                clearFlags == CameraClearFlags.Color || clearFlags == CameraClearFlags.Depth,
                clearFlags == CameraClearFlags.Color,
                PaletasDeColores.Actual.escenario[PaletasDeColores.Actual.indiceOscuridad]
            );
        }
    }
    private void OnPostRender()
    {
        if (!camara)
            camara = GetComponent<Camera>();
        if (camara)
        {
            camara.clearFlags = clearFlags;
        }
    }
}
