using UnityEngine;

public class VariacionPorTeclado : MonoBehaviour
{
    [AnimatorVariable]
    public string variableTipoInput;
    public bool defaultEsTeclado;
    static bool teclado;
    Animator anim;

    public bool Teclado
    {
        get => teclado;

        set
        {
            teclado = value;
            if (Anim)
            {
                if (teclado)
                {
                    // The parameter is 0 when the current input matches defaultEsTeclado and 1
                    // otherwise. With defaultEsTeclado true, the keyboard gives 0 and another
                    // control gives 1.
                    Anim.SetInteger(variableTipoInput, defaultEsTeclado ? 0 : 1);
                }
                else
                {
                    Anim.SetInteger(variableTipoInput, defaultEsTeclado ? 1 : 0);
                }
            }
        }
    }

    Animator Anim
    {
        get
        {
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }

            return anim;
        }
    }

    private void Awake()
    {
        if (Anim)
        {
            if (teclado)
            {
                Anim.SetInteger(variableTipoInput, defaultEsTeclado ? 0 : 1);
            }
            else
            {
                Anim.SetInteger(variableTipoInput, defaultEsTeclado ? 1 : 0);
            }
        }
    }

    private void Update()
    {
        foreach (var control in Controles.Todos)
        {
            if (control.Actividad)
            {
                Teclado = control is InputTeclado;
                break;
            }
        }
    }
}
