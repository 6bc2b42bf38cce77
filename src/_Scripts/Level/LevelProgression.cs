// ReSharper disable once CheckNamespace
using System;

namespace Assets._Scripts.Level {

    /// <summary>
    /// Per-level progress record made only of public fields, with no behaviour of its own.
    /// </summary>
    public class LevelProgression {
        public int Id;
        public int AttemptCount;
        public int DieCount;
        public int PassedDistancePercent;
        public float PassedDistance;
        public Boolean IsUnlocked;
    }
}
