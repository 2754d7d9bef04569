/*
 * Holds a sprite and a tint color that Unity can serialize and show in the inspector.
 */
using UnityEngine;

[System.Serializable]
public class ExpresionBotBasico
{
    public Sprite sprite;
    public Color color = Color.white;
}
