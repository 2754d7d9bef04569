/*
 * Serializable UnityEvent with one Vector3 argument, for inspector-wired listeners.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UnityEventVector3 : UnityEvent<Vector3>
{

}
