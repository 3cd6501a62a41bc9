/*
 * Provides a view model whose only behaviour is a back command that closes itself; both services
 * go straight to the base class.
 */
using System.Windows.Input;
using JalsaVex.Base;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using MvvmCross.Core.ViewModels;


namespace JalsaVex.ViewModels
{
    public class GuideUtilisationViewModel : BaseViewModel, IGuideUtilisationViewModel
    {
        /// <summary>
        /// Callers holding the interface get the same MvxCommand instance, typed as plain ICommand.
        /// </summary>
        ICommand IGuideUtilisationViewModel.BackCommand => BackCommand;

        public MvxCommand BackCommand { get; private set; }

        public GuideUtilisationViewModel(IPoiService poiService, IUIService uiService) : base(poiService, uiService)
        {
            BackCommand = new MvxCommand(BackCommandHandler);
        }

        private void BackCommandHandler()
        {
            Close(this);
        }
    }
}
