using System;
using Assets._Scripts.Data;
using Assets._Scripts.Util;
using UnityEngine;

namespace Assets._Scripts
{
    /// <summary>
    /// Shares the last played level's result by opening a tweet in the browser.
    /// </summary>
    public class SocialController : MonoBehaviour
    {
        private const string TweetUrl = "https://twitter.com/intent/tweet?text=";

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void SharelMedia()
        {
            Share(IntroController.GameLink);
        }

        public void ShareLevelFailOnTwitterWithGif(string file)
        {
            Share(file);
        }

        public void ShareLevelWinOnTwitterWithGif(string file)
        {
            Share(file);
        }

        // For example "LEVEL 3: 45% https://..." for level id 4 with a best distance of 45%.
        private void Share(string attachment)
        {
            UserData userData = FindObjectOfType<UserData>();
            int levelId = userData.GetLastPlayedLevelId();
            string text = LevelText.GetById(levelId, userData.IsLevelUnlocked(levelId)) + ": "
                + userData.GetLevelPassedDistancePercent() + "% " + attachment;
            Application.OpenURL(TweetUrl + Uri.EscapeDataString(text));
        }
    }
}
