/*
 * Plays the juggler pass sound each time any 2D collider enters this object's trigger, whatever
 * its tag.
 */
using Assets._Scripts;
using UnityEngine;

public class JugglerObstacleController : MonoBehaviour
{
    private AudioController _audioController;

    private void Awake()
    {
        _audioController = FindObjectOfType<AudioController>();
    }

    void OnTriggerEnter2D(Collider2D col)
	{
	    _audioController.PlayJugglerPassSound();
    }
}
