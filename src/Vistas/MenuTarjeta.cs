/*
 * Shows a mode or level card: it holds either an instantiated content object or a sprite, a lock
 * overlay and an animator flag. Both Iniciar overloads activate the card, set its content, stop
 * any running entry and slide it in again, firing AlTerminarIn once the slide ends.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

// Tarjeta de un modo o nivel en los menus de seleccion.
public class MenuTarjeta : MonoBehaviour
{
    public Transform padreContenido;
    public Image imagen;
    public GameObject candado;
    public Animator animator;
    [AnimatorVariable("animator")] public string bConfiguracion = "Configuracion";
    public float distanciaEntrada = 10f;
    public float duracionEntrada = 0.25f;

    public UnityEvent AlTerminarIn = new UnityEvent();

    private GameObject contenido;
    private bool configuracion;
    /// <summary>
    /// Resting position while a slide runs; a restarted entry slides toward it, not toward the
    /// mid-slide position. Null when idle.
    /// </summary>
    private Vector3? destinoEntrada;

    public GameObject Contenido
    {
        get { return contenido; }
        set
        {
            if (contenido)
                Destroy(contenido);
            // The old copy is destroyed first. The new one is parented to padreContenido, or to
            // the card itself when that is unset. Assigning null only clears.
            contenido = value ? Instantiate(value, padreContenido ? padreContenido : transform) : null;
        }
    }

    public Sprite Sprite
    {
        set
        {
            if (imagen)
                imagen.sprite = value;
        }
    }

    public bool Locked
    {
        set
        {
            if (candado)
                candado.SetActive(value);
        }
    }

    public bool Configuracion
    {
        get { return configuracion; }
        set
        {
            configuracion = value;
            if (animator)
                animator.SetBool(bConfiguracion, value);
        }
    }

    public void Iniciar(GameObject contenidoNuevo, bool derecha)
    {
        gameObject.SetActive(true);
        Contenido = contenidoNuevo;
        // Stopping an unfinished Entrar leaves destinoEntrada set, which the next Entrar reuses.
        StopAllCoroutines();
        StartCoroutine(Entrar(derecha));
    }

    public void Iniciar(Sprite sprite, bool derecha)
    {
        gameObject.SetActive(true);
        Sprite = sprite;
        StopAllCoroutines();
        StartCoroutine(Entrar(derecha));
    }

    // Entra deslizandose desde el lado hacia el que se avanzo.
    IEnumerator Entrar(bool derecha)
    {
        Vector3 destino = destinoEntrada ?? transform.localPosition;
        destinoEntrada = destino;
        // With distanciaEntrada 10 and derecha true, the card starts 10 units right of destino.
        Vector3 inicio = destino + Vector3.right * (derecha ? distanciaEntrada : -distanciaEntrada);
        // Unscaled time keeps the slide moving while Time.timeScale is 0.
        for (float t = 0; t < duracionEntrada; t += Time.unscaledDeltaTime)
        {
            transform.localPosition = Vector3.Lerp(inicio, destino, t / duracionEntrada);
            yield return null;
        }
        // Snaps to the exact target, since the loop ends before t reaches duracionEntrada.
        transform.localPosition = destino;
        destinoEntrada = null;
        AlTerminarIn.Invoke();
    }
}
