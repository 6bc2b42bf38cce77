/*
 * Drives one level-select button. It switches between locked and unlocked looks and fills in the
 * progress percentage and the death count. For a locked level, the first click slides an unlock
 * panel into view and rewires the button so the next click runs BuyAction. The close button slides
 * the panel back and restores the first-click behaviour.
 */
using Assets._Scripts.Util;

using DG.Tweening;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets._Scripts.Level {

    public class LevelButtonController : MonoBehaviour {
        private const float FadeTime = 0.3f;

        [SerializeField] private GameObject _locked;
        [SerializeField] private GameObject _unlockContent;
        [SerializeField] private GameObject _lockContent;
        [SerializeField] private GameObject _unlocked;
        [SerializeField] private GameObject _selected;
        [SerializeField] private GameObject _key;
        [SerializeField] private Button _closeButton;

        [SerializeField] private Text _percentage;
        [SerializeField] private Text _label;
        [SerializeField] private Text _unlockContentLabel;
        [SerializeField] private Text _attemptCount;
        [SerializeField] private Text _textButtonBuyUnlockKey;

        private int _id;

        public void Locked() {
            _locked.gameObject.SetActive(true);
            _unlocked.gameObject.SetActive(false);
            _selected.gameObject.SetActive(false);
            _key.gameObject.SetActive(false);
            _percentage.gameObject.SetActive(false);
            _attemptCount.gameObject.SetActive(false);

            // In the locked state the label is moved to y = -80, the same rest height that
            // ShowLockContent animates it back to.
            _label.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(_label.GetComponent<RectTransform>().anchoredPosition.x, -80);
        }

        /// <summary>
        /// For example, percent 42 and dieCount 7 show "42%" and "x 7", and isSelected alone
        /// decides whether the selection highlight is visible.
        /// </summary>
        public void Unlocked(bool isSelected, int percent, int dieCount) {
            _locked.gameObject.SetActive(false);
            _unlocked.gameObject.SetActive(true);
            _selected.gameObject.SetActive(isSelected);
            _key.gameObject.SetActive(false);
            _label.GetComponent<RectTransform>().anchoredPosition =
                new Vector2(_label.GetComponent<RectTransform>().anchoredPosition.x, -80);

            _percentage.text = percent + "%";
            _percentage.gameObject.SetActive(true);

            _attemptCount.text = "x " + dieCount;
            _attemptCount.gameObject.SetActive(true);
        }

        public void EnableKey() {
            _key.gameObject.SetActive(true);
        }

        /// <summary>
        /// The "#" placeholder in the unlock text becomes id - 1, so id 5 shows 4. Once replaced,
        /// the "#" is gone, so later calls leave that text unchanged.
        /// </summary>
        public void SetId(int id, bool isLevelUnlocked) {
            _id = id;
            _unlockContentLabel.GetComponent<Text>().text = _unlockContentLabel.GetComponent<Text>().text.Replace("#", (_id - 1).ToString());
            // The font is 150 for id 1 or below, or for a locked level, and 72 otherwise.
            _label.GetComponent<Text>().fontSize = 1 >= _id || isLevelUnlocked == false ? 150 : 72;
            _label.GetComponent<Text>().text = LevelText.GetById(_id, isLevelUnlocked);

        }

        public void SetBuyButtonText(string currency) {
            _textButtonBuyUnlockKey.text = currency;
        }

        public int GetId() {
            return _id;
        }

        /// <summary>
        /// All click listeners are removed first, so clicking during the slide does nothing.
        /// BuyAction is attached only when the lock panel finishes moving.
        /// </summary>
        private void ShowUnlockContent() {
            GetComponent<Button>().onClick.RemoveAllListeners();
            // A listener is added on every open. ShowLockContent clears them, so they don't stack
            // up over repeated opens.
            _closeButton.onClick.AddListener(ShowLockContent);

            _unlockContent.GetComponent<RectTransform>().DOAnchorPosY(0, FadeTime);
            _label.GetComponent<RectTransform>().DOAnchorPosY(-610, FadeTime);
            _lockContent.GetComponent<RectTransform>().DOAnchorPosY(-530, FadeTime).OnComplete(() => {
                GetComponent<Button>().onClick.AddListener(BuyAction);
            });
        }

        /// <summary>
        /// Puts the button back into its closed state: a click opens the panel again, and the close
        /// button has no listener until the next open.
        /// </summary>
        public void ShowLockContent() {
            GetComponent<Button>().onClick.RemoveAllListeners();
            GetComponent<Button>().onClick.AddListener(ShowUnlockContent);
            _closeButton.onClick.RemoveAllListeners();

            _lockContent.GetComponent<RectTransform>().DOAnchorPosY(0, FadeTime);
            _label.GetComponent<RectTransform>().DOAnchorPosY(-80, FadeTime);
            _unlockContent.GetComponent<RectTransform>().DOAnchorPosY(530, FadeTime);
        }

        /// <summary>
        /// Adds a listener without clearing old ones, so calling it twice makes one click open the
        /// panel twice.
        /// </summary>
        public void SetUnlockListener() {
            GetComponent<Button>().onClick.AddListener(ShowUnlockContent);
        }

        /// <summary>
        /// The delegate is read when the open animation completes, so it must be assigned before
        /// then to take effect for that open.
        /// </summary>
        public UnityAction BuyAction;
    }
}
