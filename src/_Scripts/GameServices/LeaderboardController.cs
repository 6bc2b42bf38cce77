/*
 * Submits scores to Game Center on iPhone or to Google Play on Android, and opens the leaderboards
 * UI. Start builds the LeaderboardId table, so SubmitCompleteLevelScore works only after Start has
 * run.
 */
using UnityEngine;
using SA.Pattern;

namespace Assets._Scripts.GameServices
{
    public class LeaderboardController : MonoBehaviour
    {
        private LeaderboardId _leaderboardsId;

        public void LoadGooglePlay()
        {
            // Removing before adding keeps repeated calls from subscribing the handler twice, and
            // the handler unsubscribes itself once loading finishes.
            GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
            GooglePlayManager.ActionLeaderboardsLoaded += OnLeaderBoardsLoaded;
            Singleton<GooglePlayManager>.Instance.LoadLeaderBoards();
        }

        private void Start()
        {
            _leaderboardsId = new LeaderboardId();
        }

        private void OnLeaderBoardsLoaded(GooglePlayResult result)
        {
            GooglePlayManager.ActionLeaderboardsLoaded -= OnLeaderBoardsLoaded;
        }

        public void Show()
        {
            Singleton<UM_GameServiceManager>.Instance.ShowLeaderBoardsUI();
            
            if (!Singleton<GooglePlayConnection>.Instance.IsConnected) 
            {
                AndroidDialog.Create ("Google Play Services", "Player Not Signed In", "Ok", string.Empty);
            }
        }

        public void SubmitCompleteLevelScore(int levelId, int score)
        {
            if (1 >= levelId)
            {
                return;
            }

            // Level ids 1 and below are ignored. Level 2 maps to index 0, so ids 2 through 15
            // cover the 14 entries.
            var arrayIndex = levelId - 2;//skip first scene

            var leaderboardId = _leaderboardsId.CompleteLevelList[arrayIndex];
            SubmitScore(leaderboardId, score);
        }

        public void SubmitScore(string leaderboardId, int score)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.IPhonePlayer:
                    // Game Center receives the score divided by 100, so 1234 is reported as 12.34.
                    // Other platforms submit nothing.
                    GameCenterManager.ReportScore(score / 100.0, leaderboardId);
                    break;
                case RuntimePlatform.Android:
                    Singleton<GooglePlayManager>.Instance.SubmitScoreById(leaderboardId, score);
                    break;
            }
        }
    }
}
