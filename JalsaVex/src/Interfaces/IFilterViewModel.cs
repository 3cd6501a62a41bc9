/*
 * Declares four commands, a settable filter sequence, two flags and a selection text.
 */
using JalsaVex.DesignModels;
using System.Collections.Generic;
using System.Windows.Input;

namespace JalsaVex.Interfaces
{
    public interface IFilterViewModel
    {
         ICommand FilterCommand { get; }

         ICommand IsSelectedChangedCommand { get; }

         ICommand FilterForAllCommand { get; }

         ICommand DroidUpdateFilterCommand { get; }

         IEnumerable<FilterItem> Filters { get; set; }

         bool IsFilterOpen { get; set; }

         bool IsAnyFilter { get; set; }

         string SelectionText { get; set; }

         /// <summary>
         /// SelectedCount has only a getter, so callers can't set it through this interface.
         /// </summary>
         int SelectedCount { get; }
    }
}
