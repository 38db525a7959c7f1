using System.Windows;
using Contacts.ApplicationLayer.ViewModels.Calendar;

namespace Contacts.ApplicationLayer.Views.Calendar
{
    public partial class SearchActivitiesView : Window
    {
        public SearchActivitiesView()
        {
            InitializeComponent();
        }

        /// <summary>Runs the search and closes the form only when its fields are valid.</summary>
        private void OnOkClick(object sender, RoutedEventArgs e)
        {
            var viewModel = (SearchActivitiesViewModel)DataContext;
            if (viewModel.Validate())
            {
                viewModel.PrepeareQuery();
                DialogResult = true;
            }
        }
    }
}
