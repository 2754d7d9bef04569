/*
 * Counts, per ShadowBrawler, the fixed physics steps from a jump to the start of its fall and from
 * that fall to landing, logging each count and drawing a green up arrow at each jump.
 */
using System.Collections.Generic;
using UnityEngine;

public class DebugerPlatformer : MonoBehaviour
{
    Dictionary<ShadowBrawler, float> registroSalto = new Dictionary<ShadowBrawler, float>();
    Dictionary<ShadowBrawler, int> registroSaltoFCount = new Dictionary<ShadowBrawler, int>();

    public int frameRate = -1;
    /// <summary>
    /// Raised once per FixedUpdate, so logged differences are physics steps, not rendered frames.
    /// </summary>
    int fcount;
    private void FixedUpdate()
    {
        fcount++;
    }
    private void Awake()
    {
        // The default of -1 keeps Unity's platform frame rate.
        Application.targetFrameRate = frameRate;
    }

    private void OnDestroy()
    {
    }

    void AlSaltar(ShadowBrawler plat)
    {
        MivoroGizmoSpawner.DibujarFlecha(plat.Position, Vector3.up, Color.green, -1);
        if (!registroSalto.ContainsKey(plat))
            registroSalto.Add(plat, 0);
        registroSalto[plat] = plat.Position.y * 100;

        if (!registroSaltoFCount.ContainsKey(plat))
            registroSaltoFCount.Add(plat, 0);
        registroSaltoFCount[plat] = fcount;
    }
    void AlCaer(ShadowBrawler plat)
    {
        if (registroSaltoFCount.ContainsKey(plat))
        {
            Debug.Log("dif salto f: " + (fcount - registroSaltoFCount[plat]));
        }
        // Restamping here makes the landing log cover only the fall: jump at 10, fall at 25, land
        // at 40 logs 15, then 15.
        registroSaltoFCount[plat] = fcount;
    }
    void AlAterrizar(ShadowBrawler plat)
    {
        // A landing with no earlier jump or fall logs nothing.
        if (registroSaltoFCount.ContainsKey(plat))
        {
            Debug.Log("dif cae f: " + (fcount - registroSaltoFCount[plat]));
        }
    }
}
