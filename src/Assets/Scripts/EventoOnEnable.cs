/*
 * Fires AlEnable each time this component becomes enabled.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventoOnEnable : MonoBehaviour
{
    public UnityEvent AlEnable = new UnityEvent();
    private void OnEnable()
    {
        AlEnable.Invoke();
    }
}
