/*
 * Plays a list of AnimationClips one at a time through the Animator's own playable graph, by
 * swapping the source of output 0. Start builds one clip playable per clip, each with a duration
 * equal to its clip's length, and then calls Cambiar(0). Cambiar steps the selection by dir and
 * restarts the chosen clip, but only while the graph reports itself done.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Animations;

public class PlayClipSimple : MonoBehaviour {
    public List<AnimationClip> clips = new List<AnimationClip>();
    List<AnimationClipPlayable> clipsPlayable = new List<AnimationClipPlayable>();

    public Animator animator;

    PlayableGraph graph;
    PlayableOutput animController;
    AnimationClipPlayable clipplayable;

    int selActual = 0;

    private void Awake() {
        if (!animator) {
            animator = GetComponent<Animator>();
        }
    }

    private void Start() {
        if (animator) {
            if (clips != null && clips.Count > 0) {
                graph = animator.playableGraph;
                animController = graph.GetOutput(0);

                foreach (var clip in clips) {
                    var aux = AnimationClipPlayable.Create(graph, clip);
                    aux.SetDuration(clip.length);//Como soy evil lo haogo asi y no cambio la velocidad interna
                    clipsPlayable.Add(aux);
                }

                Cambiar(0);
            }
        }
    }

    private void OnDestroy() {
        if (graph.IsValid()) {
            graph.Destroy();
        }
    }

    public void Cambiar(int dir) {
        if (!enabled) return;
        if (clips != null && clips.Count > 0 && Done) {
            // Wraps in both directions: with 3 clips, selection 0 and dir -1 give ((-1 % 3) + 3) %
            // 3 = 2.
            selActual = ((selActual + dir) % clips.Count + clips.Count) % clips.Count;
            // Clearing the done flag and rewinding lets a clip that already finished play again
            // from the start.
            clipsPlayable[selActual].SetDone(false);
            clipsPlayable[selActual].SetTime(0);
            animController.SetSourcePlayable(clipsPlayable[selActual]);
        }
    }

    //***UTILIDADES***
    public bool Done {
        get {
            if (!graph.IsValid()) return false;
            return graph.IsDone();
        }
    }

    public int PlayableCount {
        get {
            if (!graph.IsValid()) return 0;
            // Counts playables and outputs together.
            return graph.GetPlayableCount() + graph.GetOutputCount();
        }
    }
}
