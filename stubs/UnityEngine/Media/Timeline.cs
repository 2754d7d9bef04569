// Stand-in for Unity's Timeline types that the game names: a control track asset and a timeline clip.
// They hold nothing the game reads; no timeline is evaluated.
namespace UnityEngine.Timeline
{
    public abstract class TrackAsset : ScriptableObject
    {
    }

    public class ControlTrack : TrackAsset
    {
    }

    public class TimelineClip
    {
    }
}
