/*
 * Plays the spider pass sound through the shared AudioController whenever this obstacle's renderer
 * becomes visible to a camera.
 */
using Assets._Scripts;
using UnityEngine;

public class SpiderObstacleController : MonoBehaviour
{
    private AudioController _audioController;

    private void Awake()
    {
        _audioController = FindObjectOfType<AudioController>();
    }

    void OnBecameVisible()
    {
        _audioController.PlaySpiderPassSound();
    }
}
