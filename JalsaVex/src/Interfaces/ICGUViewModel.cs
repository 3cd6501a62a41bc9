/*
 * Declares a view model contract with a back command and a read-only sequence of AlimText entries.
 */
using JalsaVex.Business;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface ICGUViewModel
    {
        ICommand BackCommand { get; }
        IEnumerable<AlimText> Texts { get; }        
    }
}
