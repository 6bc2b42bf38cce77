/*
 * Desktop user data uses the base UserDataController behavior unchanged.
 */
namespace Assets._Scripts.Data {
    public class DesktopUserDataController : UserDataController {
        public DesktopUserDataController(GeneralController controllers) : base(controllers) { }
    }
}
