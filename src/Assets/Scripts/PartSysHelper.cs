/*
 * Gives cached access to the ParticleSystem and ParticleSystemRenderer on the same object. Each
 * getter calls GetComponent again whenever its cache is null.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class PartSysHelper : MonoBehaviour
{
    private ParticleSystem pSys;
    private ParticleSystemRenderer pSysRend;
    public ParticleSystem particleSystem
    {
        get
        {
            if (!pSys)
                return pSys = GetComponent<ParticleSystem>();
            else return pSys;
        }
    }
    public ParticleSystemRenderer particleSystemRenderer
    {
        get
        {
            if (!pSysRend)
                return pSysRend = GetComponent<ParticleSystemRenderer>();
            else return pSysRend;
        }
    }
}
