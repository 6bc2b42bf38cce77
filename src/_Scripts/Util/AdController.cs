/*
 * Shows interstitial, rewarded-video and banner ads through the Heyzap SDK and decides when an
 * interstitial follows a loss. Start registers a listener for each ad type and fetches both, and
 * each show is followed by a new fetch. Rewarded results reach subscribers through the three
 * public actions. _dieCount, raised by ShowAd and cleared by ShowRewardedVideo, decides whether
 * the revive video is offered.
 */
using System;
using Assets._Scripts.Data;
using Assets._Scripts.Popup;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Util
{
    public class AdController : MonoBehaviour
    {
        [SerializeField] private string _publisherId;
        [SerializeField] private int _attemptCountForAd;
        [SerializeField] private int _interstitialCloseCountForShownPopupRemoveAds;
        [SerializeField] private int _dieCountForVideo;
        
        public Action RewardedVideoWatchedAction;
        public Action RewardedVideoWatchedFailedAction;
        public Action RewardedVideoNotWatchedAction;

        private int _loseCount;
        private UserData _userData;
        private PopupController _popupController;
        private int _dieCount;
        private int _adsCloseCount;

        private bool _showIntroAd;
        private HZBannerShowOptions _showOptions;

        private void Awake()
        {
            HeyzapAds.Start(_publisherId, HeyzapAds.FLAG_NO_OPTIONS);
            DontDestroyOnLoad(this);
            _userData = FindObjectOfType<UserData>();
            // Both objects must already exist in the loaded scene when Awake runs.
            _popupController = FindObjectOfType<PopupController>();
        }

        private void Start()
        {
            _showIntroAd = false;
            _showOptions = new HZBannerShowOptions();
            _showOptions.Position = HZBannerShowOptions.POSITION_TOP;
            
            HZIncentivizedAd.AdDisplayListener listener = delegate(string adState, string adTag)
            {
                if (adState.Equals("failed"))
                {
                    DispatchRewardVideoWatchedFailedAction();
                }
                if (adState.Equals("incentivized_result_incomplete"))
                {
                    DispatchRewardVideoNotWatchedAction();
                }

                if (adState.Equals("incentivized_result_complete"))
                {
                    DispatchRewardVideoWatchedAction();
                }
            };
            
            HZInterstitialAd.AdDisplayListener interstitialListener = delegate(string adState, string adTag)
            {
                // "available" also follows other fetches; the flag keeps those from showing an ad
                // and limits the intro to one show per ShowIntroAd call.
                if (adState.Equals("available") && _showIntroAd)
                {
                    HZInterstitialAd.Show();
                    _showIntroAd = false;
                }
            };

            HZIncentivizedAd.SetDisplayListener(listener);
            HZIncentivizedAd.Fetch();
            HZInterstitialAd.SetDisplayListener(interstitialListener);
            HZInterstitialAd.Fetch();

            // Starting at the threshold lets the revive video be offered on the first death.
            _dieCount = _dieCountForVideo;

        }

        public void ShowIntroAd()
        {
            if (_userData.NoAdsBought)
            {
                return;
            }

            _showIntroAd = true;
            HZInterstitialAd.Fetch();
        }

        public void ShowAd(bool IsCanCantinue)
        {
            _dieCount++;
            // _loseCount is incremented only when no-ads isn't bought, and it is incremented even
            // if IsCanCantinue is false. With _attemptCountForAd = 3, the first two calls return
            // (3 > 1, 3 > 2) and the third goes on.
            if ((_userData.NoAdsBought) || (_attemptCountForAd > ++_loseCount || !IsCanCantinue))
            {
                return;
            }

            // Without a ready ad, _loseCount isn't reset, so later calls keep passing the
            // threshold.
            if (HZInterstitialAd.IsAvailable())
            {
                HZInterstitialAd.Show();
                _loseCount = 0;
                _adsCloseCount++;
                
                // The counter resets only when the popup is shown in GameScene, so elsewhere it
                // keeps growing until the next interstitial there.
                if (!_userData.NoAdsBought && _interstitialCloseCountForShownPopupRemoveAds <= _adsCloseCount)
                {
                    if ("GameScene".Equals(SceneManager.GetActiveScene().name))
                    {
                        _popupController.ShowPopupRemoveAds();
                        _adsCloseCount = 0;
                    }
                }
            }

            HZInterstitialAd.Fetch();
        }

        public void ShowBanner()
        {
            HZBannerAd.ShowWithOptions(_showOptions);
        }
        
        public void HideBanner()
        {
            HZBannerAd.Hide();
        }

        public void ShowMediationTestSuite()
        {
            HeyzapAds.ShowMediationTestSuite();
        }

        public bool IsPopupReviveButtonVideoAvailable()
        {
            // With _dieCountForVideo = 2, after a video resets _dieCount to 0, two ShowAd calls
            // are needed before this is true again.
            return IsVideoAvailable() && (_dieCount >= _dieCountForVideo);
        }

        public bool IsVideoAvailable()
        {
            return HZIncentivizedAd.IsAvailable();
        }

        public void ShowRewardedVideo()
        {
            // The reward arrives later through the listener, not from this call.
            _dieCount = 0;
            HZIncentivizedAd.Show();
            HZIncentivizedAd.Fetch();
        }

        /// <summary>
        /// Each dispatcher checks for null, so an event with no subscribers is ignored.
        /// </summary>
        private void DispatchRewardVideoWatchedAction()
        {
            if (RewardedVideoWatchedAction != null)
            {
                RewardedVideoWatchedAction();
            }
        }

        private void DispatchRewardVideoNotWatchedAction()
        {
            if (RewardedVideoNotWatchedAction != null)
            {
                RewardedVideoNotWatchedAction();
            }
        }

        private void DispatchRewardVideoWatchedFailedAction()
        {
            if (RewardedVideoWatchedFailedAction != null)
            {
                RewardedVideoWatchedFailedAction();
            }          
        }
    }
}
