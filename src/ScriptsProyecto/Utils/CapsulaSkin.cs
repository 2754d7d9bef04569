/*
 * In Start, replaces the skin prefab reference with a child instance placed at posicionSkin in
 * local space. It then sets bPausa and jumps the instance to the end of state eEscudo.
 */
using UnityEngine;

public class CapsulaSkin : Atacable
{
    public Animator skin;

    [AnimatorStateString("skin")] public string eEscudo;

    [AnimatorVariable("skin")] public string bPausa;

    public Vector2 posicionSkin;

    void Start()
    {
        if (skin != null)
        {
            skin = Instantiate(skin, transform.TransformPoint(posicionSkin), Quaternion.identity, transform);
            skin.SetBool(bPausa, true);
            // Layer -1 picks the first layer that has the state, and normalized time 1 puts it at
            // the end of the state.
            skin.Play(eEscudo, -1, 1);
        }
        else
        {
            Debug.Log("Skin is null");
        }
    }


}
