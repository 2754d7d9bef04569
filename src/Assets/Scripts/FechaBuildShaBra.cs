/*
 * Holds only inspector-set labels and a date format string; it has no methods.
 */
using UnityEngine;

public class FechaBuildShaBra : MonoBehaviour
{
    public string textoEarly = "Early";
    public string textoDev = "Dev";
    public string dateFormat = "dd/M/yyyy hh:mm tt";
}
