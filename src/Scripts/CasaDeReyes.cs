/*
 * Builds a ring of crack sprites, one per single-player scene, lit or dark depending on whether
 * that scene has a perfect record, and spawns a skin capsule for each of two locked reward skins.
 * The first qualifying hit on a capsule starts two chained coroutines. They lift and zoom on the
 * attacking brawler, run a soft transition, recreate the player with the new skin at the same
 * spot, and show unlock pop-ups. Then they release every temporary state and navigate to
 * escenaParaVolver. A single MivoroEstado is shared between the old and new brawler, so
 * interrupting it once frees both sets of flags. Players are only spawned after the first fade-in,
 * once at least one has joined.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using static ConfiguracionShadowBrawlers;

public class CasaDeReyes : MonoBehaviour
{
    /// <summary>
    /// Read by AlCrearShadow: when true, every brawler created while this object exists gets a
    /// visible-colored state.
    /// </summary>
    public bool siempreVisibles = true;
    public bool modoRandom;
    [Ocultador("modoRandom", false)]
    public float factorModoRandom = .5f;
    /// <summary>
    /// Cycled by crack index modulo its count, so with 3 sprites the fourth crack reuses the first
    /// sprite; if empty, each crack keeps its own sprite.
    /// </summary>
    public List<Sprite> posiblesSpritesGrieta = new List<Sprite>();

    /// <summary>
    /// Optional; when unassigned, the finished-skin capsule is not spawned at all.
    /// </summary>
    public Transform posicionPatata;


    /// <summary>
    /// Serves as crack 0 itself, is cloned for the others, and its root position is where the
    /// perfect-skin capsule appears.
    /// </summary>
    public GameObject referenciaGrieta;
    public ColorIndexado colorApagado;
    public ColorIndexado colorEncendido;
    public Material matApagado;
    public Material matEncendido;
    /// <summary>
    /// Scaled-time seconds waited after the pop-ups close before leaving the scene.
    /// </summary>
    public float tiempoParaIrse;
    [SceneAssetPathAsString]
    public string escenaParaVolver;
    List<SpriteRenderer> spritesRenderers = new List<SpriteRenderer>();
    void Awake()
    {
        // Paired with the RemoveListener in OnDestroy so a destroyed instance is not called for
        // brawlers created later.
        ShadowBrawler.AlReportarCreacion.AddListener(AlCrearShadow);
    }

    private void OnDestroy()
    {
        ShadowBrawler.AlReportarCreacion.RemoveListener(AlCrearShadow);
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
        Jugador.Clear();
    }

    private void AlFadeIn()
    {
        // Unsubscribing inside the handler means players are spawned only on the first fade-in,
        // not on later transitions such as the unlock one.
        StartCoroutine(InitJugador());
        Transicion.AlFadeIn.RemoveListener(AlFadeIn);
    }

    IEnumerator InitJugador()
    {
        MenuPausa.PausaHabilitadaSinJoin = true;
        // Polls once per frame until at least one player exists, then spawns every player at a
        // random start position.
        while (Jugador.Count == 0)
            yield return null;
        foreach (Jugador jug in Jugador.Todes)
        {
            jug.Crear(PosicionInicial.Aleatoria, true);
        }
    }
    void Start()
    {
        Transicion.AlFadeIn.AddListener(AlFadeIn);
        // Runs before the capsule checks, which read referenciaGrieta's root position after the
        // ring is laid out.
        ArmarCirculo();
        // Stays true only if every single-player scene index reports perfect; the loop stops at
        // the first miss, and with zero scenes it stays true.
        bool allSinglePerfect = true;
        int cantEscenas = Navegacion.ListaDeEscenas.CantidadSinglePlayer;
        for (int i = 0; i < cantEscenas; i++)
        {
            if (!ModoSinglePlayer.GetSinglePerfecto(i))
            {
                allSinglePerfect = false;
                break;
            }
        }

        // The perfect-skin capsule needs all scenes perfect, the skin still locked, and early mode
        // off.
        if (allSinglePerfect && ConfiguracionShadowBrawlers.ListaDeSkins[ConfiguracionShadowBrawlers.SkinPerfectIndex].Bloqueado && !ConfiguracionShadowBrawlers.ModoEarly)
        {
            GenerarCapsula(ConfiguracionShadowBrawlers.SkinPerfectIndex, referenciaGrieta.transform.root.position);
        }

        if (ConfiguracionShadowBrawlers.ListaDeSkins[ConfiguracionShadowBrawlers.SkinFinishedIndex].Bloqueado)
        {
            if(posicionPatata)
                GenerarCapsula(ConfiguracionShadowBrawlers.SkinFinishedIndex, posicionPatata.transform.position);
        }
    }

    private void AlCrearShadow(ShadowBrawler sb)
    {
        // Only applies to brawlers reported after Awake subscribed; the state is tagged "casa de
        // reyes".
        if (siempreVisibles)
            sb.visibleColoreado += new MivoroEstado("casa de reyes");
    }

    /// <summary>
    /// Also callable from the Inspector context menu; each call reuses crack 0 and instantiates
    /// another cantidad - 1 clones.
    /// </summary>
    [ContextMenu("Armar Circulo")]
    public void ArmarCirculo()
    {
        if (!referenciaGrieta)
            return;
        int cantidad = Navegacion.ListaDeEscenas.CantidadSinglePlayer;
        // With no parent, clones become children of the reference crack itself.
        Transform padre = referenciaGrieta.transform.parent ? referenciaGrieta.transform.parent : referenciaGrieta.transform;
        for (int i = 0; i < cantidad; i++)
        {
            var gri = i == 0 ? referenciaGrieta : Instantiate(referenciaGrieta, padre);
            // Integer arithmetic spreads cracks evenly: with 8 scenes crack 3 turns -1080/8 = -135
            // degrees; with 7 scenes crack 1 turns -360/7, truncated to -51.
            gri.transform.Rotate(0,0,-360*i/cantidad);
            var sr = gri.GetComponentInChildren<SpriteRenderer>();
            if (posiblesSpritesGrieta != null && posiblesSpritesGrieta.Count > 0)
            {
                sr.sprite = posiblesSpritesGrieta[i % posiblesSpritesGrieta.Count];

            }
            // Rotates only the sprite child by an amount growing with i squared, e.g. crack 2 gets
            // 77*4 = 308 degrees.
            sr.transform.Rotate(0, 0, 77*i*i);
            if (ModoSinglePlayer.GetSinglePerfecto(i))
            {
                // The material is swapped only when one is assigned, but the color is always set.
                if(matEncendido)
                    sr.sharedMaterial = matEncendido;
                sr.color = colorEncendido;
            }
            else
            {
                if (matApagado)
                    sr.sharedMaterial = matApagado;
                sr.color = colorApagado;
            }
        }
    }

    private void GenerarCapsula(int indexSkin, Vector3 pos)
    {
        // The capsule is built from the shared prefab in the configuration and shown with the
        // skin's animator.
        Skin skinADesbloquear = ConfiguracionShadowBrawlers.ListaDeSkins[indexSkin];
        var go = Instantiate(ConfiguracionShadowBrawlers.CapsulaSkin, pos, Quaternion.identity);
        go.skin = skinADesbloquear.Animator;

        var centroActual = go; // aca guardamos por si la raiz se destruyó
        
        // Declared as null first so the lambda can reference itself and unsubscribe.
        UnityEngine.Events.UnityAction<Ataque> AlAtacarCapsula = null;
        AlAtacarCapsula = (Ataque a) =>
        {
            // Hits without a brawler are ignored and the capsule keeps listening.
            if (!a.ShadowBrawler)
                return;
            // Removing the listener first means only the first brawler hit can start the unlock.
            centroActual.AlRecibirAtaque.RemoveListener(AlAtacarCapsula);
            a.Interrumpido = true;
            // The attack is unparented before its brawler is moved and later destroyed.
            a.transform.parent = null;
            StartCoroutine(UnlockSkinCorut(a.ShadowBrawler, centroActual.transform.position, skinADesbloquear, centroActual));
        };

        centroActual.AlRecibirAtaque.AddListener(AlAtacarCapsula);

    }

    IEnumerator UnlockSkinCorut(ShadowBrawler sb, Vector3 position , Skin skinADesbloquear, CapsulaSkin centroActual)
    {
        Jugador j = sb.Jugador;
        Arma arma = null;
        // The weapon stays null when the skin's key is not in the dictionary.
        if(ConfiguracionShadowBrawlers.DiccionarioArmas.ContainsKey(skinADesbloquear.armaAsociada))
        {
            arma = ConfiguracionShadowBrawlers.DiccionarioArmas[skinADesbloquear.armaAsociada] as Arma;
        }
        // Saved here and restored at the end of ContinuarUnlockSkin, after pause is forced off for
        // the pop-ups.
        bool pauseEnabledThismoment = MenuPausa.PausaHabilitada;
        var prop = SkinUnlockProp;
        
        // The capsule is destroyed right away; its position was already passed in by value.
        Destroy(centroActual.gameObject);
        VfxBasico vfxIn = null;
        VfxBasico vfxOut = null;
        // The in-effect spawns at the brawler's old spot, then the brawler jumps to the capsule
        // and the out-effect spawns there.
        if (prop.vfxTeleportIn)
        {
            vfxIn = Instanciador.Instantiate(prop.vfxTeleportIn, sb.Position, Quaternion.identity, sb.Color);
        }
        sb.transform.position = position;
        if (prop.vfxTeleportOut)
        {
            vfxOut = Instanciador.Instantiate(prop.vfxTeleportOut, sb.Position, Quaternion.identity, sb.Color);
        }
        // One state object drives all six flags; interrupting it later releases all of them at
        // once.
        var estadoFlotando = new MivoroEstado("flotando");
        sb.animacionFlotando += estadoFlotando;
        sb.movimientoDesactivado += estadoFlotando;
        sb.GravedadDesactivada += estadoFlotando;
        sb.visibleColoreado += estadoFlotando;
        sb.invulnerable += estadoFlotando;
        sb.ataqueDesactivado += estadoFlotando;
        // Follows the brawler's transform, but is kept alive when that object is destroyed; its
        // focus is moved by hand in outEv.
        EstadoZoom zoomSkin = new EstadoZoom(prop.factorZoom, sb.transform, "zoom skin", true);
        zoomSkin.seEliminaAlPerderObjeto = false;
        zoomSkin.TiempoEntrada = prop.tiempoEntradaZoom;
        zoomSkin.CurvaEntrada = prop.curvaZoom;
        ZoomManager.Add(zoomSkin);
        // Starts as a factor-1 state that is never added; it is replaced and registered only when
        // slowMo is positive.
        EstadoTiempo slomo = new EstadoTiempo(1, "nada", 1);
        if (prop.slowMo > 0)
        {
            slomo = new EstadoTiempo(prop.slowMo, "Slow skin");
            TimeManager.Add(slomo);
        }
        // Uses unscaled time so the slow-motion state does not stretch the rise; with
        // tiempoAscencion 2, after 1 real second the brawler is halfway up.
        if (prop.distanciaAsencion > 0)
        {
            float t = 0;
            var posIn = position;
            var posOut = position + Vector3.up*prop.distanciaAsencion;
            
            while(t < prop.tiempoAscencion)
            {                
                sb.transform.position = Vector3.Lerp(posIn, posOut, t / prop.tiempoAscencion);
                t += Time.unscaledDeltaTime;
                yield return null;
            }
        }
        else
            yield return new WaitForSecondsRealtime(prop.tiempoAscencion);
        if (prop.vfxRayo)
        {
            Instanciador.Instantiate(prop.vfxRayo, sb.Position, Quaternion.identity);
        }
        yield return new WaitForSecondsRealtime(prop.tiempoDespuesdeRayo);
        // The player's skin is set before the transition, so the next Crear uses it.
        j.Skin = skinADesbloquear;
        UnityEngine.Events.UnityAction inEv = null;
        inEv = () => {
            Transicion.AlFadeInSuave.RemoveListener(inEv);
        }; 
        Transicion.AlFadeInSuave.AddListener(inEv);
        UnityEngine.Events.UnityAction outEv = null;
        // Runs once at the soft fade-out: optionally removes both effects, moves the zoom focus to
        // the brawler's last position, destroys that brawler and continues.
        outEv = () => {
            if(prop.desaparecerVfxEnBarrida)
            {
                if(vfxIn)
                    Destroy(vfxIn.gameObject);
                if (vfxOut)
                    Destroy(vfxOut.gameObject);
            }
            Vector3 newPos = sb.Position;
            if (zoomSkin != null)
                zoomSkin.PosicionFoco = newPos;
            Destroy(sb.gameObject);
            Transicion.AlFadeOutSuave.RemoveListener(outEv);
            StartCoroutine(ContinuarUnlockSkin(arma, pauseEnabledThismoment, j, newPos, estadoFlotando, skinADesbloquear, slomo, zoomSkin));
        };
        Transicion.AlFadeOutSuave.AddListener(outEv);
        // The transition is centered on the brawler and fires the fade-out handler above.
        Transicion.Iniciar(sb.Position, Transicion.PointType.InOut, true);
    }

    IEnumerator ContinuarUnlockSkin (Arma arma, bool pauseEnabledThismoment, Jugador j, Vector3 posShadowAntes, MivoroEstado estadoFlotando, Skin skinADesbloquear, EstadoTiempo slomo, EstadoZoom zoomSkin)
    {        
        // Real-time delay before the player reappears, so slow motion does not lengthen it.
        yield return new WaitForSecondsRealtime(ConfiguracionShadowBrawlers.SkinUnlockProp.tiempoRetrasoPlayer);
        // The new brawler appears where the old one was and is given the same floating state, so
        // it stays suspended.
        var sbNuevo = j.Crear(posShadowAntes, true);
        sbNuevo.animacionFlotando += estadoFlotando;
        sbNuevo.movimientoDesactivado += estadoFlotando;
        sbNuevo.GravedadDesactivada += estadoFlotando;
        sbNuevo.visibleColoreado += estadoFlotando;
        sbNuevo.invulnerable += estadoFlotando;
        sbNuevo.ataqueDesactivado += estadoFlotando;
        
        if (arma)
            sbNuevo.Arma = arma as Arma;

        // The skin is unlocked before the event, so listeners see it as no longer locked.
        skinADesbloquear.Bloqueado = false;

        ControlRonda.AlDesbloquearSkin.Invoke(skinADesbloquear.id);
        MenuPausa.PausaHabilitada = false;
        yield return new WaitForSecondsRealtime(ConfiguracionShadowBrawlers.SkinUnlockProp.tiempoFlotar);
        // Added while the pop-ups are open and interrupted after they close.
        EstadoTiempo slowT = new EstadoTiempo(0, "Slow T Partida");
        TimeManager.Add(slowT);
        PopUpGenerico p = PopUpGenerico.DesbloqueaPersonaje(skinADesbloquear.perfilSkin, skinADesbloquear.NombreVisible, j.Control);
        
        // The do-while yields at least one frame before checking whether the pop-up is still open.
        do
        {
            yield return null;
        } while (p.Abierto);
        yield return null;
        // The weapon pop-up only shows when a weapon was found and it was still locked.
        if (arma && arma.Bloqueado)
        {
            arma.Bloqueado = false;
            Desbloqueatron.AlDesbloquearArma(arma as Arma);
            p = PopUpGenerico.Desbloquear(Instantiate(arma.popUpDesbloqueo), j.Control, null);
            do
            {
                yield return null;
            } while (p.Abierto);
        }
        yield return null;

        
        // Every temporary time, zoom and floating state is ended before pause is restored.
        slowT.Interrumpido = true;
        if (slomo != null)
            slomo.Interrumpido = true;
        if (zoomSkin != null)
            zoomSkin.Interrumpido = true;
        if (estadoFlotando != null)
            estadoFlotando.Interrumpido = true;
        MenuPausa.PausaHabilitada = pauseEnabledThismoment;
        // Unlike the earlier waits this uses scaled time, which runs only after slowT has been
        // interrupted.
        yield return new WaitForSeconds(tiempoParaIrse);
        Navegacion.DoNavegar(escenaParaVolver, false);
    }

}
