using UnityEngine;

/// <summary>
/// Me da el tipo de animacion y velocidad de las patas, o rueda, del bicho que sea.
/// </summary>
public class PatasBotBasico : MonoBehaviour
{

    /// <summary>
    /// velocidad umbral minima en X
    /// </summary>
    public float umbralVelocidadMinima = 0.1f;
    /// <summary>
    /// velocidad umbral maxima en X
    /// </summary>
    public float umbralVelocidadMaxima = 4.3f;

    /// <summary>
    /// Este es el valor base al que llegarian las patas si no existieran
    /// </summary>
    public float velocidadBaseEsperada = 1.2f;

    /// <summary>
    /// Verificar que haya algo para que no empiecen a chocarse las ruedas
    /// </summary>
    public float velocidadAnimacionMinima = 0.05f;

    /// <summary>
    /// Animator a cargo de las patas
    /// </summary>
    public Animator animator;

    /// <summary>
    /// Variable para saber que anim usar
    /// </summary>
    [AnimatorVariable("animator")]
    public string iTipoAnimacion;

    /// <summary>
    /// Variable para acelerar o reducir la anim
    /// </summary>
    [AnimatorVariable("animator")]
    public string fVelocidadAnimacion;

    /// <summary>
    /// Colliders de las patas
    /// </summary>
    public Collider2D ruedaA, ruedaB;

    private Vector3 posicionAnterior;

    void FixedUpdate()
    {
        UpdateVelocidadPatas();
    }

    private void UpdateVelocidadPatas()
    {
        if (!animator || string.IsNullOrEmpty(iTipoAnimacion) || string.IsNullOrEmpty(fVelocidadAnimacion))
        {
            return;
        }
        float velocidad = Mathf.Abs((transform.position.x - posicionAnterior.x) / Time.deltaTime);
        //Dibujar una barra con la velocidad actual
        Vector3 origenBarra = new Vector3(Time.realtimeSinceStartup % 5, 1);
        Color barraColor = Color.red;
        if (velocidad < umbralVelocidadMinima)
        {
            barraColor = Color.red;
        }
        else
        if (velocidad < umbralVelocidadMaxima)
        {
            barraColor = Color.blue;
        }
        else
        {
            barraColor = Color.cyan;
        }
        Debug.DrawLine(origenBarra, origenBarra + Vector3.up * velocidad * 3, barraColor, 5f);
        Debug.DrawLine(new Vector3(0, 1f + 3 * umbralVelocidadMinima), new Vector3(5, 1f + 3 * umbralVelocidadMinima), Color.green, 0.1f);
        Debug.DrawLine(new Vector3(0, 1f + 3 * umbralVelocidadMaxima), new Vector3(5, 1f + 3 * umbralVelocidadMaxima), Color.green, 0.1f);
        //Definir el tipo de caminado 
        if (velocidad < umbralVelocidadMinima)
        {
            animator.SetInteger(iTipoAnimacion, 0);
        }
        else if (velocidad < umbralVelocidadMaxima)
        {
            animator.SetInteger(iTipoAnimacion, 1);
        }
        else
        {
            animator.SetInteger(iTipoAnimacion, 2);
        }

        float velocidadAnimacion = Mathf.InverseLerp(umbralVelocidadMinima, umbralVelocidadMaxima, velocidad);
        velocidadAnimacion = Mathf.LerpUnclamped(velocidadAnimacionMinima, velocidadBaseEsperada, velocidadAnimacion);

        animator.SetFloat(fVelocidadAnimacion, velocidadAnimacion);
        posicionAnterior = transform.position;
    }
}
