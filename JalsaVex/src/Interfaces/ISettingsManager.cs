/*
 * Pairs saving and retrieving two integer settings, and sets and checks a first-start flag.
 */
namespace JalsaVex.Interfaces
{
    public interface ISettingsManager
    {
        void SaveRadius(int Radius);
        int RetrieveRadius();

        void SaveControls(int NumberOfControls);
        int RetrieveControls();

        void FirstStartPassed();
        bool CheckFirstStart();
    }
}
