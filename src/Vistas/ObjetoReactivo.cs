using UnityEngine;

// Decorado que reacciona a las explosiones: recibe un empujon y dispara su animacion.
public class ObjetoReactivo : MonoBehaviour
{
    public float fuerza = 3f;
    [AnimatorVariable] public string triggerReaccion;

    public void RecibirAtaqueImpulso(Vector3 direccion, Vector3 punto)
    {
        var rigid = GetComponent<Rigidbody2D>();
        if (rigid)
            rigid.AddForceAtPosition((Vector2)direccion.normalized * fuerza, punto, ForceMode2D.Impulse);
        var animator = GetComponent<Animator>();
        if (animator && !string.IsNullOrEmpty(triggerReaccion))
            animator.SetTrigger(triggerReaccion);
    }
}
