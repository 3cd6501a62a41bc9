/*
 * Declares only a back command; implementers must supply nothing else.
 */
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface IGuideUtilisationViewModel
    {
        ICommand BackCommand { get; }
    }
}
