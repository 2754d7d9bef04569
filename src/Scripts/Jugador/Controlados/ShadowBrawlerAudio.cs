/*
 * Plays one-shot sounds at the character's position when the ShadowBrawler on the same object
 * dashes, lands, jumps, wall-jumps or toggles camouflage. Awake wires each event to a handler that
 * passes a sound name to AudioPool, and wall jumps reuse the jump sound.
 */
using UnityEngine;

public class ShadowBrawlerAudio : MonoBehaviour
{
    [AudioString] public string dashear;
    [AudioString] public string aterrizar;
    [AudioString] public string saltar;
    [AudioString] public string camuflar;
    [AudioString] public string camuflarNot;
    ShadowBrawler personaje;
    void Awake()
    {
        // Looked up once here; the component must exist before any listener is added.
        personaje = GetComponent<ShadowBrawler>();
        
        personaje.AlIniciarDash.AddListener(AlIniciarDash);
        personaje.AlAterrizar.AddListener(AlAterrizar);
        personaje.AlSaltar.AddListener(AlSaltar);
        personaje.AlWallJumpear.AddListener(AlSaltar);
        personaje.AlCamuflar.AddListener(AlCamuflar);
        personaje.AlCamuflarNot.AddListener(AlCamuflarNot);
    }


    private void AlIniciarDash()
    {
        AudioPool.Play(dashear, transform.position);
    }
    private void AlAterrizar()
    {
        AudioPool.Play(aterrizar, transform.position);
    }
    private void AlSaltar()
    {
        AudioPool.Play(saltar, transform.position);
    }
    
    private void AlCamuflar()
    {
        AudioPool.Play(camuflar, transform.position);
    }
    private void AlCamuflarNot()
    {
        AudioPool.Play(camuflarNot, transform.position);
    }
}
