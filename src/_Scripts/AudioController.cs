/*
 * Plays background music and sound effects through AudioSources assigned in the inspector, each
 * gated by a music or sound flag kept in UserData. The object survives scene loads and looks up
 * UserData in Awake, so a UserData must already exist when Awake runs. Every play method checks
 * its flag first and returns early when the flag is off. Switching music stops one background
 * track before starting the other. StopMusic both clears the stored flag and halts both tracks.
 */
using Assets._Scripts.Data;
using UnityEngine;

namespace Assets._Scripts
{
    public class AudioController : MonoBehaviour
    {

        [SerializeField]
        private AudioSource _backgroundIntroMusic;

        [SerializeField]
        private AudioSource _backgroundInGameMusic;

        [SerializeField]
        private AudioSource _swipeSound;

        [SerializeField]
        private AudioSource _jumpSound;

        [SerializeField]
        private AudioSource _deathSound;

        [SerializeField]
        private AudioSource _batSound;

        [SerializeField]
        private AudioSource _batPassSound;

        [SerializeField]
        private AudioSource _firePassSound;

        [SerializeField]
        private AudioSource _spiderPassSound;

        /// <summary>
        /// The on/off state lives in UserData rather than in this component, and both toggles write
        /// to it.
        /// </summary>
        private UserData _userData;

        void Awake()
        {
            DontDestroyOnLoad(gameObject);
            _userData = FindObjectOfType<UserData>();
        }

        public bool IsMusicOn()
        {
            return _userData.IsMusicOn;
        }

        /// <summary>
        /// Turning music on sets the flag before calling PlayIntroMusic, because that method
        /// returns at once while the flag is false.
        /// </summary>
        public void SwitchMusicState()
        {
            if (IsMusicOn()) {
                StopMusic();
            }else
            {
                _userData.IsMusicOn = true;
                PlayIntroMusic();
            }
        }

        public void PlayIntroMusic()
        {
            if (!IsMusicOn())
            {
                return;
            }
            // The in-game track is stopped first so the two background tracks never overlap.
            _backgroundInGameMusic.Stop();
            _backgroundIntroMusic.loop = true;
            _backgroundIntroMusic.Play();
        }

        public void PlayIngameMusic()
        {
            if (!IsMusicOn())
            {
                return;
            }
            _backgroundIntroMusic.Stop();
            // The isPlaying check keeps repeated calls from restarting the in-game track from its
            // beginning.
            if (!_backgroundInGameMusic.isPlaying)
            {
                _backgroundInGameMusic.volume = 0.7f;
                _backgroundInGameMusic.loop = true;
                _backgroundInGameMusic.Play();
            }
        }

        public void StopMusic()
        {
            // Clearing the flag here is what keeps music off: every later Play call sees the flag
            // and does nothing.
            _userData.IsMusicOn = false;
            _backgroundIntroMusic.Stop();
            _backgroundInGameMusic.Stop();

        }

        public bool IsSoundOn()
        {
            return _userData.IsSoundOn;
        }

        public void SwitchSoundState()
        {
            if (IsSoundOn())
            {
                SetSoundOff();
            }
            else
            {
                SetSoundOn();
            }
        }

        public void SetSoundOn()
        {
            _userData.IsSoundOn = true;
        }

        public void SetSoundOff()
        {
            _userData.IsSoundOn = false;
        }

        public void PlayDeathSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            _deathSound.loop = false;
            // Starts 0.2 seconds late. Sound effects check only IsSoundOn and ignore the music
            // flag.
            _deathSound.PlayDelayed(0.2f);
        }

        public void PlaySwipeSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            _swipeSound.loop = false;
            _swipeSound.Play();
        }

        public void PlayJumpSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            _jumpSound.volume = 0.5f;
            _jumpSound.loop = false;
            _jumpSound.Play();
        }

        public void PlayBatSound()
        {
            if (!IsSoundOn())
            {
                return;
            }

            // Integer Random.Range excludes its max, so this is an even pick between 0 and 1.
            // Either clip then starts after a random delay of 0 to 0.7 seconds.
            if (Random.Range(0, 2) == 0)
            {
                _batSound.loop = false;
                _batSound.PlayDelayed(Random.Range(0.0f, 0.7f));
            }
            else
            {
                _batPassSound.volume = 0.6f;
                _batPassSound.loop = false;
                _batPassSound.PlayDelayed(Random.Range(0.0f, 0.7f));
            }

        }
        
        public void PlayFirePassSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            // A pass sound already playing is not cut off. Otherwise the random pitch, from 0.92
            // to 1.2, makes repeated passes sound different.
            if (_firePassSound.isPlaying)
            {
                return;
            }
            float pitch = Random.Range(0.92f, 1.2f);
            _firePassSound.pitch = pitch;
            _firePassSound.volume = 0.4f;
            _firePassSound.loop = false;
            _firePassSound.Play();
        }

        /// <summary>
        /// Shares _firePassSound with PlayFirePassSound, so a clip playing from either method makes
        /// the other return early. This version adds a random start delay of 0 to 0.2 seconds.
        /// </summary>
        public void PlayJugglerPassSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            if (_firePassSound.isPlaying)
            {
                return;
            }
            float pitch = Random.Range(0.92f, 1.2f);
            _firePassSound.pitch = pitch;
            _firePassSound.volume = 0.4f;
            _firePassSound.loop = false;
            _firePassSound.PlayDelayed(Random.Range(0.0f, 0.2f));
        }

        public void PlaySpiderPassSound()
        {
            if (!IsSoundOn())
            {
                return;
            }
            _spiderPassSound.volume = 0.7f;
            _spiderPassSound.loop = false;
            // The clip starts after a fixed delay of 1.9 seconds.
            _spiderPassSound.PlayDelayed(1.9f);
        }

    }
}
