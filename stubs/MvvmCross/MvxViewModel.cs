// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels: view models and their requests): only what this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Core.Views;
using MvvmCross.Platform;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxViewModel
    {
        void Start();
    }

    public abstract class MvxViewModel : IMvxViewModel, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            // This stub raises PropertyChanged at once on the calling thread, while MvvmCross
            // passes it to the UI thread through its dispatcher.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }

        public virtual void Start()
        {
        }

        protected bool ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(MvxViewModelRequest.GetDefaultRequest(typeof(TViewModel)));
        }

        protected bool Close(IMvxViewModel viewModel)
        {
            return Mvx.Resolve<IMvxViewDispatcher>().Close(viewModel);
        }
    }

    public class MvxViewModelRequest
    {
        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; } = new Dictionary<string, string>();

        public static MvxViewModelRequest GetDefaultRequest(Type viewModelType)
        {
            return new MvxViewModelRequest { ViewModelType = viewModelType };
        }
    }

    public static class MvxViewModelLoader
    {
        // Builds the view model, calls its public Init with the request's values matched by name, then Start.
        public static IMvxViewModel LoadViewModel(MvxViewModelRequest request)
        {
            var viewModel = (IMvxViewModel)Mvx.IocConstruct(request.ViewModelType);
            var init = request.ViewModelType.GetMethod("Init");
            init?.Invoke(viewModel, init.GetParameters().Select(p => ArgumentFor(p, request.ParameterValues)).ToArray());
            viewModel.Start();
            return viewModel;
        }

        // A value not given is null, which Invoke passes as the type's default.
        private static object ArgumentFor(ParameterInfo parameter, IDictionary<string, string> values)
        {
            return values.TryGetValue(parameter.Name, out var value) ? Convert.ChangeType(value, parameter.ParameterType, CultureInfo.InvariantCulture) : null;
        }
    }
}
