/*
 * Each frame, maps inputs to the playback speed of the active InstantReplay. Start skips the
 * replay, holding Camuflar selects slow motion, holding Dashear selects rewind, and releasing both
 * returns to the base scale.
 */
using UnityEngine;

public class MenuReplay : MenuGenerico
{
    public float timeScaleBase = 1;
    public float timeScaleSlow = 0.1f;
    public float timeScaleRewin = -0.5f;

    private void Awake()
    {
        Canvas.worldCamera = Camera.main;
    }

    private void Update()
    {
        if(InstantReplay.InstantReplay.Activa)
        {
            if(Control.Start && !Transicion.Activa)
            {
                InstantReplay.InstantReplay.Activa.Saltear();
                // Disabling after the skip stops later Update calls, so Start is not handled
                // twice.
                enabled = false;
            }
            else
            {
                if (Control.Camuflar)
                {
                    slowmo = true;
                }
                else if (Control.CamuflarReleased)
                {
                    slowmo = false;
                }

                if (Control.Dashear)
                {
                    rewind = true;
                }
                else if (Control.DashearReleased)
                {
                    rewind = false;
                }

                // Rewind has priority over slow motion: with both held, timeScaleRewin is applied,
                // and slow motion takes over again once Dashear is released.
                if (rewind)
                {
                    InstantReplay.InstantReplay.Activa.timeScaleDeReplay = timeScaleRewin;
                }
                else if (slowmo)
                {
                    InstantReplay.InstantReplay.Activa.timeScaleDeReplay = timeScaleSlow;
                }
                else
                {
                    InstantReplay.InstantReplay.Activa.timeScaleDeReplay = timeScaleBase;
                }
            }
        }
    }

    /// <summary>
    /// These flags persist across frames because each is set only when its input reports pressed
    /// and cleared only when it reports released.
    /// </summary>
    private bool slowmo;
    private bool rewind;
}
