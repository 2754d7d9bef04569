/*
 * Serializable UnityEvent with one string argument, for inspector-wired listeners.
 */
using UnityEngine.Events;

[System.Serializable]
public class UnityEventString : UnityEvent<string>
{
}
