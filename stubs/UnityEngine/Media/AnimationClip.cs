// Stand-in for Unity's animation assets: a clip is a named length (set by the host), and a controller is
// the list of clips its states play; the Animator stand-in reads a state's length from it by name.
namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public class AnimationClip : Motion
    {
        [SerializeField] private float duracion;

        public float length { get { return duracion; } set { duracion = value; } }
    }

    public class RuntimeAnimatorController : Object
    {
        [SerializeField] private AnimationClip[] clips = new AnimationClip[0];

        public AnimationClip[] animationClips { get { return clips; } set { clips = value; } }
    }
}
