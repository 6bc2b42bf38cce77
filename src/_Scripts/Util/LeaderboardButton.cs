/*
 * Switches the Spine skeleton on this object's SkeletonGraphic to the "google play" skin when it
 * starts.
 */
using UnityEngine;

using Spine.Unity;

namespace Assets._Scripts.Util
{
    public class LeaderboardButton : MonoBehaviour {
        
        void Start () {
            SkeletonGraphic skeletonGraphic = GetComponent<SkeletonGraphic>();
            skeletonGraphic.Skeleton.SetSkin("google play");
        }
    }
}
