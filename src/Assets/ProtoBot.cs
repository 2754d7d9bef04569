/*
 * Drives a ControlBot with randomized input so a ShadowBrawler can play by itself. BuscaPersonaje
 * finds the character belonging to jugador and may hand it the bot control. Four independent
 * coroutines then set the jump, move, attack and camouflage flags at random intervals, weighting
 * chances by the character's position in the camera view. Every loop ends once jugador is unset or
 * destroyed, and several flags are held for a single frame before being cleared.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ProtoBot : MonoBehaviour {
    public float margen = 0.1f;
    public bool autoAsignaControlAPersonaje;
    public Jugador jugador;
    public Vector2 PintaSaltarTiempo = new Vector2(0.05f, 2);
    public Vector2 PintaSaltarChance = new Vector2(1, 0.25f);
    public Vector2 PintaAtacarTiempo = new Vector2(0.05f, 2);
    public Vector2 PintaCamuflarTiempoYChance = new Vector2(1, 0.05f);
    public Vector2 PintaCorrerTiempo = new Vector2(0.05f, 2);
    public Vector2 PintaCorrerChance = new Vector2(0.5f, 0.8f);
    public float duracionCargaAtaques = 0.55f;
    public float chancesBloquearEnVezDeAtacar = 0.1f;
    ControlBot controlBot;

    float ancho;
    float alto;

    ShadowBrawler personaje;

    /// <summary>
    /// Lets a ProtoBot be used wherever a ControlGenerico is expected, adding the ControlBot on
    /// demand if Awake has not run yet.
    /// </summary>
    public static implicit operator ControlGenerico(ProtoBot bot) {
        if (!bot.controlBot) {
            bot.controlBot = bot.gameObject.AddComponent<ControlBot>();
        }
        return bot.controlBot;
    }


    void Awake() {
        // alto is the camera's half height minus margen; ancho is alto scaled by the aspect ratio,
        // minus margen again.
        alto = Camera.main.orthographicSize - margen;
        ancho = alto * Camera.main.aspect - margen;

        if (!controlBot) {
            controlBot = gameObject.GetComponent<ControlBot>();
        }
        if (!controlBot) {
            controlBot = gameObject.AddComponent<ControlBot>();
        }
    }

    void Start() {
        StartCoroutine(BuscaPersonaje());
        StartCoroutine(PintaSaltar());
        StartCoroutine(PintaCorrer());
        StartCoroutine(PintaAtacar());
        StartCoroutine(PintaCamuflar());
    }

    IEnumerator PintaAtacar() {
        while (jugador) {
            yield return new WaitForSeconds(Random.Range(PintaAtacarTiempo.x, PintaAtacarTiempo.y));
            if (personaje) {
                // Input changes are aligned to just after a physics step.
                yield return new WaitForFixedUpdate();
                // With the default 0.1, about one attempt in ten shields for a single frame
                // instead of attacking.
                if (Random.value < chancesBloquearEnVezDeAtacar) {
                    controlBot.escudar = true;
                    yield return null;
                    controlBot.escudar = false;
                } else {
                    controlBot.atacar = true;
                    // Attack stays pressed for the charge time, then the release flag is raised
                    // for one frame.
                    yield return new WaitForSeconds(duracionCargaAtaques);
                    controlBot.atacarReleased = true;
                    yield return null;
                    controlBot.atacarReleased = false;
                }
            }
            yield return null;
        }
    }
    IEnumerator PintaCamuflar() {
        while (jugador) {
            yield return new WaitForSeconds(PintaCamuflarTiempoYChance.x);

            // With the defaults, this is a check every 1 s that succeeds 5% of the time.
            if (personaje && Random.value < PintaCamuflarTiempoYChance.y) {
                yield return new WaitForFixedUpdate();
                controlBot.camuflar = true;
            }
            yield return null;
        }
    }
    IEnumerator PintaSaltar() {
        while (jugador) {
            if (personaje) {
                // Height is mapped to 0..1 over -alto/2..alto/2 and clamped. The jump chance falls
                // from 1 at the bottom to 0.25 at the top, for example 0.625 at the middle.
                float altura = Mathf.InverseLerp(-alto / 2, alto / 2, personaje.Position.y);
                float chance = Mathf.Lerp(PintaSaltarChance.x, PintaSaltarChance.y, altura);
                if (Random.value < chance) {
                    // High up, half of the jumps also hold down for that frame.
                    if (altura > 0.75f && Random.value < 0.5f) {
                        controlBot.y = -1;
                    }
                    controlBot.saltar = true;
                    controlBot.saltarReleased = false;
                    yield return null;
                    controlBot.y = 0;
                    controlBot.saltar = false;
                    controlBot.saltarReleased = false;
                    // The jump button is reported released half a second later, for one frame.
                    yield return new WaitForSeconds(0.5f);
                    controlBot.saltarReleased = true;
                    yield return null;
                    controlBot.saltarReleased = false;
                }
                yield return new WaitForSeconds(Random.Range(PintaSaltarTiempo.x, PintaSaltarTiempo.y));
            } else {
                // With no character yet, jump is simply held for 0.5 s at random intervals.
                yield return new WaitForSeconds(Random.Range(PintaSaltarTiempo.x, PintaSaltarTiempo.y));
                controlBot.saltar = true;
                yield return new WaitForSeconds(0.5f);
                controlBot.saltar = false;
            }
            yield return null;
        }
    }

    IEnumerator PintaCorrer() {
        while (jugador) {
            if (personaje) {
                float pos = personaje.Position.x;
                // The chance to move rises from 0.5 at the centre to 0.8 at |x| = ancho/2 or
                // beyond.
                float chance = Mathf.Lerp(PintaCorrerChance.x, PintaCorrerChance.y, Mathf.InverseLerp(0, ancho / 2, Mathf.Abs(pos)));
                // corre maps the signed squared offset to 0..1: 0.5 at the centre, 1 at the right
                // edge. The bot moves right with probability 1 - corre, which pushes it back
                // toward the middle; at x = ancho/4 that is 1 - 0.625 = 0.375.
                float corre = Mathf.InverseLerp(-1, 1, (Mathf.Pow((pos * 2) / ancho, 2) * Mathf.Sign(pos)));
                if (Random.value < chance) {
                    controlBot.x = Random.value > corre ? 1 : -1;
                } else {
                    controlBot.x = 0;
                }
                yield return new WaitForSeconds(Random.Range(PintaCorrerTiempo.x, PintaCorrerTiempo.y));
            }
            yield return null;
        }
    }

    IEnumerator BuscaPersonaje() {
        // A random real-time delay of up to one second before the first search.
        yield return new WaitForSecondsRealtime(Random.value);
        while (jugador) {
            while (!personaje) {
                foreach (ShadowBrawler l_ in ShadowBrawler.Todos) {
                    if (l_.Jugador == jugador) {
                        personaje = l_;
                        if (autoAsignaControlAPersonaje) {
                            personaje.Control = controlBot;
                        }
                        break;
                    }
                }
                yield return new WaitForSecondsRealtime(1);
            }
            yield return new WaitForSecondsRealtime(1);
        }
    }
}
