/*
 * Holds a goal's team colour, active state and charge. It passes them to an optional Animator and
 * tints every SpriteRenderer and UI Image beneath it; Distancia and EnRadio measure how far a
 * point is from it.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanastaMetegol : MonoBehaviour {
    //Lógica
    public float radio = 1;
    public int equipo = -1;
    [System.NonSerialized]
    public Color ColorEquipo;

    //Visual
    public Image circuloCarga;
    [AnimatorVariable]
    public string bActivo; 
    [AnimatorVariable]
    public string fCargando;
    [ColorDePaleta]
    public Color colorBase;

    Animator animator;
    Animator Animator {
        get {
            // Caches the Animator; if there is none, GetComponent runs again on every access.
            if (!animator) {
                return animator = GetComponent<Animator>();
            }
            return animator;
        }
    }

    SpriteRenderer[] spRends;
    Image[] imgs;
    bool _activo;
    public bool Activo {
        get {
            return _activo;
        }
        set {
            _activo = value;
            if (Animator) {
                Animator.SetBool(bActivo, _activo);
            }
            foreach (var item in spRends) {
                item.color = _activo ? ColorEquipo : colorBase;
            }
            foreach (var item in imgs) {
                item.color = _activo ? ColorEquipo : colorBase;
            }
        }
    }
    float _carga;
    public float Carga {
        get {
            return _carga;
        }
        set {
            _carga = value;
            if (Animator) {
                Animator.SetFloat(fCargando, _carga);
            }
        }
    }

    private void Awake() {
        // The arrays are filled before Activo is set because its setter loops over them.
        spRends = GetComponentsInChildren<SpriteRenderer>();
        imgs = GetComponentsInChildren<Image>();
        Activo = false;
        Carga = 0;
    }

    public float Distancia(Vector3 deQue) {
        return Vector3.Distance(transform.position, deQue);
    }

    public bool EnRadio(Vector3 deQue) {
        // Strict test: a point exactly radio away counts as outside.
        return Distancia(deQue) < radio;
    }
}
