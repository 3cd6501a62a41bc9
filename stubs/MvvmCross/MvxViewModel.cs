// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels: view models and their requests): only what this project calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using MvvmCross.Core.Platform;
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
            RaisePropertyChanged(propertyName);
            return true;
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public virtual void Start()
        {
        }

        protected bool ShowViewModel<TViewModel>() where TViewModel : IMvxViewModel
        {
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(MvxViewModelRequest.GetDefaultRequest(typeof(TViewModel)));
        }

        protected bool ShowViewModel<TViewModel>(object parameterValuesObject) where TViewModel : IMvxViewModel
        {
            var request = MvxViewModelRequest.GetDefaultRequest(typeof(TViewModel));
            request.ParameterValues = parameterValuesObject.ToSimplePropertyDictionary();
            return Mvx.Resolve<IMvxViewDispatcher>().ShowViewModel(request);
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
            foreach (var method in request.ViewModelType.GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (method.Name != "Init")
                    continue;
                var parameters = method.GetParameters();
                var arguments = new object[parameters.Length];
                for (var i = 0; i < parameters.Length; i++)
                    arguments[i] = ArgumentFor(parameters[i], request.ParameterValues);
                method.Invoke(viewModel, arguments);
                break;
            }
            viewModel.Start();
            return viewModel;
        }

        private static object ArgumentFor(ParameterInfo parameter, IDictionary<string, string> values)
        {
            foreach (var pair in values)
            {
                if (string.Equals(pair.Key, parameter.Name, StringComparison.OrdinalIgnoreCase))
                    return Convert.ChangeType(pair.Value, parameter.ParameterType, CultureInfo.InvariantCulture);
            }
            return parameter.ParameterType.IsValueType ? Activator.CreateInstance(parameter.ParameterType) : null;
        }
    }
}
