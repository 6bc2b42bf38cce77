// Stand-in for the Spine skeletal animation runtime (Spine, Spine.Unity): nothing is drawn; the
// animation state keeps the track entries it is told, and a skeleton keeps its skin.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        public string Animation { get; internal set; }
        public bool Loop { get; internal set; }
        public float time { get; set; }
        public float lastTime { get; set; }
        public float timeScale { get; set; } = 1;
    }

    public class AnimationState
    {
        private readonly Dictionary<int, TrackEntry> _tracks = new Dictionary<int, TrackEntry>();

        /// <summary>
        /// Any name is kept; Spine throws ArgumentException for an animation not found.
        /// </summary>
        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return _tracks[trackIndex] = new TrackEntry { Animation = animationName, Loop = loop };
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return _tracks.TryGetValue(trackIndex, out TrackEntry entry) ? entry : null;
        }

        public void ClearTracks()
        {
            _tracks.Clear();
        }
    }

    public class Skeleton
    {
        public string Skin { get; private set; }

        /// <summary>
        /// Any name is kept; Spine throws ArgumentException for a skin not found.
        /// </summary>
        public void SetSkin(string skinName)
        {
            Skin = skinName;
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        public AnimationState state { get; } = new AnimationState();
    }

    public class SkeletonGraphic : MonoBehaviour
    {
        public Skeleton Skeleton { get; } = new Skeleton();
    }
}
