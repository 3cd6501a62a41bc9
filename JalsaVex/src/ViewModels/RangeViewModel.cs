/*
 * Holds whether the radius dialog is open, and a command that marks it closed and calls the owner
 * back.
 */
using System;
using System.Windows.Input;
using JalsaVex.Base;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using MvvmCross.Core.ViewModels;

namespace JalsaVex.ViewModels
{
    public class RangeViewModel : BaseViewModel, IRangeViewModel
    {
        private readonly Action _onRangeChanged;
        private bool _isRangeOpen;

        public RangeViewModel(IPoiService poiService, IUIService uiService, Action onRangeChanged) : base(poiService, uiService)
        {
            _onRangeChanged = onRangeChanged;
            RangeCommand = new MvxCommand(RangeCommandHandler);
        }

        public ICommand RangeCommand { get; }

        public bool IsRangeOpen
        {
            get { return _isRangeOpen; }
            set { SetProperty(ref _isRangeOpen, value); }
        }

        private void RangeCommandHandler()
        {
            // The flag is cleared before the callback runs; the owner's callback is invoked
            // directly, so it must be supplied.
            IsRangeOpen = false;
            _onRangeChanged();
        }
    }
}
