// Stand-in for Unity's animation assets: a clip is a named length with the events the host gives it (a time and
// the name of the method to call on the animated object), and a controller is the list of clips its states
// play; the Animator stand-in reads a state's length and events from it by name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
        [SerializeField] private float duracion;

        public float length { get { return duracion; } set { duracion = value; } }

        internal readonly List<(float tiempo, string funcion)> eventos = new List<(float, string)>();
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] clips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return clips; } set { clips = value; } }
    }
}
