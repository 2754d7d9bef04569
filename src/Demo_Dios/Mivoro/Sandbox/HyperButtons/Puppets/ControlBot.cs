/*
 * Provides input whose values are plain public fields, written by other code or the inspector and
 * exposed through the ControlGenerico overrides. LateUpdate clears dash, shield, camouflage,
 * attack, start, back and config at the end of every frame, so setting one of them gives a
 * one-frame press. Axes, jump, dance, pause, accept and the released flags stay as set until
 * changed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


public class ControlBot : ControlGenerico
{
    public float x, y;
    public bool camuflar, atacar;
    public bool start, volver, bailar, config, pausa, aceptar;

    /// <summary>
    /// These are the inspector-visible backing fields for saltar, escudar and dashear.
    /// </summary>
    [SerializeField] bool m_saltar, m_escudar, m_dashear;

    public override Traductor.String Nombre => "controles/testingbot";
    public override float X => x;
    public override float Y => y;
    /// <summary>
    /// Jump reads as held only while its released flag is off. SaltarReleased reads true only while
    /// the button is not held.
    /// </summary>
    public override bool Saltar
    {
        get => saltar && !saltarReleased;
    }

    public override bool SaltarReleased => saltarReleased && !saltar;

    public override bool Escudar
    {
        get => escudar;
    }
    
    public override bool Dashear => dashear;

    public override bool DashearReleased => dashearReleased && !dashear;

    public override bool Camuflar => camuflar;
    public override bool CamuflarReleased => camuflarReleased && !camuflar;
    public override bool Atacar => atacar;
    public override bool Pausa => pausa;
    public override bool Aceptar => aceptar; 
    public override bool AtacarReleased => atacarReleased; 
    public override bool Start => start;
    public override bool Volver => volver;
    public override bool Bailar => bailar;
    public override bool Config => config;

    public bool saltarReleased, atacarReleased, camuflarReleased;
    public bool dashearReleased;
    public bool saltar
    {
        get => m_saltar;
        set
        {
            m_saltar = value;
        }
    }
    public bool escudar
    {
        get => m_escudar;
        set
        {
            m_escudar = value;
        }
    }
    public bool dashear
    {
        get => m_dashear;
        set
        {
            m_dashear = value;
        }
    }

    private void LateUpdate()
    {
        dashear = start = config = escudar = false;
        camuflar = atacar =  camuflar = atacar = start = volver= false;
    }

    /// <summary>
    /// There is nothing to load or save for this control.
    /// </summary>
    public override void CargarConfiguracion()
    {
    }

    public override void GuardarConfiguracion()
    {
    }
}
