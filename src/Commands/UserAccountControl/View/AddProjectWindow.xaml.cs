using BrataVan.Properties;
using System;
using System.Windows;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class AddProjectWindow : Window
    {
        public AddProjectWindow()
        {
            InitializeComponent();
        }
        private void AddProjectButton_Click(object sender, RoutedEventArgs e)
        {
            // A null or empty stored token stops here, so AddProject never runs without one.
            if (string.IsNullOrEmpty(Settings.Default.AuthToken))
            {
                MessageBox.Show("Please enter a valid token.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Any exception from AddProject is shown as a message box and the window stays open.
            try
            {
                AddProject(Settings.Default.AuthToken);
            }
            catch (Exception ex)
            {
                MessageBox.Show($"An error occurred: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
        private static void AddProject(string token)
        {     
        }

        
    }
}
