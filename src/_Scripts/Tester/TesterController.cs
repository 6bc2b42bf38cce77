/*
 * Keeps the test helpers reachable across scenes through one persistent object.
 */
using UnityEngine;

namespace Assets._Scripts.Tester
{
	public class TesterController : MonoBehaviour
	{
		private TestPopupController _testPopupController;
		private TestLanguageController _testLanguageController;

		private void Awake()
		{
			// The object survives scene loads, but the two references are looked up only here, so
			// they point at whichever helpers existed when it first woke.
			DontDestroyOnLoad(gameObject); 

			_testPopupController = FindObjectOfType<TestPopupController>();
			_testLanguageController = FindObjectOfType<TestLanguageController>();
		}

	 
		public TestPopupController TestPopupController
		{
			get { return _testPopupController; }
		}

		public TestLanguageController TestLanguageController
		{
			get { return _testLanguageController; }
		}
	}
}
