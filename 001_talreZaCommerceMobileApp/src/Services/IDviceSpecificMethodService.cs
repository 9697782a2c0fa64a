/*
 * Declares one platform-implemented method, LockLandscape, taking a single flag.
 */
namespace talreZa.Commerce.Mobile.App.Services
{
    public interface IDviceSpecificMethodService
    {
        void LockLandscape(bool isLocked);
    }
}
