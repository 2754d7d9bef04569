/*
 * Plays one of five configured clips through AudioPool at the object's current position. The clip
 * is chosen by a TiposDeSonido value.
 */
using UnityEngine;

public class AudioPersonajeEventos : MonoBehaviour
{
    public enum TiposDeSonido
    {
        Paso,
        Ropa,
        Gira,
        VozSalto,
        VozAtaque
    }

    /// <summary>
    /// Each enum member maps to one field here; VozAtaque maps to clipVozAtaca.
    /// </summary>
    [AudioString] public string clipPaso, clipRopa, clipGira, clipVozSalto, clipVozAtaca;

    public void PlaySonido(TiposDeSonido sonido)
    {
        switch (sonido)
        {
            case TiposDeSonido.Paso:
                AudioPool.Play(clipPaso, transform.position);
                break;

            case TiposDeSonido.Ropa:
                AudioPool.Play(clipRopa, transform.position);
                break;

            case TiposDeSonido.Gira:
                AudioPool.Play(clipGira, transform.position);
                break;

            case TiposDeSonido.VozSalto:
                AudioPool.Play(clipVozSalto, transform.position);
                break;

            case TiposDeSonido.VozAtaque:
                AudioPool.Play(clipVozAtaca, transform.position);
                break;

            // A value outside the five named members, such as an int cast to the enum, plays
            // nothing.
            default:
                break;
        }
    }

}
