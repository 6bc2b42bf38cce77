/*
 * tvOS user data held only in memory. The overridden properties are plain auto-properties,
 * DeleteData just replaces the progression list, and Save writes nothing. Coins start at
 * EconomyController.CoinsInitialCount.
 */
using Assets._Scripts.Pack;
using System.Collections.Generic;

namespace Assets._Scripts.Data {
    public class TvOsUserDataController : UserDataController {
        public TvOsUserDataController(GeneralController controllers) : base(controllers) {
            // Set in the constructor so the in-memory balance starts at the initial count rather
            // than 0.
            Coins = EconomyController.CoinsInitialCount;
        }

        public override bool IsTrailerShown { get; set; }

        public override int LastPlayedPackId { get; protected set; }

        public override int DieCount { get; protected set; }
        public override int JumpCount { get; protected set; }
        public override int SwitchCount { get; protected set; }
        public override int SwitchCountInTheAir { get; protected set; }

        public override int Coins { get; protected set; }

        public override bool NoAdsBought { get; set; }
        /// <summary>
        /// Both flags default to false, so AudioController plays nothing until the player switches
        /// them on.
        /// </summary>
        public override bool IsSoundOn { get; set; }
        public override bool IsMusicOn { get; set; }

        public override bool IsRatePopupShown { get; set; }

        public override void DeleteData() {
            _packProgressionList = new List<PackProgression>();
        }

        public override void Save() {
            if (_packProgressionList == null) {
                return;
            }
        }
    }
}
