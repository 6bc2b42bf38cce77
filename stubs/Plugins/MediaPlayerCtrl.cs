// Stand-in for the MediaPlayerCtrl video player component: on Start it prints that it plays, and a few frames later
// the video ends (OnEnd is raised) so the game goes on.
using System;
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public enum MEDIAPLAYER_ERROR
    {
    }

    private const int FramesToEnd = 10;

    public Action OnEnd;
    public Action<MEDIAPLAYER_ERROR, MEDIAPLAYER_ERROR> OnVideoError;

    private int _frames = -1;

    private void Start()
    {
        Console.WriteLine("[MediaPlayerCtrl] play video");
        _frames = 0;
    }

    private void Update()
    {
        if (_frames < 0 || ++_frames < FramesToEnd)
        {
            return;
        }
        _frames = -1;
        Console.WriteLine("[MediaPlayerCtrl] video ended");
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}
