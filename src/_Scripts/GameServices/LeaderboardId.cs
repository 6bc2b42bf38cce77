using UnityEngine;

namespace Assets._Scripts.GameServices
{
    public class LeaderboardId
    {
        public LeaderboardId()
        {
#if UNITY_IOS
            InitIOS();
#else
            InitAndroid();
#endif

            InitLevelCompleteLeaderboardList();
        }

        public string CompleteLevel1 { get; private set; }
        public string CompleteLevel2 { get; private set; }
        public string CompleteLevel3 { get; private set; }
        public string CompleteLevel4 { get; private set; }
        public string CompleteLevel5 { get; private set; }
        public string CompleteLevel6 { get; private set; }
        public string CompleteLevel7 { get; private set; }
        public string CompleteLevel8 { get; private set; }
        public string CompleteLevel9 { get; private set; }
        public string CompleteLevel10 { get; private set; }
        public string CompleteLevel11 { get; private set; }
        public string CompleteLevel12 { get; private set; }
        public string CompleteLevel13 { get; private set; }
        public string CompleteLevel14 { get; private set; }
        public string[] CompleteLevelList { get; private set; }

        private void InitAndroid()
        {
            CompleteLevel1 = "LEADERBOARD_ID_LEVEL1";
            CompleteLevel2 = "LEADERBOARD_ID_LEVEL2";
            CompleteLevel3 = "LEADERBOARD_ID_LEVEL3";
            CompleteLevel4 = "LEADERBOARD_ID_LEVEL4";
            CompleteLevel5 = "LEADERBOARD_ID_LEVEL5";
            CompleteLevel6 = "LEADERBOARD_ID_LEVEL6";
            CompleteLevel7 = "LEADERBOARD_ID_LEVEL7";
            CompleteLevel8 = "LEADERBOARD_ID_LEVEL8";
            CompleteLevel9 = "LEADERBOARD_ID_LEVEL9";
            CompleteLevel10 = "LEADERBOARD_ID_LEVEL10";
            CompleteLevel11 = "LEADERBOARD_ID_LEVEL11";
            CompleteLevel12 = "LEADERBOARD_ID_LEVEL12";
            CompleteLevel13 = "LEADERBOARD_ID_LEVEL13";
            CompleteLevel14 = "LEADERBOARD_ID_LEVEL14";
        }

        private void InitIOS()
        {
            CompleteLevel1 = "com.miridex.parallyzed.leaderboard.level1";
            CompleteLevel2 = "com.miridex.parallyzed.leaderboard.level2";
            CompleteLevel3 = "com.miridex.parallyzed.leaderboard.level3";
            CompleteLevel4 = "com.miridex.parallyzed.leaderboard.level4";
            CompleteLevel5 = "com.miridex.parallyzed.leaderboard.level5";
            CompleteLevel6 = "com.miridex.parallyzed.leaderboard.level6";
            CompleteLevel7 = "com.miridex.parallyzed.leaderboard.level7";
            CompleteLevel8 = "com.miridex.parallyzed.leaderboard.level8";
            CompleteLevel9 = "com.miridex.parallyzed.leaderboard.level9";
            CompleteLevel10 = "com.miridex.parallyzed.leaderboard.level10";
            CompleteLevel11 = "com.miridex.parallyzed.leaderboard.level11";
            CompleteLevel12 = "com.miridex.parallyzed.leaderboard.level12";
            CompleteLevel13 = "com.miridex.parallyzed.leaderboard.level13";
            CompleteLevel14 = "com.miridex.parallyzed.leaderboard.level14";
        }

        private void InitLevelCompleteLeaderboardList()
        {
            var list= new []
            {
                CompleteLevel1,
                CompleteLevel2,
                CompleteLevel3,
                CompleteLevel4,
                CompleteLevel5,
                CompleteLevel6,
                CompleteLevel7,
                CompleteLevel8,
                CompleteLevel9,
                CompleteLevel10,
                CompleteLevel11,
                CompleteLevel12,
                CompleteLevel13,
                CompleteLevel14
            };

            CompleteLevelList = list;
        }
    }
}
