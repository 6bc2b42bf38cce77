/*
 * Screen that applies the UI highlight on start and returns to the intro scene when GoMap is
 * called.
 */
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts
{
	public class ThankYouController : MonoBehaviour
	{
		private void Start()
		{
			UIUtils.SetHighlight();
		}

		public void GoMap()
		{
			SceneManager.LoadSceneAsync("IntroScene");
		}
	}
}
