/*
 * Opens the activity search dialog. It resolves a search view model from the container and gives
 * it the result list's settings args. It then shows the view modally.
 */
using System;
using Contacts.ApplicationLayer.ViewModels.Calendar;
using Contacts.ApplicationLayer.Views.Calendar;
using Sage.PL.App.Interfaces.Commands;
using Unity;

namespace Contacts.ApplicationLayer.Commands
{
    /// <summary>Opens the activity search form for the result list whose args it is given.</summary>
    public class OpenSearchFormCommandPlugin : ICommandPlugin<SearchFormSettingsArgs>
    {
        private readonly IUnityContainer _container;

        public OpenSearchFormCommandPlugin(IUnityContainer container)
        {
            _container = container;
        }

        /// <summary>
        /// The plugin can always execute, so no handler is ever stored or raised.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { }
            remove { }
        }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            var viewModel = _container.Resolve<SearchActivitiesViewModel>();
            // The parameter must be a SearchFormSettingsArgs; any other type makes the cast throw.
            viewModel.SetFileterAction((SearchFormSettingsArgs)parameter);
            new SearchActivitiesView { DataContext = viewModel }.ShowDialog();
        }
    }
}
