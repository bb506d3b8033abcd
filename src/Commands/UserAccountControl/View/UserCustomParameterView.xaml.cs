/*
 * Shows a window bound to itself so its markup can display the given family parameter selections;
 * the list passed in is held by reference, not copied.
 */
using BrataVan.Commands.UserParameters.Models;
using System.Collections.Generic;
using System.Windows;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class UserCustomParameterView : Window
    {
        public List<SelectedParameterForFamily> SelectedParameters { get; set; }

        public UserCustomParameterView(List<SelectedParameterForFamily> selectedParameters)
        {
            InitializeComponent();

            SelectedParameters = selectedParameters;
            this.DataContext = this;
        }
    }
}
