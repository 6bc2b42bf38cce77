using Assets._Scripts.Data;
using Assets._Scripts.GameServices;
using Assets._Scripts.Store;
using UnityEngine;

namespace Assets._Scripts
{
    public class NativesController : MonoBehaviour
    {
        private AchievementsController _achievmentsController;
        private LeaderboardController _leaderboardController;
        private InAppPurchaseController _inAppPurchaseController;
        private GooglePlaySaveController _googlePlaySaveController;
        private ICloudSaveController _cloudSaveController;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _achievmentsController = FindObjectOfType<AchievementsController>();
            _leaderboardController = FindObjectOfType<LeaderboardController>();
            _googlePlaySaveController = FindObjectOfType<GooglePlaySaveController>();
            _cloudSaveController = FindObjectOfType<ICloudSaveController>();
            _inAppPurchaseController = FindObjectOfType<InAppPurchaseController>();
        }

        public void Connect()
        {
            if (!GooglePlayConnection.Instance.IsConnected)
            {
                GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
                GooglePlayConnection.ActionConnectionResultReceived += ActionConnectionResultReceived;
                GooglePlayConnection.Instance.Connect();
            }
#if UNITY_IOS
            if (!GameCenterManager.IsPlayerAuthenticated)
            {
                GameCenterManager.OnAuthFinished -= OnAuthFinished;
                GameCenterManager.OnAuthFinished += OnAuthFinished;
                GameCenterManager.Init();
            }
#endif
        }

        private void ActionConnectionResultReceived(GooglePlayConnectionResult result)
        {
            GooglePlayConnection.ActionConnectionResultReceived -= ActionConnectionResultReceived;
            if (result.IsSuccess)
            {
                Debug.Log("Connected!");
                _achievmentsController.LoadGooglePlay();
                _leaderboardController.LoadGooglePlay();
                _googlePlaySaveController.Load();
            }
            else
            {
                Debug.Log("Connection failed with code: " + result.code);
            }
        }

        private void OnAuthFinished(ISN_Result res)
        {
            if (res.IsSucceeded)
            {
                _cloudSaveController.Load();
            }
        }
    }
}
