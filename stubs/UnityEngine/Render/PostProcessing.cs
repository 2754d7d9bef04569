// Stand-in for Unity's Post-Processing Stack v1: a profile keeps whether bloom and vignette are on, and the
// behaviour that applies it to a camera keeps its profile; no image is processed.
using System;

namespace UnityEngine.PostProcessing
{
    [Serializable]
    public class PostProcessingModel
    {
        public bool enabled;
    }

    public class PostProcessingProfile : ScriptableObject
    {
        public PostProcessingModel bloom = new PostProcessingModel();
        public PostProcessingModel vignette = new PostProcessingModel();
    }

    public class PostProcessingBehaviour : MonoBehaviour
    {
        public PostProcessingProfile profile;
    }
}
