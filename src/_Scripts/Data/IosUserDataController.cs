/*
 * Extends UserDataController for iOS with iCloud. Init hooks ICloudSaveController's load and
 * conflict actions so loaded strings are merged into pack progression. SaveInServer writes the
 * serialized progression to PlayerPrefs and to iCloud. The load listener detaches after one call,
 * while the conflict listener stays attached.
 */
using Assets._Scripts.Pack;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class IosUserDataController : UserDataController
    {
        public IosUserDataController(GeneralController controllers) : base(controllers)
        {
        }

        /// <summary>
        /// Coins is overridden with a plain auto-property, so the value lives only in this object
        /// and starts at 0.
        /// </summary>
        public override int Coins { get; protected set; }

        public override void Init()
        {
            // Removing before adding keeps repeated Init calls from subscribing the handlers
            // twice.
            _controllers.ICloudSave.GameSaveLoadedAction -= ICloudGameSaveLoadedListener;
            _controllers.ICloudSave.GameSaveConflictLoadedAction -= ICloudGameSaveConflictLoadedListener;
            _controllers.ICloudSave.GameSaveLoadedAction += ICloudGameSaveLoadedListener;
            _controllers.ICloudSave.GameSaveConflictLoadedAction += ICloudGameSaveConflictLoadedListener;
        }
        
        void ICloudGameSaveLoadedListener()
        {
            _controllers.ICloudSave.GameSaveLoadedAction -= ICloudGameSaveLoadedListener;
            MergeDeserializePackProgressionByList(_controllers.ICloudSave.PackProgressionStringList);
        }
        void ICloudGameSaveConflictLoadedListener()
        {
            MergeDeserializePackProgressionByList(_controllers.ICloudSave.ConflictedPackProgressionStringList);
        }

        public override void SaveInServer()
        {
            string packProgression = SerializePackProgression();
            PlayerPrefs.SetString(PackProgressionString, packProgression);
            PlayerPrefs.Save();
            _controllers.ICloudSave.Save(packProgression);
        }
    }
}
