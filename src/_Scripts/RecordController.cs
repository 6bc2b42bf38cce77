using UnityEngine;

namespace Assets._Scripts
{
    /// <summary>
    /// GIF recording of a run. GIF sharing is off on every platform
    /// (ApplicationController.IsGifAvailable() is false everywhere), so nothing is recorded: this
    /// keeps only the state its callers read, never saving and with no last file.
    /// </summary>
    public class RecordController : MonoBehaviour
    {
        public bool IsSaving { get; private set; }

        public string LastFile { get; private set; }

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
        }

        public void StartRecording()
        {
        }

        public void StopRecording()
        {
        }
    }
}
