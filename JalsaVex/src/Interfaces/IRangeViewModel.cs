/*
 * Declares one range command and a settable open flag.
 */
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface IRangeViewModel
    {
        ICommand RangeCommand { get; }

        bool IsRangeOpen { get; set; }

    }
}
