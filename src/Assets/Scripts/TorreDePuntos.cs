/*
 * Animates a score tower for the first entry in Jugadores. Start sets the tower's colour, height,
 * collider and label from PuntosPrevios, waits a frame, and places every player on the tower top.
 * After DelayInicio it grows the tower toward Puntos in unscaled time, playing a rising-pitch
 * sound. Finalizado becomes true when the count reaches Puntos, and Ganar shows the light that
 * rides the tower top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TorreDePuntos : MonoBehaviour {
    //Lista de jugadores
    public List<Jugador> Jugadores;
    public float DelayInicio = 1f;
    public float PuntosPorSegundo = 20f;
    public float AlturaMinima = 50f;
    public float AlturaMaxima = 260f;
    public float espacioEntrePjs = 0.15f;
    public float intervalorPuntosSube = 0.2f;

    public float subePitch = 0.05f;
    public float PuntosIniciales;

    public bool Finalizado { get; private set; }
    public SpriteRenderer SpriteTorre;
    public Text Texto;
    public Image Contenedor;
    BoxCollider2D collider;

    public GameObject luzTriunfo;
    [AudioString] public string audioPuntoSube;

    IEnumerator Start() {
        PuntosIniciales = Jugadores[0].PuntosPrevios;
        float puntosActual = PuntosIniciales;
        Vector2 tamTorre = Vector2.one;

        if (SpriteTorre) {
            SpriteTorre.color = Jugadores[0].Color;
            // Height is a linear map of the score's share of Partida.PuntajeGanador between
            // AlturaMinima and AlturaMaxima; with the defaults, half the winning score gives 155.
            SpriteTorre.size = tamTorre = new Vector2(SpriteTorre.size.x, Mathf.Lerp(AlturaMinima, AlturaMaxima, puntosActual / Partida.PuntajeGanador));
            collider = SpriteTorre.GetComponent<BoxCollider2D>();
            collider.offset = Vector2.up * SpriteTorre.size.y / 2;
            collider.size = tamTorre;
        }
        if (Contenedor) {
            Contenedor.color = Jugadores[0].Color;
        }
        if (Texto) {
            Texto.text = PuntosIniciales.ToString("0");
        }
        yield return null;
        // Centres the row of players on the tower: with three players and spacing 0.15, x is -0.3,
        // giving offsets -0.3, 0 and 0.3.
        float x = (Jugadores.Count - 1) * -espacioEntrePjs;
        for (int i = 0; i < Jugadores.Count; i++) {
            // Without a sprite, the players stand on this object's own position.
            Vector2 tope = collider ? new Vector2(collider.bounds.center.x, collider.bounds.max.y) : (Vector2)transform.position;
            Jugadores[i].Crear(new Vector2(x + tope.x + i * espacioEntrePjs * 2, tope.y + 0.2f), false);
        }

        yield return new WaitForSecondsRealtime(DelayInicio);
        float intervalo = 0;
        int cuenta = 0;
        // The exact comparison ends the loop because MoveTowards lands exactly on its target.
        while (puntosActual != Jugadores[0].Puntos) {
            puntosActual = Mathf.MoveTowards(puntosActual, Jugadores[0].Puntos, Time.unscaledDeltaTime * PuntosPorSegundo);
            if (SpriteTorre) {
                // Unclamped, so a score above PuntajeGanador makes the tower grow past
                // AlturaMaxima.
                tamTorre.y = Mathf.LerpUnclamped(AlturaMinima, AlturaMaxima, puntosActual / Partida.PuntajeGanador);
            }
            if (luzTriunfo) {
                luzTriunfo.transform.localPosition = Vector3.up * tamTorre.y;
            }

            if (SpriteTorre) {
                collider.size = SpriteTorre.size = tamTorre;
                collider.offset = Vector2.up * SpriteTorre.size.y / 2;
            }
            if (Texto) {
                Texto.text = puntosActual.ToString("0");
            }
            AudioSource a = null;
            if (!string.IsNullOrEmpty(audioPuntoSube)) {
                intervalo -= Time.deltaTime;
                if (intervalo <= 0) {
                    if (!a) {
                        a = AudioPool.Play(audioPuntoSube);
                    }
                    if (a) {
                        // Each new sound plays higher; for example, the fourth one (cuenta 3) gets
                        // 0.15 added to its pitch.
                        a.pitch += cuenta * subePitch;
                        if(!a.loop) a = null;
                    }
                    intervalo = intervalorPuntosSube;
                    cuenta++;
                }
            }
            yield return null;
        }

        Finalizado = true;
    }

    public void Ganar() {
        if (luzTriunfo) {
            luzTriunfo.gameObject.SetActive(true);
        }
    }
}
