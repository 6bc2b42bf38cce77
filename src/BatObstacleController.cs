/*
 * Plays the bat sound through the scene's AudioController whenever this obstacle's renderer
 * becomes visible to a camera.
 */
using Assets._Scripts;
using UnityEngine;

public class BatObstacleController : MonoBehaviour
{
    private AudioController _audioController;

    private void Awake()
    {
        _audioController = FindObjectOfType<AudioController>();
    }

    private void OnBecameVisible()
    {
        _audioController.PlayBatSound();
    }
}
