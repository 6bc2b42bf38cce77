/*
 * Extends UserDataController for Android. Pack progression loaded from Google Play saved games is
 * merged into local data, and each save goes to both PlayerPrefs and a new Google Play snapshot.
 * Init hooks the save controller's load and conflict callbacks. The load handler detaches itself
 * after its first run, while the conflict handler stays attached.
 */
using Assets._Scripts.Pack;
using SA.Pattern;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class AndroidUserDataController : UserDataController
    {
        public AndroidUserDataController(GeneralController controllers) : base(controllers) { }

        public override void Init()
        {
            // Removing the handlers before adding them keeps repeated Init calls from subscribing
            // them twice.
            _controllers.GooglePlaySave.GameSaveLoadedAction -= GameSaveLoadedListener;
            _controllers.GooglePlaySave.GameSaveConflictLoadedAction -= GameSaveConflictLoadedListener;
            _controllers.GooglePlaySave.GameSaveLoadedAction += GameSaveLoadedListener;
            _controllers.GooglePlaySave.GameSaveConflictLoadedAction += GameSaveConflictLoadedListener;
        }

        public override void InitPack(int packId, int levelCount, int lastUnlockLevelId)
        {
            base.InitPack(packId, levelCount, lastUnlockLevelId);
        }

        void GameSaveLoadedListener()
        {
            _controllers.GooglePlaySave.GameSaveLoadedAction -= GameSaveLoadedListener;
            MergeDeserializePackProgressionByList(_controllers.GooglePlaySave.PackProgressionStringList);
        }
        void GameSaveConflictLoadedListener()
        {
            MergeDeserializePackProgressionByList(_controllers.GooglePlaySave.ConflictedPackProgressionStringList);
        }

        public override void SaveInServer()
        {
            // The same serialized string is stored locally and sent as the snapshot's contents.
            string packProgression = SerializePackProgression();
            PlayerPrefs.SetString(PackProgressionString, packProgression);
            PlayerPrefs.Save();
            _controllers.GooglePlaySave.CreateNewSnapshot(packProgression);
        }
    }
}
