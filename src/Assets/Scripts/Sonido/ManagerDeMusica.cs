/*
 * Keeps one music player alive across scene loads and changes its track by scene key or by id. On
 * first access, a lazily created singleton builds its own GameObject. It then indexes the music
 * library into two lookup tables and subscribes to Navegacion.AlOut. Each request resolves an
 * entry, stops the current MusicPoolPlayer and instantiates a new one as a child of the manager.
 * Every static entry point goes through M, so calling any of them creates the manager if it does
 * not exist yet.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class ManagerDeMusica : MonoBehaviour
{
    /// <summary>
    /// Player currently sounding; a track change replaces it with a fresh instance and never reuses
    /// it.
    /// </summary>
    MusicPoolPlayer actual;

    static ManagerDeMusica instancia;
    static ManagerDeMusica M
    {
        get
        {
            // Unity's bool conversion treats a destroyed manager as missing, so a new one is built
            // in that case too.
            if (!instancia)
            {
                instancia = new GameObject("MusicManager").AddComponent<ManagerDeMusica>();
                instancia.Inicializar();
            }
            return instancia;
        }
    }
    bool inicializado;

    /// <summary>
    /// Scene paths and level names mapped to their library entry; the first entry that claims a key
    /// keeps it.
    /// </summary>
    Dictionary<string, MusicaEscena> musicasDic = new Dictionary<string, MusicaEscena>();
    /// <summary>
    /// Only entries with a non-empty id and a non-null track are stored here.
    /// </summary>
    Dictionary<string, MusicaEscena> musicaIds = new Dictionary<string, MusicaEscena>();

    void Inicializar()
    {
        // The flag lets Init be called repeatedly without subscribing CheckPlay to AlOut a second
        // time.
        if (!inicializado)
        {
            Subscribir();
            Indexar();
            DontDestroyOnLoad(gameObject);
            inicializado = true;
        }
    }
    private void Start()
    {
        ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenMusica = ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenMusica;
        ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenSonido = ConfiguracionShadowBrawlers.ValoresConfigurables.VolumenSonido;
    }
    public static void Init()
    {
        M.Inicializar();
    }
    private void OnDestroy()
    {
        Desubscribir();
    }


    void CheckPlay()
    {
        if (Navegacion.UltimoCargado != null)
        {
            // A missing key leaves mus null, so nothing happens and the current track keeps
            // playing.
            musicasDic.TryGetValue(Navegacion.UltimoCargado, out MusicaEscena mus);
            CheckPlay(mus);
        }
        else
        {
            Debug.Log("NO HABIA ESCENA PARA MUSICA");
        }
    }
    void CheckPlay(string musica)
    {
        MusicaEscena mus = null;
        if (!string.IsNullOrEmpty(musica))
            musicaIds.TryGetValue(musica, out mus);
        if (mus != null)
            CheckPlay(mus);
        else Debug.LogWarning("Intentando reproducir musica que no existe por id");
    }
    void CheckPlay(MusicaEscena mus)
    {
        if (mus != null)
        {
            // If the entry's track equals the one playing, nothing restarts, so two levels mapped
            // to the same entry keep continuous music.
            if (actual == null || mus.musica != actual.musica)
            {
                if (actual)
                    actual.Stop();
                // Uses the entry's own player prefab when it has one, otherwise the configured
                // default.
                if (mus.player != null)
                    actual = Instantiate(mus.player, transform);
                else
                    actual = Instantiate(ConfiguracionShadowBrawlers.MusicPlayerDefault, transform);
                actual.musica = mus.musica;
                actual.Play();
            }
        }
    }
    void CheckEscena()
    {
        if (SceneManager.GetActiveScene().path != null)
        {
            // The active scene's path is the key, matching the paths stored from each entry's
            // escenas.
            musicasDic.TryGetValue(SceneManager.GetActiveScene().path, out MusicaEscena mus);
            CheckPlay(mus);
        }
        else
        {
            Debug.Log("NO HABIA ESCENA PARA MUSICA");
        }
    }


    void Play(string musica)
    {
        MusicaEscena mus = null;
        if (!string.IsNullOrEmpty(musica))
            musicaIds.TryGetValue(musica, out mus);
        if (mus != null)
            Play(mus.musica);
        else Debug.LogWarning("Intentando reproducir musica que no existe por id");
    }
    void Play(MusicaMivoro musica)
    {
        if (musica != null)
        {
            // Unlike CheckPlay, this restarts even when the same track is already playing and
            // always uses the default player.
            if (actual)
                actual.Stop();
            actual = Instantiate(ConfiguracionShadowBrawlers.MusicPlayerDefault, transform);
            actual.musica = musica;
            actual.Play();
        }
    }

    public static void Stop()
    {
        if (M.actual)
            M.actual.Stop();
    }

    public static void PlayMusica(string musica)
    {
        M.Play(musica);
    }
    public static void PlayMusica(MusicaMivoro musica)
    {
        M.Play(musica);
    }
    public static void CheckPlayMusica(string musica)
    {
        M.CheckPlay(musica);
    }
    public static void CheckPlayMusica(MusicaEscena musica)
    {
        M.CheckPlay(musica);
    }
    public static void CheckPlayEscena()
    {
        M.CheckEscena();
    }

    void Subscribir()
    {
        Navegacion.AlOut.AddListener(CheckPlay);
    }
    void Desubscribir()
    {
        Navegacion.AlOut.RemoveListener(CheckPlay);
    }

    void Indexar()
    {
        // Entries are read in library order, and later entries never overwrite an id or a scene
        // key that is already taken.
        foreach (var mu in ConfiguracionShadowBrawlers.LibreriaDeMusicaMivoro.musicas)
        {
            if (!string.IsNullOrEmpty(mu.id) && mu.musica != null && !musicaIds.ContainsKey(mu.id))
                musicaIds.Add(mu.id, mu);

            foreach (var esc in mu.escenas)
            {
                if (!musicasDic.ContainsKey(esc))
                    musicasDic.Add(esc, mu);
            }
            foreach (var gm in mu.Mundos)
            {
                foreach (string n in gm.niveles)
                {
                    if (!musicasDic.ContainsKey(n))
                        musicasDic.Add(n, mu);
                }
                foreach (NivelSinglePlayer n in gm.nivelesSinglePlayer)
                {
                    // The NivelSinglePlayer is used directly as a string key, which relies on its
                    // implicit conversion to string.
                    if (!musicasDic.ContainsKey(n))
                        musicasDic.Add(n, mu);
                }
            }
        }
    }
}
