using UnityEngine;

// Atributos para el inspector del editor: no hacen nada en el juego.

/// <summary>
/// String que nombra un parametro del Animator del campo indicado (o del propio objeto).
/// </summary>
public class AnimatorVariable : PropertyAttribute
{
    public readonly string campoAnimator;

    public AnimatorVariable()
    {
    }

    public AnimatorVariable(string campoAnimator)
    {
        this.campoAnimator = campoAnimator;
    }
}

/// <summary>
/// String que nombra un estado del Animator del campo indicado (o del propio objeto).
/// </summary>
public class AnimatorStateString : PropertyAttribute
{
    public readonly string campoAnimator;
    // Buscar los estados en todos los Animators del objeto y sus hijos
    public readonly bool enHijos;

    public AnimatorStateString()
    {
    }

    public AnimatorStateString(string campoAnimator)
    {
        this.campoAnimator = campoAnimator;
    }

    public AnimatorStateString(bool enHijos)
    {
        this.enHijos = enHijos;
    }
}

/// <summary>
/// String que guarda la ruta de una escena, elegida como asset de escena en el inspector.
/// </summary>
public class SceneAssetPathAsString : PropertyAttribute
{
}

/// <summary>
/// Muestra el campo solo cuando el campo bool indicado vale mostrarSi.
/// </summary>
public class Ocultador : PropertyAttribute
{
    public readonly string campo;
    public readonly bool mostrarSi;

    public Ocultador(string campo, bool mostrarSi = true)
    {
        this.campo = campo;
        this.mostrarSi = mostrarSi;
    }
}
