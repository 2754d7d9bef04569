/*
 * Holds game-wide settings, prefabs, materials, audio libraries and persisted preferences on one
 * MonoBehaviour, and exposes them through static properties that all read from one static
 * instance. Awake registers that instance, keeps it across scene loads, indexes the audio library
 * by key and initializes music, so every static getter depends on Awake having run. Volume
 * settings are saved through preference variables, and their setters also push a decibel value to
 * the global mixer groups. Weapon and power-up lists are filtered by lock state and the current
 * game mode's blacklist, and are lazily indexed by id in static caches.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Rewired;
using System;

public class ConfiguracionShadowBrawlers:MonoBehaviour
{
   /// <summary>
   /// Persisted player settings. Each volume property stores the linear value first, then writes it
   /// in decibels to the exposed "Volumen" parameter of the matching global mixer group.
   /// </summary>
   [System.Serializable]
    public class ValoresConfigurablesWrapper{
        public MivoroPlayerPrefsVariable mostrarSiempreTutorialModo = new MivoroPlayerPrefsVariable(false);
        public MivoroPlayerPrefsVariable zoomCampanaLobby = new MivoroPlayerPrefsVariable(true);
        public MivoroPlayerPrefsVariable saltearLobbyEnRematch = new MivoroPlayerPrefsVariable(true);
        public MivoroPlayerPrefsVariable gama = new MivoroPlayerPrefsVariable(.5f);
        public MivoroPlayerPrefsVariable calidadGraficos = new MivoroPlayerPrefsVariable(4);
        public MivoroPlayerPrefsVariable ciclaPaletas = new MivoroPlayerPrefsVariable(true);
        public MivoroPlayerPrefsVariable volumenMusica = new MivoroPlayerPrefsVariable(1f);
        public MivoroPlayerPrefsVariable volumenSonido = new MivoroPlayerPrefsVariable(1f);
        public MivoroPlayerPrefsVariable volumenAmbiente = new MivoroPlayerPrefsVariable(1f);
        /// <summary>
        /// The setter reaches the mixer group through the static instance, so it needs Awake to
        /// have run. If no group is assigned, the value is still saved but no mixer is updated.
        /// </summary>
        public float VolumenMusica{
            get{
                return volumenMusica.Float;
            }
            set{
                volumenMusica.Float = value;
                if(ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal)
                    ConfiguracionShadowBrawlers.AudioMixerMusicaGlobal.audioMixer.SetFloat("Volumen",VolumenDB(value));
            }
        }
        public float VolumenSonido{
            get{
                return volumenSonido.Float;
            }
            set{
                volumenSonido.Float = value;
                if(ConfiguracionShadowBrawlers.AudioMixerSfxGlobal)
                    ConfiguracionShadowBrawlers.AudioMixerSfxGlobal.audioMixer.SetFloat("Volumen",VolumenDB(value));
            }
        }
        public float VolumenAmbiente{
            get{
                return volumenAmbiente.Float;
            }
            set{
                volumenAmbiente.Float = value;
                if(ConfiguracionShadowBrawlers.AudioMixerAmbientGlobal)
                    ConfiguracionShadowBrawlers.AudioMixerAmbientGlobal.audioMixer.SetFloat("Volumen",VolumenDB(value));
            }
        }
        [Header("Misc")]
        public float dbMinimo = -80;
        public float dbMaximo;
        public float factorDB = 20;
        public bool usarLog10 = false;
        /// <summary>
        /// Converts a linear volume to decibels. Zero becomes .0001 so the logarithm stays finite.
        /// With usarLog10 and factor 20, 0.5 gives about -6.02 dB and 0 gives -80 dB. With the
        /// default natural log, 0.5 gives about -13.86 and 0 gives about -184.2. A value of 1 gives
        /// 0 dB either way.
        /// </summary>
        public float VolumenDB(float v){
            if(v == 0)
                v = .0001f;
            if(usarLog10)
                return Mathf.Log10(v)*factorDB;
            else
                return Mathf.Log(v)*factorDB;
        }
        public MivoroPlayerPrefsVariable paleta = new MivoroPlayerPrefsVariable(0);
        public MivoroPlayerPrefsVariable idioma = new MivoroPlayerPrefsVariable(0);
    }
    /// <summary>
    /// Read-only access to the menu audio keys chosen in the inspector.
    /// </summary>
    [System.Serializable]
    public class AudioMenusWrapper{
        [AudioString][SerializeField] private string audioMover;
        [AudioString][SerializeField] private string audioAccept;
        [AudioString][SerializeField] private string audioBack;
        [AudioString][SerializeField] private string audioCambioModo;
        public string AudioMover{
            get{
                return audioMover;
            }
        }
        public string AudioAccept{
            get{
                return audioAccept;
            }
        }
        public string AudioBack{
            get{
                return audioBack;
            }
        }
        public string AudioCambioModo{
            get{
                return audioCambioModo;
            }
        }
    }
    /// <summary>
    /// Two inspector fractions limited to 0..1. It is a struct, so TimeManagerConfig hands out
    /// copies.
    /// </summary>
    [Serializable] public struct ConfigTimeManager{
        [Range(0,1)] public float slowDownSFX;
        [Range(0,1)] public float slowDownMusic;
    }
    /// <summary>
    /// Every static accessor below goes through this. It is null until Awake runs, and those
    /// accessors throw NullReferenceException until then.
    /// </summary>
    private static ConfiguracionShadowBrawlers Q{
        get{
            return instancia;
        }
    }
    public static Material MaterialVisionEnemigos{
        get{ return Q.materialVisionEnemigos;}
    }
    public Material materialVisionEnemigos;
    [Header("Color Tranquilo")]
    [ColorDePaleta]public Color colorTranquiloEnemigos;
    public static Color ColorTranquiloEnemigos{
        get{ return Q.colorTranquiloEnemigos;}
    }
    [Header("Color Atento")]
    [ColorDePaleta]public Color colorAtentoEnemigos;
    public static Color ColorAtentoEnemigos{
        get{ return Q.colorAtentoEnemigos;}
    }
    [Header("Color Alerta")]
    [ColorDePaleta]public Color colorAlertaEnemigos;
    public static Color ColorAlertaEnemigos{
        get{ return Q.colorAlertaEnemigos;}
    }
    /// <summary>
    /// Static caches for the id lookups, built on first read from the current instance's lists.
    /// Assigning null through the public properties makes the next read rebuild them.
    /// </summary>
    private static Dictionary<string,Colectable> diccionarioArmas;
    private static Dictionary<string,Colectable> diccionarioPowerUps;
    private static ConfiguracionShadowBrawlers instancia;
    public bool modoEarly;
    public static bool ModoEarly{
        get{
            return Q.modoEarly;
        }
    }
    public float delayInicioRonda = .75f;
    public float delayAparicionEntreBrawlers = .2f;
    public ValoresConfigurablesWrapper valoresConfigurables = new ValoresConfigurablesWrapper();
    public AudioMenusWrapper audioMenus = new AudioMenusWrapper();
    public ConfigTimeManager timeManagerConf;
    public InstantReplay.InstantReplay instantReplay;
    public TemplatesDeOpciones templatesDeOpciones;
    public Material materialMono,materialMonoAditivo,materialInvert, materialMonoMapeado,materialTexturaMapeada, materialEnmascarado;
    public MuestraPuntos muestraPuntos;
    public static MuestraPuntos MuestraPuntos{
        get{ return Q.muestraPuntos;}
    }
    public MenuPausa menuDePausa;
    public MenuGenerico menuDeReplay;
    public bool singlePlayerDesbloqueaMundos = false, singlePlayerMundosBloqueadosJugables = true;
    public LibreriaAudio libreriaAudios;
    public LibreriaDeMusica libreriaMusica;
    public MusicPoolPlayer musicPlayerDefault;
    /// <summary>
    /// Audio lookup keyed "categoria.name", filled by GenerarDiccionarioAudios.
    /// </summary>
    private Dictionary<string,AudioMivoro> todosAudiosMivoro;
    public PopUpWrapper popUp;
    public UnlockSkin skinUnlockProp;
    public AudioMixerGroup mixerSfxGlobal;
    public AudioMixerGroup mixerMusicaGlobal;
    public AudioMixerGroup mixerAmbientGlobal;

    [Header("Escenario")]

    public Atacable prefabCampana;
    public JaulaMonstruo prefabCristal;
    public Item prefabArmaAgarrable;
    public Item prefabPowerUpAgarrable;
    public LayerMask layerMaskSolidos, layerMaskPasables, layerMaskEmpujadoresDecorado;
    public static LayerMask LayerMaskPasables{
        get{ return Q.layerMaskPasables;}
    }
    public static LayerMask LayerMaskSolidos{
        get{ return Q.layerMaskSolidos;}
    }
    public static LayerMask LayerMaskEmpujadoresDecorado{
        get{ return Q.layerMaskEmpujadoresDecorado;}
    }
    public static Item ItemArma{
        get{ return Q.prefabArmaAgarrable;}
    }
    public static Item ItemPowerUp{
        get{ return Q.prefabPowerUpAgarrable;}
    }

    [Header("Shadow Brawler")]

    public CapsulaSkin prefabCapsulaSkin;


    public static float DelayInicioRonda{
        get{ return Q.delayInicioRonda;}
    }
    public static float DelayAparicionEntreBrawlers{
        get{ return Q.delayAparicionEntreBrawlers;}
    }
    public ContactFilter2D filtroAtacables;
    public static ContactFilter2D FiltroAtacables{
        get{ return Q.filtroAtacables;}
    }


    public ShadowBrawler prefabShadowBrawler;

    public NinjaMuerto ninjaMuerto;
    public static NinjaMuerto NinjaMuerto{
        get{ return Q.ninjaMuerto;}
    }
    public VfxBasico vfxMuerteMayor;
    public static VfxBasico VfxInicioDeRonda{
        get{return Q.vfxInicioDeRonda;}
    }
    public static Arma ArmaLockeada{get{return Q.armaLockeada;}}
    public static Arma ArmaFalsa{
        get{ return Q.armaFalsa;}
    }
    /// <summary>
    /// Builds a new filtered list on every read, so callers should keep the result instead of
    /// reading it repeatedly in a loop.
    /// </summary>
    public static List<Arma> ListaArmaDisponibles{
        get{ return Q.ColectablesDisponibles(Q.listaDeArmas);}
    }
    public static List<Arma> ListaArmas{
        get{ return Q.listaDeArmas;}
    }
    public static List<PowerUp> ListaPowerUpsDisponibles{
        get{ return Q.ColectablesDisponibles(Q.listaDePowerUps);}
    }
    public static List<PowerUp> ListaPowerUps{
        get{ return Q.listaDePowerUps;}
    }
    public static VfxBasico VfxAparecerPowerUp{
        get{return Q.powerUpsConfig.vfxAparecePowerUp;}
    }
    public static VfxBasico VfxPowerUpFlash{
        get{return Q.powerUpsConfig.vfxPowerUpFlash;}
    }
    public static float TiempoAparecerPowerUp{
        get{return Q.powerUpsConfig.tiempoAparecerPowerUp;}
    }
    public static float TiempoEntrePowerUps{
        get{return Q.powerUpsConfig.tiempoEntrePowerUps;}
    }
    public static float TiempoEntreArmas{
        get{return Q.powerUpsConfig.tiempoEntreArmas;}
    }
    public static float TiempoAparecerArma{
        get{return Q.powerUpsConfig.tiempoAparecerArma;}
    }
    [Serializable] public class PowerUpsConfig{
        public VfxBasico vfxAparecePowerUp;
        public VfxBasico vfxPowerUpFlash;
        public float tiempoEntrePowerUps = 3;
        public float tiempoAparecerPowerUp = 1;
        public float tiempoEntreArmas = 0.2f;
        public float tiempoAparecerArma = .2f;
    }
    public PowerUpsConfig powerUpsConfig = new PowerUpsConfig();
    public static VfxBasico VfxMuerteMayor{
        get{return Q.vfxMuerteMayor;}
    }
    public VfxBasico vfxMuerteMenor;

    public static VfxBasico VfxMuerteMenor{
        get{return Q.vfxMuerteMenor;}
    }

    public static bool FxKillColorKiller{
        get{return Q.fxKillColorKiller;}
    }

    public PowerUp powerUpSpawn;
    public static PowerUp PowerUpSpawn{
        get{ return Q.powerUpSpawn;}
    }
    public static float TiempoExtraFlotando{
        get{ return Q.tiempoExtraFlotando;}
    }
    public float tiempoExtraFlotando;
    
    [Header("Valores")]
    public VfxBasico vfxInicioDeRonda;
    public bool fxKillColorKiller;

    public string prefijoNombreSkin = "personajes/";
    public static string PrefijoNombreSkin{
        get{ return Q.prefijoNombreSkin;}
    }
    public Traductor.String tituloMundoUnlock;
    public Traductor.String tituloModoUnlock;
    public static string TituloModoUnlock{
        get{ return Q.tituloModoUnlock;}
    }
    public static string TituloMundoUnlock{
        get{ return Q.tituloMundoUnlock;}
    }
    /// <summary>
    /// Built once from ListaArmas, skipping armaFalsa. On duplicate ids the first weapon wins and
    /// later ones are only logged. A null element in the list would throw on a.Id.
    /// </summary>
    public static Dictionary<string,Colectable> DiccionarioArmas{
        get{
            if(diccionarioArmas == null)
            {
                diccionarioArmas = new Dictionary<string, Colectable>();
                foreach(Arma a in ListaArmas)
                {
                    if(a != Q.armaFalsa)
                    {
                        if(!diccionarioArmas.ContainsKey(a.Id))
                            diccionarioArmas.Add(a.Id,a);
                        else
                            Debug.LogError("id de arma duplicado > "+a.Id);
                    }
                }

            }
            return diccionarioArmas;
        }
        // Only null is accepted, which clears the cache so the next read rebuilds it. Any other
        // value is rejected with an error log and the cache is kept.
        set{
            if(value == null)
                diccionarioArmas = null;
            else
                Debug.LogError("No se pude setear excepto nullificar (para resetearlo)");

        }
    }
    /// <summary>
    /// Same lazy build as DiccionarioArmas, over ListaPowerUps and skipping powFalso.
    /// </summary>
    public static Dictionary<string,Colectable> DiccionarioPowerUps{
        get{
            if(diccionarioPowerUps == null)
            {
                diccionarioPowerUps = new Dictionary<string, Colectable>();
                foreach(PowerUp a in ListaPowerUps)
                {
                    if(a != Q.powFalso)
                    {
                        if(!diccionarioPowerUps.ContainsKey(a.Id))
                            diccionarioPowerUps.Add(a.Id,a);
                        else
                            Debug.LogError("id de powerup duplicado > "+a.Id);
                    }
                }
                
            }
            return diccionarioPowerUps;
        }
        set{
            if(value == null)
                diccionarioPowerUps = null;
            else
                Debug.LogError("No se pude setear excepto nullificar (para resetearlo)");

        }
    }

    public static ValoresConfigurablesWrapper ValoresConfigurables{
        get{
            return Q.valoresConfigurables;
        }
    }
    public static AudioMenusWrapper AudioMenus{
        get{
            return Q.audioMenus;
        }
    }
    
    public static ConfigTimeManager TimeManagerConfig{
        get{return Q.timeManagerConf;}
    }
    public static ConfiguracionZoomManager ZoomDefault{
        get{return Q.zoomDefault;}
    }
    [Header("Zoom")]
    public ConfiguracionZoomManager zoomDefault = new ConfiguracionZoomManager();
    public static LibreriaAudio LibreriaAudioMivoro{
        get{
            return Q.libreriaAudios;
        }
    }
    public static LibreriaDeMusica LibreriaDeMusicaMivoro{
        get{
            return Q.libreriaMusica;
        }
    }
    public static MusicPoolPlayer MusicPlayerDefault{
        get{
            return Q.musicPlayerDefault;
        }
    }
    /// <summary>
    /// Builds the audio lookup on demand if it was not built in Awake.
    /// </summary>
    public static Dictionary<string,AudioMivoro> TodosAudiosMivoro{
        get{
            if(Q.todosAudiosMivoro == null)
            {
                Q.GenerarDiccionarioAudios();
            }
            return Q.todosAudiosMivoro;
        }
    }
    /// <summary>
    /// Returns null and logs a warning for unknown keys. Keys have the form "categoria.name". A
    /// null key makes the dictionary lookup throw.
    /// </summary>
    public static AudioMivoro GetAudioMivoro(string audio){
        if(TodosAudiosMivoro.ContainsKey(audio))
            return TodosAudiosMivoro[audio];
        else
        {
            Debug.LogWarning("Pidiendo Audio que no existe: \""+ audio+"\"");
            return null;
        }
    }
    /// <summary>
    /// Popup prefabs and scene popup references assigned in the inspector.
    /// </summary>
    [System.Serializable]
    public class PopUpWrapper{
        [SerializeField] private PopUpGenerico prefabPopUp;
        [SerializeField] private PopUpGenerico prefabPopUpArribaDeTransicion;
        [SerializeField] private PopUpContenidoSkin popUpSkinPrefab;

        [SerializeField] public RectTransform popUpRematch;
        public RectTransform popUpQuitarPrecombate;
        public PopUpGenerico PrefabPopUp{
            get{return prefabPopUp;}
        }
        /// <summary>
        /// Falls back to the plain popup prefab when no above-transition prefab is assigned
        /// (Unity's null check).
        /// </summary>
        public PopUpGenerico PrefabPopUpArribaDeTransicion{
            get{
                if(prefabPopUpArribaDeTransicion)
                {
                    return prefabPopUpArribaDeTransicion;
                }
                return prefabPopUp;
            }
        }
        public PopUpContenidoSkin PopUpSkinPrefab{
            get{return popUpSkinPrefab;}
        }
    }
    public static PopUpWrapper PopUp{
        get{ return Q.popUp;}
    }
    
    /// <summary>
    /// Timings, effects and zoom settings for the skin unlock sequence. It is a struct, so
    /// SkinUnlockProp returns a copy, and edits to that copy do not change the configuration.
    /// </summary>
    [Serializable]public struct UnlockSkin{
        
        public VfxBasico vfxTeleportIn;
        public VfxBasico vfxTeleportOut;
        public bool desaparecerVfxEnBarrida;
        public VfxBasico vfxRayo;
        public VfxBasico vfxSpawn;
        public float tiempoAscencion;
        public float tiempoDespuesdeRayo;
        public float slowMo;

        public float factorZoom;
        public AnimationCurve curvaZoom;
        public float tiempoEntradaZoom;
        public float distanciaAsencion;
        public float tiempoRetrasoPlayer,tiempoFlotar;
    }
    public static UnlockSkin SkinUnlockProp{get{return Q.skinUnlockProp;}}
    public static ShadowBrawler ShadowBrawlerDefault{
        get{ return Q.prefabShadowBrawler;}
    }
    public static MenuPausa MenuDePausa{
        get{return Q.menuDePausa;}
    }
    public static MenuGenerico MenuDeReplay{
        get{return Q.menuDeReplay;}
    }
    public static InstantReplay.InstantReplay InstantReplay{
        get{return Q.instantReplay;}
    }
    /// <summary>
    /// Reads and writes go straight to the persisted preference variable declared below.
    /// </summary>
    public static bool ReplayActivo{
        get{return Q.replayActivo.Bool;}
        set{Q.replayActivo.Bool = value;}
    }
    public static Material MaterialMono{ get{return Q.materialMono;}}
    public static Material MaterialMonoAditivo{ get{return Q.materialMonoAditivo;}}
    public static Material MaterialInvert{ get{return Q.materialInvert;}}
    public static Material MaterialMonoMapeado{ get{return Q.materialMonoMapeado;}}
    public static Material MaterialTexturaMapeada{ get{return Q.materialTexturaMapeada;}}
    public static Material MaterialEnmascarado{ get{return Q.materialEnmascarado;}}
    public MivoroPlayerPrefsVariable replayActivo = new MivoroPlayerPrefsVariable(true);
    public static AudioMixerGroup AudioMixerSfxGlobal{ get{return Q.mixerSfxGlobal;}}
    public static AudioMixerGroup AudioMixerMusicaGlobal{ get{return Q.mixerMusicaGlobal;}}
    public static AudioMixerGroup AudioMixerAmbientGlobal{ get{return Q.mixerAmbientGlobal;}}
    
    /// <summary>
    /// Private and not marked SerializeField, so the inspector cannot change it. The shown code
    /// keeps it at 5.
    /// </summary>
    private int cantidadPrecombateAntesDePreguntar = 5;
    public static int CantidadPrecombateAntesDePreguntar{
        get{return Q.cantidadPrecombateAntesDePreguntar;}
    }
    private const string CantidadPrecombatePlayerPref = "CantidadPrecombate_PlayerPref";
    /// <summary>
    /// Stored directly in PlayerPrefs with a default of 0. It does not use the instance, so it
    /// works before Awake.
    /// </summary>
    public static int CantidadPrecombate{
        get{return PlayerPrefs.GetInt(CantidadPrecombatePlayerPref,0);}
        set{PlayerPrefs.SetInt(CantidadPrecombatePlayerPref,value);}
    }
    private const string PrecombateDeshabilitadoPlayerPref = "PrecombateDeshabilitado_PlayerPref";
    /// <summary>
    /// Stored as 1 or 0. Any other stored integer reads as false.
    /// </summary>
    public static bool PrecombateDeshabilitado{
        get{return PlayerPrefs.GetInt(PrecombateDeshabilitadoPlayerPref,0) == 1;}
        set{PlayerPrefs.SetInt(PrecombateDeshabilitadoPlayerPref,value?1:0);}
    }
    private const string PrecombatePreguntadoPlayerPref = "PrecombatePreguntado_PlayerPref";
    public static bool PrecombatePreguntado{
        get{return PlayerPrefs.GetInt(PrecombatePreguntadoPlayerPref,0) == 1;}
        set{PlayerPrefs.SetInt(PrecombatePreguntadoPlayerPref,value?1:0);}
    }

    public List<Arma> listaDeArmas = new List<Arma>();
    public List<PowerUp> listaDePowerUps = new List<PowerUp>();
    public List<Skin> listaDeSkins = new List<Skin>();
    public static List<Skin> ListaDeSkins{
        get{ return Q.listaDeSkins;}
    }

    /// <summary>
    /// Skin indices picked in the inspector through IntAsSkin.
    /// </summary>
    public static int SkinPerfectIndex{
        get{return Q.skinSinglePerfect;}
    }
    public static int SkinFinishedIndex{
        get{ return Q.skinSingleBasico;}
    }
    
    [System.Serializable]public class TemplatesDeOpciones{
        public TemplateOpcion textoIzqDer;
        public TemplateOpcion toggleOnOff;
        public TemplateOpcion botonSinConfirm;
        public TemplateOpcion botonConConfirm;
        public TemplateOpcion barritas;
    }
    public static TemplatesDeOpciones TemplateOpcion{
        get{ return Q.templatesDeOpciones;}
    }
    public static JaulaMonstruo CristalDefault{get{return Q.prefabCristal;}}
    public static Atacable CampanaDefault{get{return Q.prefabCampana;}}
    public static CapsulaSkin CapsulaSkin{get{return Q.prefabCapsulaSkin;}}

    public Arma armaLockeada;
    [IntAsSkin] public int skinSinglePerfect;
    [IntAsSkin] public int skinSingleBasico;
    [Header("Achievements")]
    public ListaDeLogros listaDeAchievements;
    public static ListaDeLogros ListaDeLogros{
        get{return Q.listaDeAchievements;}
    }
    [Header("Early")]
    public Arma armaFalsa;
    public PowerUp powFalso;
    /// <summary>
    /// Unity calls this once at startup. It only subscribes, because applying volumes needs the
    /// instance and mixers to be ready.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    private static void SetVolumenAudioPrevia(){
        Transicion.AlIniciar.AddListener(SetVolumenAudioPosta);
    }
    /// <summary>
    /// Assigning each volume to itself runs the setters, which push the saved values to the mixers.
    /// It then unsubscribes, so this happens only on the first Transicion.AlIniciar.
    /// </summary>
    private static void SetVolumenAudioPosta(){
        ValoresConfigurables.VolumenMusica = ValoresConfigurables.VolumenMusica;
        ValoresConfigurables.VolumenSonido = ValoresConfigurables.VolumenSonido;
        ValoresConfigurables.VolumenAmbiente = ValoresConfigurables.VolumenAmbiente;
        Transicion.AlIniciar.RemoveListener(SetVolumenAudioPosta);
    }
  /// <summary>
  /// The newest instance always wins. A duplicate is logged, and the previous instance's object is
  /// destroyed when its scene has root objects, before this one takes over and persists across
  /// scene loads.
  /// </summary>
  private void Awake(){
        
        if(instancia)
        {
            Debug.LogError("Configuracion duplicada",gameObject);
            if (instancia.gameObject.scene.rootCount > 0)
                Destroy(instancia.gameObject);
        }
        instancia = this;
        DontDestroyOnLoad(gameObject);
        // Builds the audio lookup up front so the first GetAudioMivoro call does not pay for it.
        GenerarDiccionarioAudios();
        Cursor.visible = false;

        
        ManagerDeMusica.Init();
   }
   /// <summary>
   /// Unity editor callback on reset or add. It pins the transform to the origin and makes it
   /// non-editable in the inspector.
   /// </summary>
   private void Reset(){
       transform.position = Vector3.zero;
       transform.rotation = Quaternion.identity;
       transform.hideFlags = HideFlags.NotEditable;
   }
   /// <summary>
   /// Builds only while the field is null. With no library assigned the dictionary stays empty but
   /// non-null, so it is never rebuilt. Category "UI" and name "Click" would produce the key
   /// "UI.Click". Duplicate keys keep the first entry and log an error.
   /// </summary>
   private void GenerarDiccionarioAudios(){
       if(todosAudiosMivoro == null)
       {
            todosAudiosMivoro = new Dictionary<string, AudioMivoro>();
            if(libreriaAudios)
            {
                foreach(AudioMivoro ag in libreriaAudios.audios)
                {
                    string llave = ag.categoria+"."+ag.name;
                    if(todosAudiosMivoro.ContainsKey(llave))
                    {
                        Debug.LogError("todosAudiosMivoro.ContainsKey(llave) => "+llave);
                    }
                    //La concateno con un punto de separacion
                    else
                        todosAudiosMivoro.Add(llave,ag);
                }
            }
       }
       
   }
    #region COLECTABLES
   /// <summary>
   /// Returns a new list. A null reference gives an empty list. An item is kept only if it is
   /// non-null (Unity check), has agarrableRandom set, is not Bloqueado, and is not in the current
   /// game mode's blacklist. The blacklist check is skipped when there is no mode or its blacklist
   /// is empty.
   /// </summary>
   public List<T> ColectablesDisponibles<T>(List<T> referencia)
       where T : Colectable
   {
       List<T> toRet = new List<T>();
       if(referencia == null)
       return toRet;
       foreach (T a in referencia)
       {
           if(a)
           if(!Partida.ModoDeJuego || Partida.ModoDeJuego.colectableBlackList.Count <= 0 ||!Partida.ModoDeJuego.colectableBlackList.Contains(a))
               if(a.agarrableRandom && !a.Bloqueado)
                   toRet.Add(a);
       }
       return toRet;
   }
    /// <summary>
    /// Highest nivelDesbloqueo among power-ups that are locked by default but now unlocked and
    /// randomly pickable. Returns -1 if there are none. If such power-ups have levels 0 and 2, the
    /// result is 2.
    /// </summary>
    public static int NivelesPowerUpDesbloqueados(List<PowerUp> referencia){
        int maxNivel = -1;
        foreach(PowerUp p in referencia)
        {
            if(!p.Bloqueado && p.bloqueadoPorDefecto && p.agarrableRandom && p.nivelDesbloqueo > maxNivel)
                maxNivel = p.nivelDesbloqueo;
        }
        return maxNivel;

    }
    /// <summary>
    /// Power-ups still locked whose level is between 0 and nivelDesbloqueo inclusive, so negative
    /// levels are never included. With nivelDesbloqueo 1, locked power-ups of levels 0 and 1 are
    /// returned.
    /// </summary>
    public static List<PowerUp> PowerUpDeNivelBloqueados(List<PowerUp> referencia, int nivelDesbloqueo){
        List<PowerUp> toRet = new List<PowerUp>();
        foreach(PowerUp p in referencia)
        {
            if(p.nivelDesbloqueo >=0 && p.nivelDesbloqueo <= nivelDesbloqueo && p.Bloqueado)
            {
                toRet.Add(p);
            }
        }
        return toRet;
    }
    #endregion
}
	/// <summary>
	/// Attribute that chooses between the weapon list and the power-up list of the configuration.
	/// </summary>
	public class StringOrIntAsColectable : PropertyAttribute{
		bool powerups;
		List<Colectable> referencia;
		/// <summary>
		/// Converted once per attribute instance from the configuration list into a new list. Later
		/// changes to the configuration lists are not reflected, and the first read needs the
		/// configuration instance.
		/// </summary>
		public List<Colectable> Referencia{
			get{
				if(referencia == null)
					referencia = powerups?ConfiguracionShadowBrawlers.ListaPowerUps.ConvertAll<Colectable>((PowerUp item) => item):ConfiguracionShadowBrawlers.ListaArmas.ConvertAll<Colectable>((Arma item) => item);
				return referencia;
			}
		}
		/// <summary>
		/// True si es la lista de Power Ups, false si es la lista de Armas
		/// </summary>
		public StringOrIntAsColectable(bool powerups){
			this.powerups = powerups;
		}
        /// <summary>
        /// Leaves powerups false, so Referencia uses the weapon list.
        /// </summary>
        public StringOrIntAsColectable()
        {
        }
    }

        

        /// <summary>
        /// Attribute with no members.
        /// </summary>
        public class MascaraDeBloqueoDeAcciones : PropertyAttribute
        {

        }
