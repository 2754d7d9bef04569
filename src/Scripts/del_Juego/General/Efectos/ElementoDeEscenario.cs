/*
 * Empty marker component; requires ColorDePaleta and allows one per object.
 */
using UnityEngine;

[DisallowMultipleComponent, RequireComponent(typeof(ColorDePaleta))]
public class ElementoDeEscenario : MonoBehaviour {
}
