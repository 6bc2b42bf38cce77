/*
 * Drives a full-screen black overlay that outlives scene loads. The overlay's image fades in or
 * out over one second with DOTween, and an optional callback runs when the fade ends. ShowWithText
 * fades in the same way and reveals a level caption after a short delay. Show and Hide clear and
 * hide that caption first.
 */
using System;
using System.Collections;
using Assets._Scripts.Util;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts
{
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField] private GameObject _loadingScreen;
        [SerializeField] private Image _image;
        [SerializeField] private Text _text;

        private void Awake()
        {
            // Keeps this object across scene loads, so a fade started before a load can still
            // finish after it.
            DontDestroyOnLoad(gameObject);
        }

        public void ShowWithoutAnimation()
        {
            _text.text = string.Empty;
            _text.gameObject.SetActive(false);
            _image.color = new Color(0, 0, 0, 255);
            _loadingScreen.SetActive(true);
        }

        public void Show(Action completeCallback = null)
        {
            _text.text = string.Empty;
            _text.gameObject.SetActive(false);

            _image.color = new Color(0, 0, 0, 0);
            _loadingScreen.SetActive(true);
            _image.DOFade(1, 1).OnComplete(() =>
            {
                if (completeCallback != null)
                    completeCallback();
            });
        }

        public void Hide(Action completeCallback = null)
        {
            _text.text = string.Empty;
            _text.gameObject.SetActive(false);
            // Alpha is forced to 1 first, so the fade always runs from fully opaque to
            // transparent.
            var color = _image.color;
            color.a = 1;
            _image.color = color;
            _image.DOFade(0, 1).OnComplete(() =>
            {
                _loadingScreen.SetActive(false);
                if (completeCallback != null)
                    completeCallback();
            });
        }

        public void ShowWithText(int levelId, Action completeCallback = null)
        {
            Show(completeCallback);
            // Show runs first and clears the caption, then the coroutine's first step sets the new
            // text at once while the text object stays hidden for 0.7 s of the 1 s fade.
            StartCoroutine(ShowText(levelId));
        }

        private IEnumerator ShowText(int levelId)
        {
            _text.text = LevelText.GetById(levelId, true);
            yield return new WaitForSeconds(0.7f);
            _text.gameObject.SetActive(true);
        }
    }
}
