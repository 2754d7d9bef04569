using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Object = UnityEngine.Object;

/// <summary>
/// Clase que describe las características de una skin
/// </summary>
[System.Serializable]
public class Skin
{
    /// <summary> 
    ///  Debemos almacenar las skins en un objeto estático por dos motivos: 
    ///      1.  Para evitar el coste computacional de almacenar la lista de skins desbloqueadas en cada frame.
    /// <para/>     2.  Debido a ciertos sistemas que nos ha traido la dirección que implican cambiar el estado 
    ///         de un objeto de tipo skin, es muy probable que cambiemos los swatches y nos olvidemos de 
    ///         eliminar la caché antes de deserializar la lista de skin del PlayerPrefs, lo que provocaria
    ///         ciertos problemas (de momento no he encontrado ninguna solución alternativa)
    /// </summary>
    static List<Skin> listaDesbloqueados;

    /// <summary>
    /// Esta lista de skins está cacheada y NO debes modificarla 
    /// </summary>
    public static List<Skin> ListaDesbloqueados
    {
        get
        {
            if (listaDesbloqueados == null)
            {
                listaDesbloqueados = new List<Skin>();
                foreach(Skin skin in ConfiguracionShadowBrawlers.ListaDeSkins)
                {
                    if (skin.Bloqueado == false) listaDesbloqueados.Add(skin);
                }
            }
            return listaDesbloqueados; 
        }
    }

    public static int Count
    {
        get { return ConfiguracionShadowBrawlers.ListaDeSkins?.Count ?? 0; }
    }

    public static Skin Aleatorio
    {
        get
        {
            if (ConfiguracionShadowBrawlers.ListaDeSkins == null) return null;
            return ConfiguracionShadowBrawlers.ListaDeSkins[Random.Range(0, Count)];
        }
    }

    public static Skin Get(int i)
    {
        var lista = ConfiguracionShadowBrawlers.ListaDeSkins;
        if (lista == null) return null;
        if (lista.Count == 0) return null;
        return lista[((i % lista.Count) + lista.Count) % lista.Count];
    }

    public static int CountUnlocked
    {
        get { return ListaDesbloqueados?.Count ?? 0; }
    }

    public static Skin AleatorioUnlocked
    {
        get
        {
            if (ListaDesbloqueados == null) return null;
            return ListaDesbloqueados[Random.Range(0, CountUnlocked)];
        }
    }

    public static Skin GetUnlocked(int i)
    {
        if (ListaDesbloqueados == null) return null;
        if (ListaDesbloqueados.Count == 0) return null;
        return ListaDesbloqueados[((i % ListaDesbloqueados.Count) + ListaDesbloqueados.Count) % ListaDesbloqueados.Count];
    }

    public string Nombre = "Skin Loco";
    /// <summary>
    /// Tiene que ser único en todo el juego. Es la info que se almacena en el playerPrefs.
    /// </summary>
    public string id = "";
    public Traductor.String NombreVisible
    {
        get { return $"{ConfiguracionShadowBrawlers.PrefijoNombreSkin}{id}"; }
    }
    public Animator Animator;
    public PerfilSkin perfilSkin;
    public VfxBasico TeleportIn;
    public VfxBasico TeleportOut;
    public VfxBasico vfxRunaKill;

    public Sprite Icono
    {
        get
        {
            if (sr) return sr.sprite;
            if (Animator)
            {
                if(!sr) sr = Animator.gameObject.GetComponent<SpriteRenderer>();
                if (sr) return sr.sprite;
                return null;
            }
            return null;
        }
    }
    public void Reset()
    {
        PlayerPrefs.DeleteKey("Skin." + id);
        listaDesbloqueados = null;
    }

    private SpriteRenderer sr;

    public bool Ignorar
    {
        get { return !Animator || !perfilSkin; }
    }

    public bool bloqueadoPorDefecto = false;
    [StringOrIntAsColectable]
    public string armaAsociada;
    /// <summary>
    /// Da un error si no tiene un id asociado 
    /// </summary>
    public bool Bloqueado
    {
        get
        {
            if (!Animator || !perfilSkin) return true;
            if (id == null || id == string.Empty)
            {
                Debug.LogError("Skin sin id");
                return false;
            }
            return PlayerPrefs.GetInt("Skin." + id, bloqueadoPorDefecto ? 1 : 0) == 1;
        }
        set
        {
            if (id == null || id == string.Empty)
            {
                Debug.LogError("Skin sin id");
            }
            else
                PlayerPrefs.SetInt("Skin." + id, value ? 1 : 0);
            listaDesbloqueados = null;
        }
    }
    public bool fueraDeEarly = true;
    [Tooltip("En segundos")]
    public float tiempoDesbloqueo = 300;
}
