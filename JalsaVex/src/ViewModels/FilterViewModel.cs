/*
 * Holds the type filters for the map and the commands that change them. The constructor builds one
 * unchecked FilterItem per type, then computes the count, the any-filter flag and the select-all
 * label. Every path that changes the selection reruns that computation, since FilterItem raises no
 * change events of its own. Applying filters, through FilterCommand or the Android dialog's
 * update, ends by calling the owner's callback so it can react.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using JalsaVex.Base;
using JalsaVex.DesignModels;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using JalsaVexModel;
using MvvmCross.Core.ViewModels;

namespace JalsaVex.ViewModels
{
    public class FilterViewModel : BaseViewModel, IFilterViewModel
    {
        /// <summary>
        /// Supplied by the owner and invoked directly when filters are applied, so the owner must
        /// pass a callback.
        /// </summary>
        private readonly Action _onFilterChanged;
        private IEnumerable<FilterItem> _filters;
        private bool _isFilterOpen;
        private bool _isAnyFilter;
        private string _selectionText;
        private int _selectedCount;

        public FilterViewModel(IPoiService poiService, IUIService uiService, Action onFilterChanged) : base(poiService, uiService)
        {
            _onFilterChanged = onFilterChanged;

            // Same order as the Android filter dialog, which matches its check boxes by position.
            var types = new[]
            {
                UAType.Restaurant, UAType.CollectiveCatering, UAType.Delicatessen, UAType.Butchery, UAType.Chocolate,
                UAType.Glacier, UAType.Bakery, UAType.CheeseDairy, UAType.GeneralGrocery, UAType.Primeur,
                UAType.Supermarket, UAType.Fishmonger, UAType.ProductionTransformation,
                UAType.NoteA, UAType.NoteB, UAType.NoteC, UAType.NoteD
            };
            // Id is the enum's numeric value and ImageName its name, e.g. UAType.Bakery gives
            // ImageName "Bakery"; IsSelected starts false for all 17 types.
            Filters = types.Select(t => new FilterItem
            {
                Id = (int)t,
                Type = t,
                ImageName = t.ToString(),
                TypeName = UATypeMapping.Mapping[t].Name
            }).ToList();

            FilterCommand = new MvxCommand(FilterCommandHandler);
            IsSelectedChangedCommand = new MvxCommand(IsSelectedChangedCommandHandler);
            FilterForAllCommand = new MvxCommand(FilterForAllCommandHandler);
            DroidUpdateFilterCommand = new MvxCommand<IEnumerable<FilterItem>>(DroidUpdateFilterCommandHandler);
            // Must run after Filters is assigned, as it counts over it; with nothing selected it
            // sets the count to 0, IsAnyFilter to false and the select-all label.
            IsSelectedChangedCommandHandler();
        }

        public ICommand FilterCommand { get; }

        public ICommand IsSelectedChangedCommand { get; }

        public ICommand FilterForAllCommand { get; }

        public ICommand DroidUpdateFilterCommand { get; }

        public IEnumerable<FilterItem> Filters
        {
            get { return _filters; }
            set { SetProperty(ref _filters, value); }
        }

        public bool IsFilterOpen
        {
            get { return _isFilterOpen; }
            set { SetProperty(ref _isFilterOpen, value); }
        }

        public bool IsAnyFilter
        {
            get { return _isAnyFilter; }
            set { SetProperty(ref _isAnyFilter, value); }
        }

        public string SelectionText
        {
            get { return _selectionText; }
            set { SetProperty(ref _selectionText, value); }
        }

        public int SelectedCount
        {
            get { return _selectedCount; }
            private set { SetProperty(ref _selectedCount, value); }
        }

        private void FilterCommandHandler()
        {
            // The panel is flagged closed before the owner is notified.
            IsFilterOpen = false;
            _onFilterChanged();
        }

        private void IsSelectedChangedCommandHandler()
        {
            // Example: 2 of 17 checked gives SelectedCount 2, IsAnyFilter true and the
            // deselect-all label.
            SelectedCount = Filters.Count(f => f.IsSelected);
            IsAnyFilter = SelectedCount > 0;
            SelectionText = IsAnyFilter ? "TOUT DESELECTIONNER" : "TOUT SELECTIONNER";
        }

        private void FilterForAllCommandHandler()
        {
            // Selects all only when none is checked; any checked item makes this a clear-all, e.g.
            // 1 of 17 checked leaves 0.
            var select = !Filters.Any(f => f.IsSelected);
            foreach (var filter in Filters)
            {
                filter.IsSelected = select;
            }
            // Setting IsSelected raises nothing, so the count and label are recomputed here.
            IsSelectedChangedCommandHandler();
        }

        private void DroidUpdateFilterCommandHandler(IEnumerable<FilterItem> filters)
        {
            // The dialog's collection replaces the list built in the constructor; its selection is
            // then recounted and the owner told.
            Filters = filters;
            IsSelectedChangedCommandHandler();
            _onFilterChanged();
        }
    }
}
