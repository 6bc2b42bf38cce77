using UnityEngine;

namespace Assets._Scripts.GameServices
{
    public class AchievementsId
    {
        public AchievementsId()
        {
#if UNITY_IOS
            InitIOS();
#else
            InitAndroid();
#endif

            InitLevelCompleteAchievementList();
        }

        public string Platinum { get; private set; }
        public string Die1 { get; private set; }
        public string Die100 { get; private set; }
        public string Switch250 { get; private set; }
        public string Switch500 { get; private set; }
        public string Switch1000 { get; private set; }
        public string Airswitch50 { get; private set; }
        public string Jump100 { get; private set; }
        public string Jump200 { get; private set; }
        public string Jump300 { get; private set; }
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
            Platinum = "ACHIEVEMENT_ID_PLATINUM";
            Die1 = "ACHIEVEMENT_ID_DIE1";
            Die100 = "ACHIEVEMENT_ID_DIE100";
            Switch250 = "ACHIEVEMENT_ID_SWITCH250";
            Switch500 = "ACHIEVEMENT_ID_SWITCH500";
            Switch1000 = "ACHIEVEMENT_ID_SWITCH1000";
            Airswitch50 = "ACHIEVEMENT_ID_AIRSWITCH50";
            Jump100 = "ACHIEVEMENT_ID_JUMP100";
            Jump200 = "ACHIEVEMENT_ID_JUMP200";
            Jump300 = "ACHIEVEMENT_ID_JUMP300";
            CompleteLevel1 = "ACHIEVEMENT_ID_LEVEL1";
            CompleteLevel2 = "ACHIEVEMENT_ID_LEVEL2";
            CompleteLevel3 = "ACHIEVEMENT_ID_LEVEL3";
            CompleteLevel4 = "ACHIEVEMENT_ID_LEVEL4";
            CompleteLevel5 = "ACHIEVEMENT_ID_LEVEL5";
            CompleteLevel6 = "ACHIEVEMENT_ID_LEVEL6";
            CompleteLevel7 = "ACHIEVEMENT_ID_LEVEL7";
            CompleteLevel8 = "ACHIEVEMENT_ID_LEVEL8";
            CompleteLevel9 = "ACHIEVEMENT_ID_LEVEL9";
            CompleteLevel10 = "ACHIEVEMENT_ID_LEVEL10";
            CompleteLevel11 = "ACHIEVEMENT_ID_LEVEL11";
            CompleteLevel12 = "ACHIEVEMENT_ID_LEVEL12";
            CompleteLevel13 = "ACHIEVEMENT_ID_LEVEL13";
            CompleteLevel14 = "ACHIEVEMENT_ID_LEVEL14";
        }

        private void InitIOS()
        {
            Platinum = "com.miridex.parallyzed.platinum";
            Die1 = "com.miridex.parallyzed.die1";
            Die100 = "com.miridex.parallyzed.die100";
            Switch250 = "com.miridex.parallyzed.switch250";
            Switch500 = "com.miridex.parallyzed.switch500";
            Switch1000 = "com.miridex.parallyzed.switch1000";
            Airswitch50 = "com.miridex.parallyzed.airswitch50";
            Jump100 = "com.miridex.parallyzed.jump100";
            Jump200 = "com.miridex.parallyzed.jump200";
            Jump300 = "com.miridex.parallyzed.jump300";
            CompleteLevel1 = "com.miridex.parallyzed.level1";
            CompleteLevel2 = "com.miridex.parallyzed.level2";
            CompleteLevel3 = "com.miridex.parallyzed.level3";
            CompleteLevel4 = "com.miridex.parallyzed.level4";
            CompleteLevel5 = "com.miridex.parallyzed.level5";
            CompleteLevel6 = "com.miridex.parallyzed.level6";
            CompleteLevel7 = "com.miridex.parallyzed.level7";
            CompleteLevel8 = "com.miridex.parallyzed.level8";
            CompleteLevel9 = "com.miridex.parallyzed.level9";
            CompleteLevel10 = "com.miridex.parallyzed.level10";
            CompleteLevel11 = "com.miridex.parallyzed.level11";
            CompleteLevel12 = "com.miridex.parallyzed.level12";
            CompleteLevel13 = "com.miridex.parallyzed.level13";
            CompleteLevel14 = "com.miridex.parallyzed.level14";
        }

        private void InitLevelCompleteAchievementList()
        {
            var list = new[]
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
