/*
 * Declares six menu commands, a settable open flag, and MapStateJson, a settable string that
 * implementers store and return.
 */
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface IMenuViewModel
    {

        ICommand QuitCommand { get; }

        ICommand InfoCommand { get; }

        ICommand ShareCommand { get; }

        ICommand NoteAppCommand { get; }

        ICommand CGUCommand { get; }
        
        ICommand TutorialCommand { get; }

        bool IsMenuOpen { get; set; }

        string MapStateJson { get; set; }
    }
}
