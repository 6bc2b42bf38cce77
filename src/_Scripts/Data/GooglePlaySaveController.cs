/*
 * Wraps Google Play saved games. Load fetches the available snapshots, collects their description
 * strings and raises GameSaveLoadedAction. A conflict adds both conflicting descriptions and
 * raises GameSaveConflictLoadedAction. CreateNewSnapshot waits for the end of the frame, captures
 * the screen as a cover image and saves the given string as the description; on success, saves
 * with other titles are deleted. The description lists are created in Start, so load results
 * arriving before Start would find no list.
 */
using SA.Pattern;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class GooglePlaySaveController : MonoBehaviour {

        /// <summary>
        /// Subscribers read the matching string list when these fire. The lists are never cleared
        /// here, so later loads append to earlier results.
        /// </summary>
        public Action GameSaveLoadedAction;
        public Action GameSaveConflictLoadedAction;

        private List<string> _packProgressionStringList;
        private List<string> _conflictedPackProgressionStringList;

        void Start()
        {
            _packProgressionStringList = new List<string>();
            _conflictedPackProgressionStringList = new List<string>();
        }

        public List<string> PackProgressionStringList
        {
            get { return _packProgressionStringList; }
        }

        public List<string> ConflictedPackProgressionStringList
        {
            get { return _conflictedPackProgressionStringList; }
        }

        public void DispatchGameSavesLoadesAction()
        {
            if(GameSaveLoadedAction != null)
            {
                GameSaveLoadedAction();
            }
        }
        public void DispatchGameSavesConflictLoadesAction()
        {
            if (GameSaveConflictLoadedAction != null)
            {
                GameSaveConflictLoadedAction();
            }
        }

        public void Show()
        {
            Singleton<GooglePlaySavedGamesManager>.Instance.ShowSavedGamesUI("See MY Saves", 333, true, true);
        }

        public void Load()
        {
            //establishing the event handler for snapshot conflict
            GooglePlaySavedGamesManager.ActionConflict += ActionConflict;
            // The loaded handler removes itself when it fires, so each Load call adds it for one
            // result only.
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded += ActionAvailableGameSavesLoaded;

            //loading the available game saves
            Singleton<GooglePlaySavedGamesManager>.Instance.LoadAvailableSavedGames();
        }

        private void ActionConflict(GP_SnapshotConflict result)
        {
            Debug.Log("Conflict Detected: ");
            GP_Snapshot local = result.Snapshot;
            GP_Snapshot server = result.ConflictingSnapshot;

            //taking the most resent snapshot

            GP_Snapshot resolveSnapshot = local;

            // The local snapshot is kept unless the server copy has a later timestamp. Equal
            // timestamps also keep the local copy.
            if (local.meta.LastModifiedTimestamp < server.meta.LastModifiedTimestamp)
            {
                resolveSnapshot = server;
            }

            // Both descriptions are handed on, not only the winner, so the listener receives both
            // copies of the progress.
            _conflictedPackProgressionStringList.Add(local.meta.Description);
            _conflictedPackProgressionStringList.Add(server.meta.Description);
            result.Resolve(resolveSnapshot);
            DispatchGameSavesConflictLoadesAction();
        }

        private void ActionAvailableGameSavesLoaded(GooglePlayResult res)
        {
            GooglePlaySavedGamesManager.ActionAvailableGameSavesLoaded -= ActionAvailableGameSavesLoaded;
            // On failure nothing is dispatched, so GameSaveLoadedAction listeners are not called.
            if (res.IsSucceeded)
            {
                foreach (GP_SnapshotMeta snapshotMeta in Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves)
                {
                    _packProgressionStringList.Add(snapshotMeta.Description);
                }
                DispatchGameSavesLoadesAction();
            }
            else
            {
                Debug.Log("Available Game Saves Load failed");
            }
        }

        public void CreateNewSnapshot(string userData)
        {
            StartCoroutine(MakeScreenshotAndSaveGameData(userData));
        }

        IEnumerator MakeScreenshotAndSaveGameData(string packProgression)
        {
            // ReadPixels reads the rendered frame, so the capture waits until rendering has
            // finished.
            yield return new WaitForEndOfFrame();

            int width = Screen.width;
            int height = Screen.height;
            // A full-screen RGB24 texture without mipmaps. Apply commits the pixels that were read
            // before the texture goes into the save call.
            Texture2D screenshot = new Texture2D(width, height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0f, 0f, width, height), 0, 0);
            screenshot.Apply();

            //we going to provide total played time data together with screenshot its optional and may be skipped.
            long totalPlayedTime = (long)Time.realtimeSinceStartup;

            //saving new snapshot
            string currentSaveName = "Parralyzed";  //just a name of your save, you can change it on whatever you want.
            // The progression string is stored as the snapshot description, which is where Load
            // reads it back from.
            string description = packProgression;

            GooglePlaySavedGamesManager.ActionGameSaveResult += ActionGameSaveResult;            
            Singleton<GooglePlaySavedGamesManager>.Instance.CreateNewSnapshot(currentSaveName, description, screenshot, description, totalPlayedTime);
            Destroy(screenshot);
        }

        private void ActionGameSaveResult(GP_SpanshotLoadResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveResult -= ActionGameSaveResult;
            Debug.Log("ActionGameSaveResult: " + result.Message);


            if (result.IsSucceeded)
            {
                SA_StatusBar.text = "Games Saved: " + result.Snapshot.meta.Title;
                // Keeps the snapshot just written and deletes every available save whose title
                // differs from it.
                RemoveAllSnapsotExceptLast(result.Snapshot.meta.Title);
            }
            else
            {
                SA_StatusBar.text = "Games Save Failed";
            }
        }

        private void RemoveAllSnapsotExceptLast(string snapshotName)
        {
            foreach (GP_SnapshotMeta snapshotMeta in Singleton<GooglePlaySavedGamesManager>.Instance.AvailableGameSaves)
            {
                if (!snapshotName.Equals(snapshotMeta.Title))
                {
                    Remove(snapshotMeta.Title);
                }
            }
        }

        public void Remove(string snapshotName)
        {
            GooglePlaySavedGamesManager.ActionGameSaveRemoved += ActionGameSaveRemoved;
            Singleton<GooglePlaySavedGamesManager>.Instance.DeleteSpanshotByName(snapshotName);
        }

        private void ActionGameSaveRemoved(GP_DeleteSnapshotResult result)
        {
            GooglePlaySavedGamesManager.ActionGameSaveRemoved -= ActionGameSaveRemoved;
        }
    }
}
