/*
 * Declares the search inputs (agreement, name, zip, city), four commands, the results with a
 * selected item, and state flags plus a vertical scroll offset.
 */
using JalsaVexModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface ISearchViewModel
    {
         ICommand SearchAgreementCommand { get; }

        ICommand SearchWithInfosCommand { get; }

         ICommand SummaryCommand { get; }

         ICommand BackCommand { get; }

        /// <summary>
        /// Results have only a getter, so they can't be assigned through this interface.
        /// </summary>
        IEnumerable<UnitOfActivity> SearchResults { get; }

        UnitOfActivity SelectedItem { get; set; }

        string Agreement { get; set; }

        string Name { get; set; }

        string Zip { get; set; }

        string City { get; set; }

        bool SearchDone { get; set; }

        bool GotResults { get; set; }

        double VerticalScroll { get; set; }

        bool IsSearching { get; set; }

        bool IsGoBack { get; set; }

    }
}
