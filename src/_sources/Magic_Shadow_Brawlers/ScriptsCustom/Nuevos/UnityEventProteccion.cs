/*
 * UnityEvent with a HabilidadProteccion argument, not marked Serializable.
 */
using UnityEngine.Events;

public class UnityEventProteccion : UnityEvent<HabilidadProteccion> { }
