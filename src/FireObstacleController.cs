/*
 * Plays the fire pass sound when any collider enters this trigger, but starts the fire particle
 * effect, stopped in Start, only for colliders tagged Actor1 or Actor2.
 */
using Assets._Scripts;
using UnityEngine;

public class FireObstacleController : MonoBehaviour
{
	[SerializeField]
	private ParticleSystem _playerObstacle;
	private AudioController _audioController;

    private void Awake()
    {
        _audioController = FindObjectOfType<AudioController>();
    }

    void Start ()
	{
		_playerObstacle.Stop();
	}

	void OnTriggerEnter2D(Collider2D col)
	{
        _audioController.PlayFirePassSound();
        if (col.CompareTag("Actor1") || col.CompareTag("Actor2"))
        {
			_playerObstacle.Play();
		}
	}
}
