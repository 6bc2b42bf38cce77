namespace Assets._Scripts.Popup
{
    /// <summary>
    /// The popup a tutorial level opens with; its close button works as the end-of-tutorial popup's does.
    /// </summary>
    public class PopupTutorialController : PopupEndTutorialController
    {
    }
}
