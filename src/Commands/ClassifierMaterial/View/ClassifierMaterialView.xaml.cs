/*
 * Backs a WPF window for browsing a material classifier held on a remote server and for writing a
 * chosen entry into parameters of the elements selected in Revit. The tree starts with the main
 * categories from ClassifierServer. Selecting a node fetches its children, and typed text starts a
 * debounced search by code or by description that replaces the tree's root. Loaded child lists are
 * kept in _materialsCache, keyed by parent _id. The add, edit and delete handlers update that
 * cache and then refresh the matching realized TreeViewItem, which GetTreeViewItem finds by
 * walking the generated containers.
 */
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Models;
using BrataVan.Properties;
using BrataVan.Services.Classifier;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BrataVan.Commands.ClassifierMaterial.View
{
    public partial class ClassifierMaterialView : Window, System.ComponentModel.INotifyPropertyChanged
    {
        private string _userName;
        private string _userRole;
        /// <summary>
        /// Created once in the constructor and shared by loading, search, selection and the add and
        /// edit callbacks; deletion sends its request through its own HttpClient instead.
        /// </summary>
        private ClassifierServer _service;
        private UserAccountControl.Model.UserDetail _curentUser;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Keyed by a parent's _id, holding that parent's children sorted by Code. The main
        /// categories, which have no parent, are stored under the empty key, so that scanning all
        /// cached lists can also find main categories as parents.
        /// </summary>
        private Dictionary<string, List<ClassifierMaterialElements>> _materialsCache;
        /// <summary>
        /// These are plain auto-properties bound from the XAML through DataContext = this, and they
        /// raise no change notification.
        /// </summary>
        public string MessageForSetParameterButton { get; set; }
        public string ClassifierLanguage { get; set; }
        public string SelectedClassifier { get; set; }
        public string WindowTitle { get; set; }
        public string UserStatus { get; set; }
        public string UserName { get; set; }
        public string UserRole { get; set; }

        /// <summary>
        /// Debounces typing: each text change restarts it, so SearchMaterials runs once, 1000 ms
        /// after the last keystroke.
        /// </summary>
        private DispatcherTimer _searchTimer;

        public ClassifierMaterialView()
        {
            InitializeComponent();
            _service = new ClassifierServer();
            // The cache must exist before LoadMainCategories runs, because that method writes the
            // main categories into it under the empty key.
            _materialsCache = new Dictionary<string, List<ClassifierMaterialElements>>();
            WindowTitle = GetCurentLanguageWindowTitle();
            ClassifierLanguage = Settings.Default.ClassifierLanguage;
            SelectedClassifier = Properties.Settings.Default.ClassifierSource;
            // LoadMainCategories is async void, so the constructor does not wait for it; the tree
            // fills when the server answers, which can be after the window is shown.
            LoadMainCategories();
            _searchTimer = new DispatcherTimer
            {
                Interval = TimeSpan.FromMilliseconds(1000)
            };
            _searchTimer.Tick += SearchTimer_Tick;
            UserName = BrataVan.Properties.Settings.Default.UserName;
            UserRole = BrataVan.Properties.Settings.Default.UserRole;
            // The bound properties are assigned before this line because they never notify;
            // bindings read them only when the DataContext is set.
            DataContext = this;
        }

        private string GetCurentLanguageWindowTitle()
        {
            return LanguageManager.GetMessageByLanguage("Класифікація Eлементів: МАТЕРІАЛИ", "Element Classification: MATERIALS");
        }

        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Clearing the box restores the main categories at once, without waiting for the
            // timer.
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            {
                LoadMainCategories();
            }
            else
            {
                // Stop followed by Start restarts the 1000 ms interval; typing four characters 200
                // ms apart leads to one search, about 1 s after the fourth character.
                _searchTimer.Stop();
                _searchTimer.Start();
            }
        }

        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter searches immediately, and stopping the timer keeps a pending tick from
                // repeating the same search.
                _searchTimer.Stop();
                // The task is discarded; SearchMaterials catches its own exceptions, so none goes
                // unobserved.
                _ = SearchMaterials();
            }
        }

        private async void SearchTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes the timer fire once per pause rather than every second while
            // the text stays unchanged.
            _searchTimer.Stop();
            await SearchMaterials();
        }

        private async System.Threading.Tasks.Task SearchMaterials()
        {
            try
            {
                // The trimmed text decides both whether the box counts as empty and which kind of
                // search is used.
                var searchText = txtSearch.Text.Trim();
                if (string.IsNullOrEmpty(searchText))
                {
                    LoadMainCategories();
                    return;
                }
                var authToken = Settings.Default.AuthToken;

                // The service returns a (results, error) pair. Text whose first four characters
                // are digits is searched by code: "4511 beton" goes by code, while "451" (too
                // short) and "45a1" go by description.
                List<ClassifierMaterialElements> results = null;
                Exception error = null;

                // Determine search type and call appropriate method
                if (searchText.Length >= 4 && searchText.Substring(0, 4).All(char.IsDigit))
                {
                    (results, error) = await _service.SearchMaterialsByCode(searchText, authToken);
                }
                else
                {
                    (results, error) = await _service.SearchMaterialsByDescription(searchText, authToken);
                }

                // An error takes priority over the results. A non-empty list replaces the whole
                // root of the tree, and an empty or null list leaves the tree blank.
                Dispatcher.Invoke(() =>
                {
                    if (error != null)
                    {
                        var messageBoxText = LanguageManager.GetMessageByLanguage("Помилка під час пошуку матеріалів!", "Error searching materials!");
                        DialogManager.ShowErrorMessage(this, $"{messageBoxText}\n{error.Message}");
                    }
                    else if (results != null && results.Count > 0)
                    {
                        // Sorting by Code puts the hits in the same order as lists loaded by
                        // browsing.
                        MaterialsTreeView.ItemsSource = results.OrderBy(m => m.Code).ToList();
                    }
                    else
                    {
                        MaterialsTreeView.ItemsSource = null; // Clear the TreeView
                    }
                });
            }
            catch (Exception ex)
            {
                // Covers exceptions thrown rather than returned through the error value; these are
                // shown in a plain MessageBox.
                MessageBox.Show($"Error searching materials: {ex.Message}");
            }
        }

        /// <summary>
        /// Reloads the root level of the tree. It is called from the constructor, when the search
        /// text is emptied, and after deleting an item that has no cached parent.
        /// </summary>
        private async void LoadMainCategories()
        {
            var authToken = BrataVan.Properties.Settings.Default.AuthToken;
            
            try
            {
                var allMainCategories = await _service.GetMainCategoriesOfMaterials(authToken);

                // On a null result or an exception the tree keeps whatever it showed before.
                // An exception is shown to the user.
                if (allMainCategories != null)
                {
                    _materialsCache[string.Empty] = allMainCategories;
                    foreach (var item in allMainCategories)
                    {
                        // Assigns each Price to itself, which runs the property setter once for
                        // every loaded item.
                        item.Price = item.Price;
                    }

                    Dispatcher.Invoke(() =>
                    {
                        // The root is a sorted copy, while the cache keeps the list in the order
                        // the server returned.
                        MaterialsTreeView.ItemsSource = allMainCategories.OrderBy(m => m.Code).ToList();
                    });
                }
            }
            catch (Exception ex)
            {
                var messageText = LanguageManager.GetMessageByLanguage("Помилка під час завантаження основних категорій: ", "An error occurred while loading main categories: ");
                DialogManager.ShowErrorMessage(this, messageText + ex.Message);
            }
        }

        /// <summary>
        /// Each selection asks the server for the children again, even when the node's children are
        /// already cached.
        /// </summary>
        private async void MaterialsTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Items without an _id, and selections that are not classifier items, are ignored.
            if (e.NewValue is ClassifierMaterialElements selectedItem && !string.IsNullOrEmpty(selectedItem._id))
            {
                try
                {
                    var children = await _service.GetMaterialsByParent(selectedItem._id, Settings.Default.AuthToken);

                    // When a node has no children, it is left unchanged and gets no cache entry.
                    if (children != null && children.Count > 0)
                    {
                        children = children.OrderBy(c => c.Code).ToList();
                        // The children are attached to the model item as well as cached. The edit
                        // and delete handlers find a parent by scanning cached items' Children, so
                        // this link is what lets them locate it.
                        selectedItem.Children = children;
                        _materialsCache[selectedItem._id] = children;

                        Dispatcher.Invoke(() =>
                        {
                            // Only realized containers can be found. If the node has scrolled out
                            // of realization, the cache and model are updated but this node's view
                            // is not.
                            var treeViewItem = GetTreeViewItem(MaterialsTreeView, selectedItem);
                            if (treeViewItem != null)
                            {
                                // Setting ItemsSource on the container itself shows the fetched
                                // children under this node and expands it.
                                treeViewItem.ItemsSource = children;
                                treeViewItem.IsExpanded = true;
                            }
                        });

                        foreach (var child in children)
                        {
                            // Runs the Price setter for each child, as is done for the main
                            // categories.
                            child.Price = child.Price;
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error fetching children: " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Depth-first search for the TreeViewItem whose DataContext is the given item, compared by
        /// reference since both are typed object. Containers that are not generated, such as the
        /// children of collapsed nodes, come back null from ContainerFromIndex and are skipped, so
        /// the result is null for them. Null arguments throw ArgumentNullException.
        /// </summary>
        private TreeViewItem GetTreeViewItem(ItemsControl container, object item)
        {
            if (container == null) throw new ArgumentNullException(nameof(container));
            if (item == null) throw new ArgumentNullException(nameof(item));

            // On the first call the container is the TreeView, whose DataContext is the window, so
            // the match only happens at TreeViewItem level.
            if (container.DataContext == item)
            {
                return container as TreeViewItem;
            }

            for (int i = 0; i < container.Items.Count; i++)
            {
                var childContainer = container.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (childContainer != null)
                {
                    var result = GetTreeViewItem(childContainer, item);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        private void CopyDescription_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // The button sits in an item template, so its DataContext is the row's classifier
            // item.
            var item = button?.DataContext as ClassifierMaterialElements;
            if (item != null && !string.IsNullOrEmpty(item.DisplayedDescription))
            {
                Clipboard.SetText(item.DisplayedDescription);
                var messageText = LanguageManager.GetMessageByLanguage("Опис скопійовано в буфер обміну!", "The description copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, messageText);
            }
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // The code comes from the button's Tag rather than its DataContext, so the template
            // must bind the code to Tag.
            var code = button?.Tag as string;
            if (!string.IsNullOrEmpty(code))
            {
                Clipboard.SetText(code);
                var messageText = LanguageManager.GetMessageByLanguage("Код скопійовано в буфер обміну!", "The code copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, messageText);
            }
        }

        /// <summary>
        /// Writes the clicked entry's _id, Code and DescriptionUA into three project parameters on
        /// each element currently selected in Revit, all inside one transaction.
        /// </summary>
        private void ButtonSetParameters_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // This is a direct cast, so a DataContext of another type throws
                // InvalidCastException, which the catch below shows in a TaskDialog.
                var classifierMaterialElement = (ClassifierMaterialElements)((Button)sender).DataContext;
                var selectedElementIDs = RevitManager.UIDocument.Selection.GetElementIds();
                if (selectedElementIDs == null || selectedElementIDs.Count == 0)
                {
                    var messageText = LanguageManager.GetMessageByLanguage("Виберіть елементи для класифікації", "Select items to classify");
                    DialogManager.ShowErrorMessage(this, messageText);
                    return;
                }

                var errorEmptyParameterInElementMessages = new List<string>();
                // Revit only allows document changes inside a started transaction; disposal at the
                // end of the method is handled by the using declaration.
                using var transaction = new Autodesk.Revit.DB.Transaction(RevitManager.Document, "Classification");
                transaction.Start();
                foreach (var elementId in selectedElementIDs)
                {
                    var element = RevitManager.Document.GetElement(elementId);
                    // The count taken before the checks shows whether this element added any
                    // messages. For example, with three selected elements where the second lacks
                    // the Code parameter, one message is added and only elements one and three are
                    // written.
                    int errorsBefore = errorEmptyParameterInElementMessages.Count;
                    var idMaterialParameter = element.get_Parameter(StaticProjectParameters.cpvMaterialIdGUID);
                    var codeMaterialParameter = element.get_Parameter(StaticProjectParameters.cpvMaterialCodeGUID);
                    var descriptionMaterialParameter = element.get_Parameter(StaticProjectParameters.cpvMaterialDescriptionGUID);
                    if (idMaterialParameter == null)
                    {
                        errorEmptyParameterInElementMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Material.Id\" відсутній у елемента.", "Parameter \"CPV.Material.Id\" is missing in the element."));
                    }
                    if (codeMaterialParameter == null)
                    {
                        errorEmptyParameterInElementMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Material.Code\" відсутній у елемента.", "Parameter \"CPV.Material.Code\" is missing in the element."));
                    }
                    if (descriptionMaterialParameter == null)
                    {
                        errorEmptyParameterInElementMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Material.Description\" відсутній у елемента.", "Parameter \"CPV.Material.Description\" is missing in the element."));
                    }

                    // An element is written only when all three parameters exist, so no element
                    // ends up with partial classification data.
                    if (errorEmptyParameterInElementMessages.Count == errorsBefore)
                    {
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvMaterialIdGUID, classifierMaterialElement._id);
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvMaterialCodeGUID, classifierMaterialElement.Code);
                        // The Ukrainian description is stored, whatever text DisplayedDescription
                        // shows in the tree.
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvMaterialDescriptionGUID, classifierMaterialElement.DescriptionUA);
                    }
                }
                // The commit happens even when some elements were skipped, so the elements that
                // were complete keep their new values.
                transaction.Commit();
                // The document is saved right after the commit, so the assignment also reaches the
                // file on disk.
                RevitManager.Document.Save();

                if (errorEmptyParameterInElementMessages.Count == 0)
                {
                    var messageText = LanguageManager.GetMessageByLanguage("Класифікацію присвоєно", "Classification assigned");
                    DialogManager.ShowSuccessMessage(this, messageText);
                }
                else
                {
                    // Messages are joined one per line; they do not name the element, and the same
                    // text repeats for each element missing that parameter.
                    var messageText = string.Join("\n", errorEmptyParameterInElementMessages);
                    DialogManager.ShowErrorMessage(this, messageText);
                }
            }
            catch (Exception exception)
            {
                Autodesk.Revit.UI.TaskDialog.Show("Error", exception.Message);
            }
        }

        private void AddMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            var service = new ClassifierServer();
            var tokenValidateResult = service?.IsTokenValid().Status;

            // The new item is added under the row whose button was clicked.
            var parentItem = (sender as Button)?.DataContext as ClassifierMaterialElements;
            if (parentItem == null)
            {
                return;
            }

            // The window is modeless, and its MaterialAdded event drives all later work, so this
            // handler returns before anything is added.
            var addMaterialWindow = new AddMaterialWindow(parentItem);
            addMaterialWindow.MaterialAdded += async (s, newItem) =>
            {
                try
                {
                    // Only a thrown exception stops the local update; the returned task's result
                    // is not inspected.
                    await _service.AddNewMaterial(newItem);

                    if (parentItem.Children == null)
                    {
                        parentItem.Children = new List<ClassifierMaterialElements>();
                    }

                    parentItem.Children.Add(newItem);
                    // The list is rebuilt in Code order, so the cache and the model share this new
                    // list instance.
                    parentItem.Children = parentItem.Children.OrderBy(c => c.Code).ToList();

                    _materialsCache[parentItem._id] = parentItem.Children;

                    Dispatcher.Invoke(() =>
                    {
                        var treeViewItem = GetTreeViewItem(MaterialsTreeView, parentItem);
                        if (treeViewItem != null)
                        {
                            // Clearing ItemsSource before assigning it forces the container to
                            // regenerate its children from the new list.
                            treeViewItem.ItemsSource = null;
                            treeViewItem.ItemsSource = parentItem.Children;
                            treeViewItem.IsExpanded = true;
                        }
                    });

                    // A Unit of "category" selects the category wording of the success message.
                    if (newItem.Unit == "category")
                    {
                        var materialMessange = LanguageManager.GetMessageByLanguage("Категорія успішно додано!", "Category successfully added!");
                        DialogManager.ShowSuccessMessage(this, materialMessange);
                    }
                    else
                    {
                        var materialMessange = LanguageManager.GetMessageByLanguage("Матеріал успішно додано!", "Material successfully added!");
                        DialogManager.ShowSuccessMessage(this, materialMessange);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Error adding material: {ex.Message}");
                }
            };
            addMaterialWindow.Show();
        }

        private void EditMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            var service = new ClassifierServer();
            var tokenValidateResult = service?.IsTokenValid();
            var item = (sender as Button)?.DataContext as ClassifierMaterialElements;
            if (item == null)
            {
                return;
            }
            var editWindow = new EditMaterialWindow(item);

            // Runs after the edit window reports a change. The server update comes first, and the
            // tree is changed only if that call does not throw.
            editWindow.MaterialEdited += async (s, updatedItem) =>
            {
                try
                {
                    await _service.UpdateMaterialOnServer(updatedItem);

                    // The parent is the first cached item whose Children contain the edited _id. A
                    // main category is nobody's child, so editing one updates the server but skips
                    // the tree refresh and the success message.
                    var parentItem = _materialsCache.Values.SelectMany(p => p).FirstOrDefault(p => p.Children != null && p.Children.Any(c => c._id == updatedItem._id));
                    if (parentItem != null)
                    {
                        var index = parentItem.Children.FindIndex(c => c._id == updatedItem._id);
                        if (index != -1)
                        {
                            // The edited object replaces the old one in its slot, and the list is
                            // then re-sorted because the Code may have changed.
                            parentItem.Children[index] = updatedItem;
                            parentItem.Children = parentItem.Children.OrderBy(c => c.Code).ToList();
                            _materialsCache[parentItem._id] = parentItem.Children;

                            Dispatcher.Invoke(() =>
                            {
                                var treeViewItem = GetTreeViewItem(MaterialsTreeView, parentItem);
                                if (treeViewItem != null)
                                {
                                    treeViewItem.ItemsSource = null;
                                    treeViewItem.ItemsSource = parentItem.Children;
                                    treeViewItem.IsExpanded = true;
                                }
                            });
                            if (updatedItem.Unit == "category")
                            {
                                var materialMessange = LanguageManager.GetMessageByLanguage("Категорія успішно редаговано!", "Category edited successfully!");
                                DialogManager.ShowSuccessMessage(this, materialMessange);
                            }
                            else
                            {
                                var materialMessange = LanguageManager.GetMessageByLanguage("Матеріал успішно редаговано!", "Material edited successfully!");
                                DialogManager.ShowSuccessMessage(this, materialMessange);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error updating material: " + ex.Message);
                }
            };
            editWindow.Show();
        }

        private async void DeleteMaterialButton_Click(object sender, RoutedEventArgs e)
        {
            var service = new ClassifierServer();
            var tokenValidateResult = service?.IsTokenValid();
            // Deletion acts on the tree's selected item, not on the row whose button was clicked.
            var selectedItem = MaterialsTreeView.SelectedItem as ClassifierMaterialElements;
            // The Unit is captured before deletion so the success message can still tell a
            // category from a material.
            var unitMessege = selectedItem?.Unit;
            if (selectedItem == null || string.IsNullOrEmpty(selectedItem._id))
            {
                return;
            }

            // Only a Yes answer continues; No ends the handler without any request.
            bool confirmed = ShowConfirmationDialog(selectedItem.DisplayedDescription, selectedItem.Code);
            if (!confirmed)
            {
                return;
            }

            try
            {
                using (var client = new HttpClient())
                {
                    var authToken = Settings.Default.AuthToken;
                    // Each request carries the stored token as a Bearer authorization header.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", authToken);
                    // Trimming a trailing '/' from the configured URL avoids a double slash before
                    // the api path.
                    var response = await client.DeleteAsync(Settings.Default.ClassifierServerUrl.TrimEnd('/') + $"/api/v1/material/{selectedItem._id}");

                    if (response.IsSuccessStatusCode)
                    {
                        // The deleted item's own cached children are dropped along with it.
                        if (_materialsCache.ContainsKey(selectedItem._id))
                        {
                            _materialsCache.Remove(selectedItem._id);
                        }
                        Dispatcher.Invoke(() =>
                        {
                            // The parent is searched across every cached list, including the main
                            // categories under the empty key.
                            var parentItem = _materialsCache.Values.SelectMany(p => p).FirstOrDefault(p => p.Children != null && p.Children.Any(c => c._id == selectedItem._id));
                            if (parentItem != null)
                            {
                                // Removal matches the selected instance, which is the object held
                                // in the parent's Children when it came from browsing.
                                parentItem.Children.Remove(selectedItem);
                                var parentTreeViewItem = GetTreeViewItem(MaterialsTreeView, parentItem);
                                if (parentTreeViewItem != null)
                                {
                                    parentTreeViewItem.ItemsSource = null;
                                    parentTreeViewItem.ItemsSource = parentItem.Children;
                                }
                            }
                            else
                            {
                                // When no cached parent contains the item, e.g. a main category,
                                // the root is reloaded with all main categories.
                                MaterialsTreeView.ItemsSource = null;
                                LoadMainCategories();
                            }
                        });
                        // The message wording follows the Unit captured before the request.
                        if (unitMessege == "category")
                        {
                            var materialMessange = LanguageManager.GetMessageByLanguage("Категорію успішно видалено!", "Category successfully deleted!");
                            DialogManager.ShowSuccessMessage(this, materialMessange);
                        }
                        else
                        {
                            var materialMessange = LanguageManager.GetMessageByLanguage("Матеріал успішно видалено!", "Material successfully deleted!");
                            DialogManager.ShowSuccessMessage(this, materialMessange);
                        }
                    }
                    else
                    {
                        // A non-success status leaves the cache and the tree untouched.
                        MessageBox.Show($"Failed to delete material. Status code: {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error deleting material: " + ex.Message);
            }
        }

        private bool ShowConfirmationDialog(string description, string code)
        {
            string message = $"Are you sure you want to delete the material?\nDescription: {description}\nCode: {code}";
            // The dialog offers only Yes and No, and any result other than Yes counts as a
            // refusal.
            MessageBoxResult result = MessageBox.Show(message, "Confirm Delete", MessageBoxButton.YesNo, MessageBoxImage.Question);
            return result == MessageBoxResult.Yes;
        }
    }
}
