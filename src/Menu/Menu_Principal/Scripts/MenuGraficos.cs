/*
 * Builds the graphics options menu and keeps graphics settings across runs. Awake binds each
 * assigned TemplateOpcion to a getter and setter over Unity's QualitySettings, Screen or the
 * shared configurable values, adds it to the inherited opciones list and then calls OrdenarMenu.
 * The static properties clamp their input, apply it to QualitySettings and save it in PlayerPrefs.
 * CargarQualityLocal feeds any stored keys back through those same setters when the runtime loads,
 * and ClearMemoria deletes the keys so later runs skip them. The fullscreen and resolution indices
 * wrap around and are applied to Screen right away.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Rewired;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

public class MenuGraficos : MenuGenerico
{
    private static readonly string KeyAntiAliasign = "Graficos.AntiAliasign";
    private static readonly string KeyCalidadTexturas = "Graficos.CalidadTexturas";
    private static readonly string KeyVSync = "Graficos.VSync";
    private static readonly string KeyPostProcessing = "Graficos.PostProcessing";
    private static readonly string KeyParticulas = "Graficos.Particulas";
    /// <summary>
    /// The indices match textoFullscreen, whose length of three sets CantFullscreens. The setter
    /// can therefore never pick MaximizedWindow, and if the screen is already in that mode the
    /// getter reads it as 0.
    /// </summary>
    private readonly FullScreenMode[] modosFullscreen = { FullScreenMode.ExclusiveFullScreen, FullScreenMode.FullScreenWindow, FullScreenMode.Windowed, FullScreenMode.MaximizedWindow };
    /// <summary>
    /// -1 means the mode has not yet been read from Screen. The PantallaCompleta getter fills it
    /// lazily.
    /// </summary>
    private int valorPantallaCompleta = -1;

    /// <summary>
    /// Index into particlesBudgetsLevels and particlesDivisionLevel, where 0 is the densest level
    /// (a budget of 2048).
    /// </summary>
    private static int calidadParticulas = 0;
    private static bool postProcessing = true;

    /// <summary>
    /// Array de cantidad de particulas en simultaneos para el raycast budget.
    /// </summary>
    static int[] particlesBudgetsLevels = { 2048, 256, 64, 4 };

    /// <summary>
    /// Array de divisiones de particulas para efectos con MiMonoParticleSystem.
    /// </summary>
    static float[] particlesDivisionLevel = { 1f, 0.75f, 0.5f, 0.25f };

    public TemplateOpcion graficosChiste;

    /// <summary>
    /// Number of gamma steps. Gama turns the stored 0..1 float into a step, for example 0.5 * 17 =
    /// 8.5, floored to 8.
    /// </summary>
    [Header("Misc")]
    public int cantidadBarritasGama = 17;

    /// <summary>
    /// Replaced in Awake by QualitySettings.names, which becomes the list for the quality option.
    /// </summary>
    private string[] opcionesCalidad = { "NoSettings" };

    public TemplateOpcion resolucion;
    public TemplateOpcion gama;
    public TemplateOpcion vsyncTilde;

    public TemplateOpcion calidadGraficos;
    public TemplateOpcion pantallaCompleta;
    public TemplateOpcion calidadTexturasOpc;
    public TemplateOpcion calidadParticulasOpc;
    public TemplateOpcion antiAliasing;
    public TemplateOpcion postprocTilde;

    public Traductor.String[] particlesLevels = { "particulas/level0", "particulas/level1", "particulas/level2", "particulas/level3" };
    public Traductor.String[] textoFullscreen = { "fullscreen/exclusive", "fullscreen/fullwindow", "fullscreen/normalwindow" };

    /// <summary>
    /// Only the stored keys are removed. The values already applied to QualitySettings stay as they
    /// are for this session.
    /// </summary>
    public static void ClearMemoria()
    {
        PlayerPrefs.DeleteKey(KeyAntiAliasign);
        PlayerPrefs.DeleteKey(KeyCalidadTexturas);
        PlayerPrefs.DeleteKey(KeyVSync);
        PlayerPrefs.DeleteKey(KeyPostProcessing);
        PlayerPrefs.DeleteKey(KeyParticulas);
    }

    /// <summary>
    /// Only keys that are present are applied. Each one goes through its property setter, so it is
    /// clamped and written back to PlayerPrefs. VSync is the exception: it is copied straight into
    /// vSyncCount, so any stored integer is used as it is.
    /// </summary>
    [RuntimeInitializeOnLoadMethodAttribute]
    private static void CargarQualityLocal()
    {
        if (PlayerPrefs.HasKey(KeyAntiAliasign))
            AntiAliasign = PlayerPrefs.GetInt(KeyAntiAliasign);

        if (PlayerPrefs.HasKey(KeyCalidadTexturas))
            CalidadTexturas = PlayerPrefs.GetInt(KeyCalidadTexturas);

        if (PlayerPrefs.HasKey(KeyVSync))
            QualitySettings.vSyncCount = PlayerPrefs.GetInt(KeyVSync);

        if (PlayerPrefs.HasKey(KeyPostProcessing))
            PostProcessing = (PlayerPrefs.GetInt(KeyPostProcessing) == 1 ? true : false);

        if (PlayerPrefs.HasKey(KeyParticulas))
            CalidadParticulas = PlayerPrefs.GetInt(KeyParticulas);


    }

    static bool VSync
    {
        // True only when vSyncCount is exactly 1, so a count of 2 reads as off.
        get { return QualitySettings.vSyncCount == 1; }
        set
        {
            QualitySettings.vSyncCount = (value ? 1 : 0);
            PlayerPrefs.SetInt(KeyVSync, QualitySettings.vSyncCount);
        }
    }

    static int CalidadParticulas
    {
        get { return calidadParticulas; }
        set
        {
            // Out-of-range levels are pinned to the ends, for example 7 becomes 3 and gives a
            // budget of 4.
            if (value < 0)
                value = 0;
            else if (value >= particlesBudgetsLevels.Length)
                value = particlesBudgetsLevels.Length - 1;


            calidadParticulas = value;

            PlayerPrefs.SetInt(KeyParticulas, calidadParticulas);

            QualitySettings.particleRaycastBudget = particlesBudgetsLevels[calidadParticulas];
        }
    }

    static int CalidadTexturas
    {
        get { return QualitySettings.masterTextureLimit; }
        set
        {
            // Clamped to 0..8 here, although the menu option in Awake is bound with 0 and 3.
            if (value < 0)
                value = 0;
            else if (value > 8)
                value = 8;


            QualitySettings.masterTextureLimit = value;

            PlayerPrefs.SetInt(KeyCalidadTexturas, QualitySettings.masterTextureLimit);
        }
    }

    static int AntiAliasign
    {
        get { return QualitySettings.antiAliasing; }
        set
        {
            // No rounding happens here. The lambda bound in Awake is what snaps menu input to
            // powers of two.
            QualitySettings.antiAliasing = value;

            PlayerPrefs.SetInt(KeyAntiAliasign, QualitySettings.antiAliasing);
        }
    }

    public static bool PostProcessing
    {
        get { return postProcessing; }
        private set
        {
            postProcessing = value;

            // Only the first PostProcessingBehaviour found is toggled. If there is none, only the
            // field and the pref change.
            PostProcessingBehaviour post = FindObjectOfType<PostProcessingBehaviour>();
            if (post)
                post.enabled = postProcessing;

            PlayerPrefs.SetInt(KeyPostProcessing, (postProcessing ? 1 : 0));
        }
    }

    private bool CiclaPaletas
    {
        get { return ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool; }
        set { ConfiguracionShadowBrawlers.ValoresConfigurables.ciclaPaletas.Bool = value; }
    }

    private int PantallaCompleta
    {
        get
        {
            // IndexOf returns -1 for a mode missing from modosFullscreen, and the range check
            // below then falls back to 0.
            if (valorPantallaCompleta == -1)
                valorPantallaCompleta = Array.IndexOf(modosFullscreen, Screen.fullScreenMode);

            if (valorPantallaCompleta < 0 || valorPantallaCompleta >= CantFullscreens)
                valorPantallaCompleta = 0;


            return valorPantallaCompleta;
        }
        set
        {
            // Wraps in both directions with three modes: -1 gives ((-1 % 3) + 3) % 3 = 2
            // (Windowed), and 3 gives 0.
            valorPantallaCompleta = ((value % CantFullscreens) + CantFullscreens) % CantFullscreens;
            Screen.fullScreenMode = modosFullscreen[valorPantallaCompleta];
        }
    }

    private int CantFullscreens
    {
        get
        {
            return textoFullscreen.Length;
        }
    }

    /// <summary>
    /// Nombre en texto de la posición actual del fullscreen.
    /// </summary>
    private string NombreFullScreen
    {
        get
        {
            return textoFullscreen[PantallaCompleta];
        }
    }

    private int Gama
    {
        // Stored 0.47 with 17 steps: 0.47 * 17 = 7.99, floored to 7, so a saved value can read one
        // step lower than the one that was set.
        get { return Mathf.FloorToInt(ConfiguracionShadowBrawlers.ValoresConfigurables.gama.Float * cantidadBarritasGama); }
        set { ConfiguracionShadowBrawlers.ValoresConfigurables.gama.Float = (float)value / (float)cantidadBarritasGama; }
    }

    /// <summary>
    /// Index into the QualitySettings.names order that Awake gives the option as its labels.
    /// </summary>
    private int OpcionCalidad
    {
        get { return QualitySettings.GetQualityLevel(); }
        set { QualitySettings.SetQualityLevel(value); }
    }

    private int indexResolucionSeleccionada;
    private int IndexResolucionSeleccionada
    {
        get
        {
            return indexResolucionSeleccionada;
        }
        set
        {
            // Same wrap as PantallaCompleta. Awake binds this option only when the resolution list
            // is non-empty.
            indexResolucionSeleccionada = ((value % Screen.resolutions.Length) + Screen.resolutions.Length) % Screen.resolutions.Length;

            if (Screen.resolutions.Length != 0)
                Screen.SetResolution(Screen.resolutions[indexResolucionSeleccionada].width, Screen.resolutions[indexResolucionSeleccionada].height, modosFullscreen[PantallaCompleta], Screen.resolutions[indexResolucionSeleccionada].refreshRate);
        }
    }

    private void Awake()
    {
        opcionesCalidad = QualitySettings.names;

        if (graficosChiste)
        {
            graficosChiste.Iniciar(() => CiclaPaletas, (bool valor) => { CiclaPaletas = valor; });
            opciones.Add(graficosChiste);
        }

        if (pantallaCompleta)
        {
            List<string> strs = new List<string>();
            foreach (Traductor.String str in textoFullscreen)
                strs.Add(str);

            pantallaCompleta.Iniciar(() => { return PantallaCompleta; }, (int valor) => { PantallaCompleta = valor; }, 1, 0, CantFullscreens - 1, true, () => NombreFullScreen);
            opciones.Add(pantallaCompleta);
        }

        if (resolucion && Screen.resolutions.Length != 0)
        {
            List<string> resoluciones = new List<string>();

            // Stays 0 when no listed resolution matches the current one.
            indexResolucionSeleccionada = 0;
            int indexRes = 0;
            foreach (Resolution res in Screen.resolutions)
            {
                // indexRes advances only on non-matches. For the list [A, B, C] with B current: A
                // gives indexRes 1, and B matches with index 1.
                if (res.height == Screen.currentResolution.height && res.width == Screen.currentResolution.width && res.refreshRate == Screen.currentResolution.refreshRate)
                    indexResolucionSeleccionada = indexRes;
                else
                    indexRes++;

                // Labels look like "1920x1080 @ 60hz", in the same order as Screen.resolutions.
                resoluciones.Add(res.width + "x" + res.height + " @ " + res.refreshRate + "hz");
            }

            resolucion.Iniciar(() => { return IndexResolucionSeleccionada; }, (int valor) => { IndexResolucionSeleccionada = valor; }, resoluciones, false);
            opciones.Add(resolucion);
        }

        if (vsyncTilde)
        {
            vsyncTilde.Iniciar(() => VSync, (bool valor) => { VSync = valor; });
            opciones.Add(vsyncTilde);
        }

        if (gama)
        {
            gama.Iniciar(() => Gama, (int valor) => { Gama = valor; }, cantidadBarritasGama, false);
            opciones.Add(gama);
        }

        if (calidadGraficos)
        {
            calidadGraficos.Iniciar(() => OpcionCalidad, (int valor) => OpcionCalidad = valor, new List<string>(opcionesCalidad), false);
            opciones.Add(calidadGraficos);
        }

        if (calidadParticulasOpc)
        {
            List<string> strs = new List<string>();
            foreach (Traductor.String str in particlesLevels)
                strs.Add(str);

            // The menu index is reversed against the quality level. Menu 3 gives level 0 (budget
            // 2048), and menu 0 gives level 3 (budget 4), so particlesLevels[0] labels the
            // sparsest level.
            calidadParticulasOpc.Iniciar(() => particlesBudgetsLevels.Length - CalidadParticulas - 1, (int valor) =>
            {
                CalidadParticulas = particlesBudgetsLevels.Length - valor - 1;
            }, strs, false);
            opciones.Add(calidadParticulasOpc);
        }

        if (calidadTexturasOpc)
        {
            // The label shows 1 : (1 + limit), for example a limit of 2 reads "1 : 3".
            calidadTexturasOpc.Iniciar(() => CalidadTexturas, (int valor) => { CalidadTexturas = valor; }, 1, 0, 3, false, () => "1 : " + (1 + CalidadTexturas));
            opciones.Add(calidadTexturasOpc);
        }

        if (antiAliasing)
        {
            antiAliasing.Iniciar(() => AntiAliasign, (int valor) =>
            {
                // Raising snaps up, so 2 to 3 becomes NextPowerOfTwo(3) = 4. Lowering halves the
                // current value, so 8 to 6 becomes 4. Lowering to 0 passes through unchanged.
                if (valor > AntiAliasign)
                {
                    valor = Mathf.NextPowerOfTwo(valor);
                }
                else if (valor < AntiAliasign && valor != 0)
                {
                    valor = Mathf.FloorToInt(AntiAliasign / 2);
                }

                AntiAliasign = valor;
            }, 2, 0, 32, false, () => "x" + AntiAliasign);
            opciones.Add(antiAliasing);
        }

        if (postprocTilde)
        {
            postprocTilde.Iniciar(() => PostProcessing, (bool valor) => { PostProcessing = valor; });
            opciones.Add(postprocTilde);
        }

        // Runs after every assigned option has been added to opciones.
        OrdenarMenu(true);
    }
}
