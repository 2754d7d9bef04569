/*
 * Applies a temporary time-scale change while enabled, by registering an EstadoTiempo with
 * TimeManager and setting its sound and music slowdown factors. Update switches the component off
 * once the state is cleared or interrupted. OnDisable interrupts the state when
 * cortarAlDeshabilitar is set.
 */
using UnityEngine;

public class TimeScaleTrigger : MonoBehaviour
{
    public float timeScale;
    public float duracionTiempoReal = 1;

    public bool cortarAlDeshabilitar = true;

    [Range(0,1)]
    public float downscaleSFX = 1f;
    [Range(0, 1)]
    public float downscaleMusic = 1f;

    EstadoTiempo estadoTiempo;

    private void OnEnable()
    {
        if (estadoTiempo != null)
            Debug.LogError("estadoTiempo != null");

        // A scale of 1 changes nothing, so the component turns itself off without creating a
        // state.
        if (timeScale == 1)
        {
            enabled = false;
            return;
        }

        estadoTiempo = new EstadoTiempo(timeScale, duracionTiempoReal);
        TimeManager.Add(estadoTiempo);
        TimeManager.slowDownSFX = downscaleSFX;
        TimeManager.slowDownMusic = downscaleMusic;
    }

    private void Update()
    {
        if (estadoTiempo == null)
        {
            enabled = false;
        }
        else if (estadoTiempo.Interrumpido)
        {
            enabled = false;
        }
    }

    private void OnDisable()
    {
        // Setting Interrumpido and dropping the reference ends this trigger's effect; with
        // cortarAlDeshabilitar false, the state is left untouched.
        if (cortarAlDeshabilitar && estadoTiempo != null)
        {
            estadoTiempo.Interrumpido = true;
            estadoTiempo = null;
        }
    }
}
