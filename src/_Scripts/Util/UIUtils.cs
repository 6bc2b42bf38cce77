using UnityEngine;
using UnityEngine.UI;

namespace Assets._Scripts.Util
{
    public class UIUtils
    {
        /// <summary>
        /// Selects the first active interactable button, so a TV remote has a highlight to move.
        /// </summary>
        public static void SetHighlight()
        {
            foreach (Button button in Object.FindObjectsOfType<Button>())
            {
                if (button.interactable)
                {
                    button.Select();
                    return;
                }
            }
        }
    }
}
