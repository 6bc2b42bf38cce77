/*
 * Holds inspector-set tutorial data for a level: a read-only tutorial prefab and a flag saying
 * whether the right button is enabled.
 */
using UnityEngine;

namespace Assets._Scripts.Level
{
    public class TutorialProperties : MonoBehaviour
    {
        [SerializeField] private GameObject _tutorialPrefab;
        [SerializeField] private bool _isRightButtonEnabled;
        
        public GameObject TutorialPrefab
        {
            get { return _tutorialPrefab; }
        }

        public bool IsRightButtonEnabled
        {
            get { return _isRightButtonEnabled; }
        }
    }
}
