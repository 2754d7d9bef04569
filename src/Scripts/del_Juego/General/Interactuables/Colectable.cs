/*
 * Holds a collectable's display data and its locked state. That state is persisted in PlayerPrefs
 * under a fixed prefix plus Id. With an empty Id, reads fall back to bloqueadoPorDefecto and
 * writes are dropped. In early mode, items with ignorarEnEarly always read as locked.
 */
using System;
using UnityEngine;

public class Colectable : MonoBehaviour
{
    public bool IgnorarPorEarly { get { return ignorarEnEarly && ConfiguracionShadowBrawlers.ModoEarly; } }

    public bool Bloqueado
    {
        get
        {
            if (ignorarEnEarly && ConfiguracionShadowBrawlers.ModoEarly) return true;

            if (string.IsNullOrEmpty(Id))
                return bloqueadoPorDefecto;
            // Stored as 1 for locked and 0 for unlocked; a missing key yields bloqueadoPorDefecto.
            return PlayerPrefs.GetInt(prefixPlayerPref + Id, bloqueadoPorDefecto ? 1 : 0) == 1;
        }
        set
        {
            if (!string.IsNullOrEmpty(Id))
                PlayerPrefs.SetInt(prefixPlayerPref + Id, value ? 1 : 0);
        }
    }
    public string Id { get { return id; } private set { id = value; } }
    const string prefixPlayerPref = "Colectable.Bloqueado.";
    public Traductor.String Nombre = "";
    public Sprite icono;

    [SerializeField]
    string id = "";
    public PopupContenido popUpDesbloqueo;
    public bool bloqueadoPorDefecto;
    public bool ignorarEnEarly = true;
    public int nivelDesbloqueo;
    public bool agarrableRandom = true;
}
