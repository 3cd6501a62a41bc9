/*
 * Declares a settable UnitOfActivity, route and back commands, and a loading flag.
 */
using JalsaVexModel;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface ISummaryViewModel
    {
        UnitOfActivity Activity { get; set; }

         ICommand RouteCommand { get; }

        ICommand BackCommand { get; }

        bool IsLoading { get; set; }
    }
}
