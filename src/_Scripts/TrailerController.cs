/*
 * Plays the trailer and moves to the intro scene when the video ends or fails, showing the loading
 * screen without animation first.
 */
using Assets._Scripts.Util;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts
{
	public class TrailerController : MonoBehaviour
	{
		[SerializeField]
		private MediaPlayerCtrl _scrMedia;
		 
		private LoadingScreenController _loadingScreenController;
		 
		private void Awake()
		{
			_loadingScreenController = FindObjectOfType<LoadingScreenController>(); 
		}

		private void Start()
		{
			// Subscribed in Start, after Awake has found the loading screen that LoadIntroScene
			// uses; the end and error events both lead to the same transition.
			_scrMedia.OnEnd += TrailerVideoEndListener;
			_scrMedia.OnVideoError += TrailerVideoErrorListener; 
		}


		private void TrailerVideoEndListener()
		{
			LoadIntroScene();
		}

		private void TrailerVideoErrorListener(MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcode, MediaPlayerCtrl.MEDIAPLAYER_ERROR errorcodeextra)
		{
			LoadIntroScene();
		}
		
		private void LoadIntroScene()
		{ 
			_loadingScreenController.ShowWithoutAnimation();
			SceneManager.LoadSceneAsync("IntroScene"); 
		}
	}
}
