using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Kama arrojada: avisa cuando queda interrumpida (chocó, fue bloqueada o terminó su rango).
/// </summary>
public class AtaqueKama : Flecha
{
    public UnityEvent AlSerInterrumpido = new UnityEvent();

    public override bool Interrumpido
    {
        get { return interrumpido; }
        set
        {
            bool antes = interrumpido;
            interrumpido = value;
            if (value && !antes)
            {
                AlSerInterrumpido.Invoke();
            }
        }
    }
}
