/*
 * Declares a back command and a read-only sequence of AlimText entries to show.
 */
using JalsaVex.Business;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface ITutorialViewModel
    {
        ICommand BackCommand { get; }
        IEnumerable<AlimText> Texts { get; }
    }
}
