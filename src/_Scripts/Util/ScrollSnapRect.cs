using DG.Tweening;
using UnityEngine;

namespace Assets._Scripts.Util
{
    /// <summary>
    /// On a pack: its content is a row of pages, each as wide as this object.
    /// </summary>
    public class ScrollSnapRect : MonoBehaviour
    {
        [SerializeField] private RectTransform _content;
        private int _currentPage;

        /// <summary>
        /// For example, page 2 of 1080-wide pages moves the content to x = -2160 in 0.25 s.
        /// </summary>
        public void LerpToPage(int page)
        {
            _currentPage = page;
            _content.DOAnchorPosX(-page * GetComponent<RectTransform>().rect.width, 0.25f);
        }

        public int GetCurrentPage()
        {
            return _currentPage;
        }
    }
}
