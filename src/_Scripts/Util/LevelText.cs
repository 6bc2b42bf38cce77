/*
 * Builds the upper-cased, localized caption for a level id.
 */
using I2.Loc;

namespace Assets._Scripts.Util
{
    public class LevelText
    {
        private const string Level = "Level";
        private const string LevelTutorial = "Tutorial";

        /// <summary>
        /// levelId 0 and 1 give the localized Tutorial text plus 1 or 2; from 2 on, the shown
        /// number is levelId - 1. Locked levels use the generic Level text, unlocked ones a
        /// per-level key, e.g. levelId 4 looks up "Level3".
        /// </summary>
        public static string GetById(int levelId, bool isLevelUnlocked)
        {
            string levelText;
            if (levelId <= 1)
            {
                levelText = ScriptLocalization.Get(LevelTutorial) + " " + (levelId + 1);
                return levelText.ToUpper();
            }
            
            int levelIdForText = levelId - 1;

            if (!isLevelUnlocked)
            {
                levelText = ScriptLocalization.Get(Level) + " " + levelIdForText;
                return levelText.ToUpper();
            }

            levelText = ScriptLocalization.Get(Level + levelIdForText);
            return levelText.ToUpper();
        }
    }
}
