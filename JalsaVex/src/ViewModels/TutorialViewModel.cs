/*
 * Supplies the tutorial's five texts, in page order from TutoTitres, and a back command that
 * closes this screen.
 */
using System.Collections.Generic;
using System.Windows.Input;
using JalsaVex.Base;
using JalsaVex.Business;
using JalsaVex.Interfaces;
using JalsaVex.Services;
using MvvmCross.Core.ViewModels;

namespace JalsaVex.ViewModels
{
    public class TutorialViewModel : BaseViewModel, ITutorialViewModel
    {
        public TutorialViewModel(IPoiService poiService, IUIService uiService) : base(poiService, uiService)
        {
            Texts = new List<AlimText> { TutoTitres.Titre0, TutoTitres.Titre1, TutoTitres.Titre2, TutoTitres.Titre3, TutoTitres.Titre4 };
            BackCommand = new MvxCommand(BackCommandHandler);
        }

        public ICommand BackCommand { get; }

        public IEnumerable<AlimText> Texts { get; }

        private void BackCommandHandler()
        {
            // Close is the MvvmCross call that asks the presenter to remove this view model's
            // view.
            Close(this);
        }
    }
}
