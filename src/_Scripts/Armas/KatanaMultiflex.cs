/*
 * Adds an optional dash attack to a combo weapon. Setting Creador wires AlDashear to the owner's
 * AlIniciarDash. When atacaCuandoDashea is set and no cooldown is running, AlDashear fires
 * ataqueDash in the action direction and starts a cooldown of enfriamiento.
 */
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class KatanaMultiflex : ArmaMultiflexCombo
{
    public bool atacaCuandoDashea;
    public Ataque ataqueDash;

   

    /// <summary>
    /// Finished cooldown states, flagged by Eliminar, are cleared here so they stop blocking; the
    /// dash attack needs both cooldowns cleared and the component enabled.
    /// </summary>
    private bool DisponibleAtDash
    {
        get
        {
            if(enEnfriamiento != null && enEnfriamiento.Eliminar)
            {
                enEnfriamiento = null;
            }

            if (enEnfriamientoCombo != null && enEnfriamientoCombo.Eliminar)
            {
                enEnfriamientoCombo = null;
            }
            return enEnfriamiento == null && enEnfriamientoCombo == null && enabled;
        }
    }

   
    public override PersonajeGenerico Creador
    {
        get
        {
            return creador;
        }
        set
        {
            if (!value)
            {
                Unsubscribe();
            }

            // The component is switched off and then back on only when the new owner exists.
            enabled = false;
            creador = value;
            enabled = creador;

            if (creador)
            {
                Subscribe();
            }

        }
    }

    private void Subscribe()
    {
        if (ShadowBrawler)
        {
            ShadowBrawler.AlIniciarDash.AddListener(AlDashear);
        }
    }

    private void Unsubscribe()
    {
        if (ShadowBrawler)
        {
            ShadowBrawler.AlIniciarDash.RemoveListener(AlDashear);
        }
    }

    private void AlDashear()
    {
        if(atacaCuandoDashea && DisponibleAtDash)
        {
            Atacar(ShadowBrawler.DireccionAccion, ataqueDash);
            enEnfriamiento = new MivoroEstado("enfriamiento", enfriamiento);

        }
    }
}
