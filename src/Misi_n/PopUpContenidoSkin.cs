/*
 * Popup content that displays a character skin. Assigning Skin destroys any different previous
 * one, hides the placeholder, moves the new skin to the placeholder's parent and position, and
 * sets it to the Gana state.
 */
using UnityEngine;

public class PopUpContenidoSkin : PopupContenido
{
    public RectTransform skinEjemplo;

    PerfilSkin skin;

    #region Get Sets

    public PerfilSkin Skin
    {
        get { return skin; }
        set
        {
            if (skin != null && skin != value)
            {
                Destroy(skin.gameObject);
            }
            skinEjemplo.gameObject.SetActive(false);
            skin = value;
            skin.transform.SetParent(skinEjemplo.parent);
            skin.transform.position = skinEjemplo.position;
            skin.Estado = PerfilSkin.EstadoPerfil.Gana;
        }
    }

    #endregion
}
