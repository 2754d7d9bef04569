/*
 * Settings that PopUpGenerico reads when showing content: mask size, title, subtitle, button label
 * defaults, and the scale factor applied.
 */
using UnityEngine;

public class PopupContenido : MonoBehaviour
{
    public PopUpGenerico.MascaraTipo tipoMascara = PopUpGenerico.MascaraTipo.Chica;

    public Traductor.String titulo;

    public Traductor.String subtitulo;

    public Traductor.String textoBack = "generales/back";

    public Traductor.String textoStart = "generales/continuar";

    public float scale = 1;
}
