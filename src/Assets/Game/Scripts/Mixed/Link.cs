/*
 * Fetches a participant list over HTTP at startup, parses it from JSON and runs an animated random
 * draw over it. Start launches CargarParticipantes, which polls the request every frame and on
 * success replaces grupo. IniciarSorteo then starts the Sorteo coroutine, which steps through the
 * entries and calls Mostrar on each until the search time runs out, keeping the last one shown as
 * ganador. The Animator and the UnityEvents signal load errors, each candidate shown and the final
 * pick, and while sorteoCo is set a second draw cannot start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Networking;

public class RaffleLink : MonoBehaviour
{
    private const string url = "https://script.google.com/macros/s/SCRIPT_DEPLOYMENT_ID/exec?todo=1";

    //Participante Interno :)
    [System.Serializable]
    public class Participante
    {
        //Aca va tambien el Mail, timestamp, alias, twitter, wantit
        public string email = "";
        /// <summary>
        /// JsonUtility fills these fields by matching the JSON keys by name.
        /// </summary>
        public string timestamp = "";
        public string alias = "";
        public string twitter = "";
        public string wantit = "";
    }

    //Grupos de Participantes
    [System.Serializable]
    public class GrupoDeParticipantes
    {
        //Aca estan todos los participantes, listando infinita
        public List<Participante> participantes = new List<Participante>();
    }

    /// <summary>
    /// Optional: Play does nothing when this is unassigned or when the requested state name is
    /// empty.
    /// </summary>
    public Animator animatorControl;
    [AnimatorStateString]
    public string errorAnim;
    [AnimatorStateString]
    public string buscandoAnim;
    [AnimatorStateString]
    public string encontradoAnim;

    //Definimos Errores y Link
    public Text textError = null;
    public Text textAlias = null;
    public Text textTwitter = null;
    public Text textWantit = null;

    /// <summary>
    /// AlRecuperarParticipantes fires after a successful load, AlElegirParticipante once per draw
    /// when the winner is set, and AlMostrarParticipante for every candidate shown during the
    /// search.
    /// </summary>
    public UnityEvent AlRecuperarParticipantes = new UnityEvent();
    public UnityEvent AlElegirParticipante = new UnityEvent();
    public UnityEvent AlMostrarParticipante = new UnityEvent();

    //variables
    private string json = "";
    /// <summary>
    /// noRepeat removes each winner from grupo.participantes, so later draws cannot pick it again.
    /// busquedaSaltoMaximo is the exclusive upper bound of each step: with 3, every step advances 1
    /// or 2 entries.
    /// </summary>
    public bool noRepeat = true;
    public int busquedaSaltoMaximo = 3;
    /// <summary>
    /// Both durations are measured in real time, so they ignore Time.timeScale.
    /// </summary>
    public float duracionDeBusqueda = 5f;
    public float duracionMuestra = 0.5f;
    public GrupoDeParticipantes grupo = new GrupoDeParticipantes();
    private Coroutine sorteoCo = null;
    private Participante ganador = null;
    //funciones de juego
    void Start()
    {
        AlRecuperarParticipantes.AddListener(() => { ParticipantesRecuperados(); });
        StartCoroutine(CargarParticipantes());
    }

    /// <summary>
    /// Writes the candidate to whichever Text fields are assigned, raises AlMostrarParticipante and
    /// replays the searching animation. Sorteo calls it once per step.
    /// </summary>
    void Mostrar(Participante part)
    {
        if (textAlias)
            textAlias.text = part.alias;
        if (textTwitter)
            textTwitter.text = part.twitter;
        if (textWantit)
            textWantit.text = part.wantit;
        AlMostrarParticipante.Invoke();
        Play(buscandoAnim);
    }

    [ContextMenu("IniciarSorteo")]
    public void IniciarSorteo()
    {
        // Runs only in play mode. A call made while sorteoCo holds a running draw is ignored.
        if(Application.isPlaying && sorteoCo == null)
            sorteoCo = StartCoroutine(Sorteo());
    }

    IEnumerator Sorteo()
    {
        // With no participants, nothing is shown and no winner is chosen.
        if (grupo != null && grupo.participantes != null && grupo.participantes.Count > 0)
        {
            List<Participante> lista = grupo.participantes;
            int sel = Random.Range(0, lista.Count);
            float t = Time.unscaledTime;
            // Example: a 5 s search that shows each candidate for 0.5 s shows about ten
            // candidates.
            while (Time.unscaledTime < t + duracionDeBusqueda)
            {
                sel += Random.Range(1, busquedaSaltoMaximo);
                // Wraps around the end of the list. Example: with 5 entries, sel 4 and a step of
                // 2, sel becomes 6, and 6 % 5 = 1.
                sel %= lista.Count;
                Mostrar(lista[sel]);
                yield return new WaitForSecondsRealtime(duracionMuestra);
            }
            // The winner is whichever candidate was on screen when the time ran out.
            ganador = lista[sel];
            AlElegirParticipante.Invoke();

            Play(encontradoAnim);

            // lista is the same list object as grupo.participantes, so this removal changes the
            // group itself.
            if(noRepeat)
                lista.Remove(ganador);
        }
        sorteoCo = null;
    }

    /// <summary>
    /// Sends the request and returns at once; the caller has to poll it until isDone.
    /// </summary>
    public UnityWebRequest RealizarBusqueda()
    {
        var request = UnityWebRequest.Get(url);
        request.SendWebRequest();
        return request;
    }

    public IEnumerator CargarParticipantes()
    {
        if (!Application.isPlaying)
            yield break;
        var request = RealizarBusqueda();
        // Checked once per frame. The loop also exits as soon as an HTTP or network error is
        // flagged.
        while (!request.isDone && !request.isHttpError && !request.isNetworkError)
            yield return null;
        if(request.isHttpError || request.isNetworkError)
        {
            Play(errorAnim);

            if(textError)
                textError.text = request.error;

            Debug.LogError(request.error);
            yield break;
        }
        else
        {
            json = request.downloadHandler.text;
            // JsonUtility expects a top-level object whose participantes array holds objects with
            // Participante's field names. The previous group is replaced as a whole.
            grupo = JsonUtility.FromJson<GrupoDeParticipantes>(json);
            AlRecuperarParticipantes.Invoke();
        }
    }

    void Play(string anim)
    {
        if(animatorControl && !string.IsNullOrEmpty(anim))
            animatorControl.Play(anim);
    }

    void ParticipantesRecuperados()
    {
    }
}
