using UnityEngine;

/// <summary>
/// Algo que puede recibir ataques: avisa por AlRecibirAtaque mientras esta habilitado.
/// </summary>
public class Atacable : MonoBehaviour
{
    public UnityEventAtaque AlRecibirAtaque = new UnityEventAtaque();

    public void RecibirAtaque(Ataque ataque)
    {
        if (enabled)
        {
            AlRecibirAtaque.Invoke(ataque);
        }
    }
}
