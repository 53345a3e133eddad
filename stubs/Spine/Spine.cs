// Stands in for the Spine runtime (spine-unity): SkeletonAnimation with its AnimationState (records the animations set) and Skeleton (keeps a colour).
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class Animation { public string Name; public Animation(string name) { Name = name; } }
    public class TrackEntry { public int TrackIndex; public Animation Animation; public bool Loop; }

    public class AnimationState
    {
        readonly List<TrackEntry> tracks = new List<TrackEntry>();
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            var e = new TrackEntry { TrackIndex = trackIndex, Animation = new Animation(animationName), Loop = loop };
            tracks.RemoveAll(t => t.TrackIndex == trackIndex);
            tracks.Add(e);
            return e;
        }
        public TrackEntry GetCurrent(int trackIndex) => tracks.Find(t => t.TrackIndex == trackIndex); // stand-in: lets a host read what was set
    }

    public class Skeleton
    {
        Color color = Color.white;
        public Color GetColor() => color;
        public void SetColor(Color c) { color = c; }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public Spine.AnimationState state = new Spine.AnimationState();
        public Skeleton skeleton = new Skeleton();
        void Awake() { state = new Spine.AnimationState(); skeleton = new Skeleton(); }
    }
}


