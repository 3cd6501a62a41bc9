/*
 * Gives filter dialogs one way to report their chosen filters back to the activity hosting them.
 */
using System.Collections.ObjectModel;
using Android.App;
using JalsaVex.DesignModels;
using JalsaVex.Droid.Interfaces;

namespace JalsaVex.Droid.Views
{
    /// <summary>
    /// Dialog fragment whose activity implements IFilterListener.
    /// </summary>
    public class DefaultFragment : DialogFragment
    {
        /// <summary>
        /// The cast throws if the hosting activity does not implement IFilterListener, and Activity
        /// is null once the fragment is detached.
        /// </summary>
        protected void fireFilterChange(ObservableCollection<FilterItem> filters, bool isAnyFilter)
        {
            ((IFilterListener)Activity).OnFilterChanged(filters, isAnyFilter);
        }
    }
}
