/*
 * Acts as a single lookup point for the app's service controllers. Awake finds one active instance
 * of each and stores it in a public field, so other scripts can reach them through this object.
 * Awake overwrites any inspector value with the search result, which is null when no instance is
 * active.
 */
using Assets._Scripts.Data;
using Assets._Scripts.GameServices;
using Assets._Scripts.Popup;
using Assets._Scripts.Store;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts
{
    public class GeneralController : MonoBehaviour
    {
        public ApplicationController Application;
        public NativesController Natives;
        public InAppPurchaseController InAppPurchase;
        public AchievementsController Achievements;
        public LeaderboardController Leaderboard;
        public GooglePlaySaveController GooglePlaySave;
        public ICloudSaveController ICloudSave;
        public EconomyController Economy;
        public PopupController Popup;
        public AnalyticsController Analytics;
        public AudioController Audio;
        public AdController Ad;

        private void Awake()
        {
            // Keeps this object, and the references it holds, alive across scene loads, such as
            // the switch from the intro scene to the game scene.
            DontDestroyOnLoad(gameObject);
            Application = FindObjectOfType<ApplicationController>();
            Economy = FindObjectOfType<EconomyController>();
            Popup = FindObjectOfType<PopupController>();
            Analytics = FindObjectOfType<AnalyticsController>();
            Natives = FindObjectOfType<NativesController>();
            InAppPurchase = FindObjectOfType<InAppPurchaseController>();
            Achievements = FindObjectOfType<AchievementsController>();
            Leaderboard = FindObjectOfType<LeaderboardController>();
            GooglePlaySave = FindObjectOfType<GooglePlaySaveController>();
            ICloudSave = FindObjectOfType<ICloudSaveController>();
            Audio = FindObjectOfType<AudioController>();
            Ad = FindObjectOfType<AdController>();
        }
    }
}
