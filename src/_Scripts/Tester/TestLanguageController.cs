/*
 * Test helper that steps the localization language through a fixed cycle of seven languages on
 * each call, then tells the intro screen to refresh.
 */
using UnityEngine;

namespace Assets._Scripts.Tester
{
	public class TestLanguageController : MonoBehaviour
	{
		private int _languageNumber;
		 

		private void Awake()
		{
		 
		}
		
		/// <summary>
		/// The counter is incremented before the switch and wraps after 6. Because the field starts
		/// at 0, the first call selects French and the seventh returns to English.
		/// </summary>
		public void ChangeLanguage()
		{
			if (++_languageNumber > 6)
			{
				_languageNumber = 0;
			}

			switch (_languageNumber)
			{
				case 0:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "English";
					break;
				}
				case 1:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "French";
					break;
				}
				case 2:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "Russian";
					break;
				}
				case 3:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "German";
					break;
				}
				case 4:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "Spanish";
					break;
				}
				case 5:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "Italian";
					break;
				}
				case 6:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "Chinese";
					break;
				}
				default:
				{
					I2.Loc.LocalizationManager.CurrentLanguage = "English";
					break;
				}
			}

			// The refresh happens only when an intro screen is in the scene.
			IntroController introController = FindObjectOfType<IntroController>();
			if (null != introController)
			{
				introController.UserDataUpdatedListener();
			}
		}
	}
}
