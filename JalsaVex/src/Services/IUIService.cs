/*
 * Three kinds of message pop-ups for view models to show.
 */
namespace JalsaVex.Services
{
    public interface IUIService
    {
        void ShowPopUp(string message);

        void ShowPopUpWarning(string message);

        void ShowConnectionPopup(string message);
    }
}
