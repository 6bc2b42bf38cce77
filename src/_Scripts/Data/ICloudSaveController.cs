/*
 * Loads and saves the pack progression string under a single iCloud key-value key. Load subscribes
 * to the external-change and init callbacks and then starts iCloud. After a successful init the
 * key is requested, and a non-empty value is appended to PackProgressionStringList before
 * GameSaveLoadedAction fires. Values changed elsewhere are appended to the conflict list and
 * announced through GameSaveConflictLoadedAction. The lists are created in Start and never
 * cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class ICloudSaveController : MonoBehaviour
    {
        /// <summary>
        /// The one key that both Save and the load request use.
        /// </summary>
        private const string PackProgressionString = "PackProgressionString";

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
            if (GameSaveLoadedAction != null)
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
        public void Load()
        {
            iCloudManager.OnStoreDidChangeExternally += HandleOnStoreDidChangeExternally;
            iCloudManager.OnCloudInitAction += OnCloudInitAction;
            ISN_Singleton<iCloudManager>.Instance.init();
        }

        private void OnCloudInitAction(ISN_Result result)
        {
            // If init fails, no data is requested and no action fires.
            if (result.IsSucceeded)
            {
                iCloudManager.OnCloudDataReceivedAction += OnCloudDataReceivedAction;
                ISN_Singleton<iCloudManager>.Instance.requestDataForKey(PackProgressionString);
            }
        }

        private void OnCloudDataReceivedAction(iCloudData data)
        {
            iCloudManager.OnCloudDataReceivedAction -= OnCloudDataReceivedAction;
            // An empty value leaves the list unchanged and dispatches nothing.
            if (!data.IsEmpty)
            {
                _packProgressionStringList.Add(data.stringValue);
                DispatchGameSavesLoadesAction();
            }
        }


        void HandleOnStoreDidChangeExternally(List<iCloudData> changedData)
        {
            foreach (iCloudData data in changedData)
            {
                Debug.Log("Cloud data with key:  " + data.key + " was chnaged");
                //data.stringValue - will give you a current saved value by this key
                _conflictedPackProgressionStringList.Add(data.stringValue);
            }
            // Dispatched once per batch, after every changed value has been added, and even when
            // the batch is empty.
            DispatchGameSavesConflictLoadesAction();
        }

        public void Save(string packProgression)
        {
            ISN_Singleton<iCloudManager>.Instance.setString(PackProgressionString, packProgression);
        }
    }
}
