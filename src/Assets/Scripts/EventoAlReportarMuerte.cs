/*
 * Turns the static ShadowBrawler death report into a per-object UnityEvent without arguments. It
 * subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Events;

public class EventoAlReportarMuerte : MonoBehaviour
{
    public UnityEvent AlReportarMuerte = new UnityEvent();

    private void Awake()
    {
        ShadowBrawler.AlReportarMuerte.AddListener(DoReporarMuerte);
    }

    private void OnDestroy()
    {
        ShadowBrawler.AlReportarMuerte.RemoveListener(DoReporarMuerte);
    }

    private void DoReporarMuerte(Ataque at, ShadowBrawler gp)
    {
        AlReportarMuerte.Invoke();
    }
}
