/*
 * Declares one parameterless method, closeApplication, that returns nothing.
 */
namespace JalsaVex.Interfaces
{
    public interface ICloseApplication
    {
        void closeApplication();
    }
}
