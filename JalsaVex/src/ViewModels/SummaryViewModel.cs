/*
 * Shows the details of one unit of activity chosen on the search screen. MvvmCross calls Init
 * after construction with the values SearchViewModel sent. The unit arrives as JSON and is
 * deserialized into Activity, while the scroll position and search fields are stored as given.
 * BackCommand closes the screen.
 */
using JalsaVex.Base;
using JalsaVex.Services;
using JalsaVexModel;
using MvvmCross.Core.Platform;
using MvvmCross.Core.ViewModels;
using MvvmCross.Platform;
using MvvmCross.Platform.Platform;

namespace JalsaVex.ViewModels
{
    using System.Windows.Input;
    using JalsaVex.Interfaces;

    public class SummaryViewModel : BaseViewModel, ISummaryViewModel
    {
        private UnitOfActivity _activity;
        private double _verticalScroll;
        private string _agreement;
        private string _name;
        private string _zip;
        private string _city;
        private bool _isLoading;

        public UnitOfActivity Activity
        {
            get
            {
                return _activity;
            }
            set
            {
                SetProperty(ref _activity, value);
            }
        }

        ICommand ISummaryViewModel.RouteCommand
        {
            get { return RouteCommand; }
        }

        ICommand ISummaryViewModel.BackCommand
        {
            get { return BackCommand; }
        }

        public MvxCommand BackCommand { get; private set; }

        public MvxCommand RouteCommand { get; private set; }

        public double VerticalScroll
        {
            get { return _verticalScroll; }
            set { SetProperty(ref _verticalScroll, value); }
        }

        public string Agreement
        {
            get { return _agreement; }
            set { SetProperty(ref _agreement, value); }
        }

        public string Name
        {
            get { return _name; }
            set { SetProperty(ref _name, value); }
        }

        public string Zip
        {
            get { return _zip; }
            set { SetProperty(ref _zip, value); }
        }

        public string City
        {
            get { return _city; }
            set { SetProperty(ref _city, value); }
        }

        public bool IsLoading
        {
            get { return _isLoading; }
            set
            {
                SetProperty(ref _isLoading, value);
            }
        }

        public SummaryViewModel(
            IPoiService poiService,
            IUIService uiService) : base(poiService, uiService)
        {
            BackCommand = new MvxCommand(BackCommandHandler);
            RouteCommand = new MvxCommand(RoutecommandHandler);
            // An empty UnitOfActivity gives bindings a non-null object until Init replaces it.
            Activity = new UnitOfActivity();
            IsLoading = false;
        }

        public void Init(string jsonActivity, string jsonSearchResults, string jsonMapState, double verticalScroll, string agreement, string name, string zip, string city)
        {
            // Init resolves the converter from the MvvmCross container at call time. The
            // deserialized unit goes through the Activity property, so its change is notified.
            IMvxJsonConverter jsonConverter = Mvx.Resolve<IMvxJsonConverter>();
            var activity = jsonConverter.DeserializeObject<UnitOfActivity>(jsonActivity);
            Activity = activity;
            // These fields are written directly, bypassing SetProperty, so no change notification
            // is raised for them.
            _verticalScroll = verticalScroll;
            _agreement = agreement;
            _name = name;
            _zip = zip;
            _city = city;
        }

        private void RoutecommandHandler()
        {
        }



        /// <summary>
        /// Closes only this view model; none of the stored search state is sent back.
        /// </summary>
        private void BackCommandHandler()
        {
            Close(this);
        }
    }
}
