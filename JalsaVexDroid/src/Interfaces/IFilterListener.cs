using System.Collections.Generic;
using JalsaVex.DesignModels;

namespace JalsaVex.Droid.Interfaces
{
    /// <summary>
    /// Implemented by the activity that shows the filter dialog; told the chosen filters on apply.
    /// </summary>
    public interface IFilterListener
    {
        void OnFilterChanged(IEnumerable<FilterItem> filters, bool isAnyFilter);
    }
}
