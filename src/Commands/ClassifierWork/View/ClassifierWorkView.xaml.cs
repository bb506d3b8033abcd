/*
 * Shows a remote classifier of works and services as a tree, lets the user search it and add, edit
 * and delete its entries on the server, and writes a chosen entry's _id, Code and DescriptionUA
 * into Revit parameters of the selected elements. The constructor loads the main categories, and
 * selecting a node fetches that node's children from the server. Each fetched list is stored in
 * _servicesCache and attached to the node's TreeViewItem, which GetTreeViewItem locates among the
 * generated containers. Edit and delete find an item's parent by scanning every cached list for an
 * owner whose Children hold the item's _id. Typing is debounced by a one-second timer before a
 * search replaces the tree's root items.
 */
using Autodesk.Revit.DB;
using BrataVan.Commands.ClassifierWork.Model;
using BrataVan.Commands.UserAccountControl.Model;
using BrataVan.Models;
using Settings = BrataVan.Properties.Settings;
using BrataVan.Services.Classifier;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;

namespace BrataVan.Commands.ClassifierWork.View
{
    public partial class ClassifierWorkView : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Declared for INotifyPropertyChanged; the properties below simply store their values, and
        /// bindings read them once DataContext is set at the end of the constructor.
        /// </summary>
        public event PropertyChangedEventHandler? PropertyChanged;

        public string? MessageForSetParameterButton { get; set; }
        /// <summary>
        /// Copied from the application settings in the constructor, before DataContext is assigned.
        /// </summary>
        public string? ClassifierLanguage { get; set; }
        public string? SelectedClassifier { get; set; }
        public string? WindowTitle { get; set; }

        public string? UserStatus { get; set; }

        private string? _userName;
        /// <summary>
        /// Filled from Settings.Default.UserName in the constructor; the setter only stores the
        /// value.
        /// </summary>
        public string? UserName
        {
            get { return _userName; }
            set
            {
                _userName = value;
            }
        }

        private string? _userRole;
        /// <summary>
        /// Filled from Settings.Default.UserRole in the constructor; the setter only stores the
        /// value.
        /// </summary>
        public string? UserRole
        {
            get { return _userRole; }

            set
            {
                _userRole = value;
            }
        }
        private UserDetail? _curentUser;
        /// <summary>
        /// Shared client for the classifier server calls in this window; the add, edit and delete
        /// handlers also create their own ClassifierServer to call IsTokenValid.
        /// </summary>
        private ClassifierServer _service;
        /// <summary>
        /// Maps an item's _id to the list shown beneath it. The main categories, which have no
        /// parent, are held under the empty key.
        /// </summary>
        private Dictionary<string, List<ClassifierWorkElements>> _servicesCache;

        /// <summary>
        /// Debounce timer: each text change restarts it, and the tick handler stops it again, so it
        /// fires once per pause in typing.
        /// </summary>
        private DispatcherTimer? _searchTimer;



        #region Constructor And Load Data ->_servicesCache

        /// <summary>
        /// The service and cache must exist before LoadMainCategories runs, because that async void
        /// method writes into _servicesCache once its server call returns; DataContext is set last,
        /// after the bound properties have their values.
        /// </summary>
        public ClassifierWorkView()
        {
            InitializeComponent();
            _service = new ClassifierServer();
            _servicesCache = new Dictionary<string, List<ClassifierWorkElements>>();

            //Load Servise into the WorkTreeView
            WindowTitle = GetCurentLanguageWindowTitle();
            ClassifierLanguage = Settings.Default.ClassifierLanguage;
            SelectedClassifier = Settings.Default.ClassifierSource;
            LoadMainCategories();

            // Created after the first load; it only starts when the search text changes.
            _searchTimer = new DispatcherTimer();
            _searchTimer.Interval = TimeSpan.FromMilliseconds(1000);
            _searchTimer.Tick += SearchTimer_Tick;

            UserName = Settings.Default.UserName;
            UserRole = Settings.Default.UserRole;
            this.DataContext = this;
        }

        /// <summary>
        /// LanguageManager picks the Ukrainian or the English title.
        /// </summary>
        private string GetCurentLanguageWindowTitle()
        {
            return LanguageManager.GetMessageByLanguage(
                                            "Класифікація Eлементів: РОБОТИ / ПОСЛУГИ",
                                            "Element Classification: SERVICES");
        }

        #endregion Constructor And Reload Data ->_servicesCache

        #region Search Work

        /// <summary>
        /// Whitespace-only text counts as empty and reloads the root categories at once without the
        /// timer; any other change restarts the one-second countdown.
        /// </summary>
        private void txtSearch_TextChanged(object sender, TextChangedEventArgs e)
        {
            // If text is empty, load main categories
            if (string.IsNullOrEmpty(txtSearch.Text.Trim()))
            {
                LoadMainCategories();
                return;
            }

            // Stop followed by Start resets the interval: typing "wall" at 200 ms per key starts a
            // single search about one second after the final "l".
            _searchTimer.Stop();
            _searchTimer.Start();
        }
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter cancels the pending tick and searches at once; the returned Task is not
            // awaited, so the key handler returns immediately.
            if (e.Key == Key.Enter)
            {
                _searchTimer.Stop();
                SearchWork();
            }
        }
        /// <summary>
        /// Stopping first makes the timer one-shot, so a search is not repeated every second while
        /// the text stays the same.
        /// </summary>
        private async void SearchTimer_Tick(object sender, EventArgs e)
        {
            _searchTimer.Stop();
            await SearchWork();
        }
        /// <summary>
        /// Chooses a code or description search, then replaces the tree's root items with the
        /// results sorted by Code, or clears the tree when nothing is found.
        /// </summary>
        private async Task SearchWork()
        {
            try
            {
                // The text is read again here because it may have changed while the timer was
                // counting.
                string searchText = txtSearch.Text.Trim();
                if (string.IsNullOrEmpty(searchText))
                {
                    LoadMainCategories();
                    return;
                }

                var AuthToken = Settings.Default.AuthToken;
                List<ClassifierWorkElements> results = null;
                // Example: "4521 wall" starts with four digits and goes to SearchWorksByCode;
                // "452a", "abc" and the three-character "452" all go to SearchWorkByDescription.
                Exception error = null;

                // Check the first 4 characters of the text
                if (searchText.Length >= 4 && searchText.Substring(0, 4).All(char.IsDigit))
                {
                    (results, error) = await _service.SearchWorksByCode(searchText, AuthToken);
                }
                else
                {
                    (results, error) = await _service.SearchWorkByDescription(searchText, AuthToken);
                }

                // When an error is returned, the lambda exits after the message and the tree keeps
                // the items it showed before the search.
                Dispatcher.Invoke(() =>
                {
                    if (error != null)
                    {
                        var messageSearchError = LanguageManager.GetMessageByLanguage(
                                              "Помилка під час пошуку роботи / послуги!",
                                              "Error searching services!");
                        DialogManager.ShowErrorMessage(this, $"{messageSearchError}\n{error.Message}");
                        return;
                    }

                    // Search results are not added to _servicesCache; only lists loaded through
                    // LoadMainCategories, selection or editing are cached.
                    if (results != null && results.Count > 0)
                    {
                        WorkTreeView.ItemsSource = results.OrderBy(m => m.Code).ToList();
                    }
                    else
                    {
                        WorkTreeView.ItemsSource = null; // Clear the TreeView if no results found
                    }
                });
            }
            catch (Exception ex)
            {
                // Catches exceptions thrown by the service calls themselves, as opposed to errors
                // the service returns in its tuple.
                System.Windows.MessageBox.Show($"Error searching services: {ex.Message}");
            }
        }
        #endregion Search Work

        #region Load Work

        /// <summary>
        /// async void, so callers continue before the data arrives. A failure is shown in a
        /// message, and the tree keeps whatever it showed before.
        /// </summary>
        private async void LoadMainCategories()
        {
            // The token is read once; both the request and a later retry by the user use whatever
            // the settings hold at call time.
            string authToken = Settings.Default.AuthToken;
            try
            {
                var allMainCategories = await _service.GetMainCategoriesOfServices(authToken);

                // A null answer leaves both the cache and the tree unchanged, without a message.
                if (allMainCategories != null)
                {
                    // Cache the categories under the empty key, so the parent lookups over
                    // _servicesCache.Values also see top-level categories, and selecting a
                    // category, which caches its children under its _id, does not hide it.
                    _servicesCache[string.Empty] = allMainCategories;
                    foreach (var category in allMainCategories)
                    {
                        // Assigning Price to itself runs the property's setter once for each
                        // category.
                        category.Price = category.Price;
                    }

                    // The tree gets a sorted copy, while the cache keeps the list in server order;
                    // both hold the same item objects.
                    Dispatcher.Invoke(() =>
                    {
                        // Sort the main categories by their code before assigning to ItemsSource
                        WorkTreeView.ItemsSource = allMainCategories.OrderBy(m => m.Code).ToList();
                    });
                }
            }
            catch (Exception ex)
            {
                var messageLoadError = LanguageManager.GetMessageByLanguage("Помилка під час завантаження основних категорій: ", "An error occurred while loading main categories: ");
                DialogManager.ShowErrorMessage(this, messageLoadError + ex.Message);
            }
        }

        /// <summary>
        /// Every selection fetches the item's children from the server again, even when they are
        /// already cached; an empty or null answer changes nothing, so the item's Children and
        /// cache entry stay as they were.
        /// </summary>
        private async void ServicesTreeView_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // Get the selected item
            var selectedItem = e.NewValue as ClassifierWorkElements;
            // Items without an _id, including a cleared selection, are ignored.
            if (selectedItem != null && !string.IsNullOrEmpty(selectedItem._id))
            {
                // Fetch children based on the selected item's ID
                try
                {
                    var children = await _service.GetServicesByParent(selectedItem._id, Settings.Default.AuthToken);
                    if (children != null && children.Count > 0)
                    {
                        children = children.OrderBy(c => c.Code).ToList();
                        // The list is stored on the item and under its _id, so edit and delete can
                        // later find this item as the parent of any child by scanning the cache
                        // values.
                        selectedItem.Children = children;
                        _servicesCache[selectedItem._id] = children; // Cache the children

                        Dispatcher.Invoke(() =>
                        {
                            // If no generated container holds the item, the children are only
                            // stored in the model and the cache.
                            var treeViewItem = GetTreeViewItem(WorkTreeView, selectedItem);
                            if (treeViewItem != null)
                            {
                                // IsExpanded opens the node so the freshly fetched children appear
                                // at once.
                                treeViewItem.ItemsSource = children;
                                treeViewItem.IsExpanded = true;
                            }
                        });

                        //Update price
                        foreach (var child in children)
                        {
                            // As in LoadMainCategories, each child's Price setter is run by
                            // assigning the value to itself.
                            child.Price = child.Price;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failed fetch leaves the node's existing children, cache entry and
                    // selection in place.
                    System.Windows.MessageBox.Show($"Error fetching children: {ex.Message}");
                }
            }
        }

        /// <summary>
        /// Depth-first recursive search over the generated containers, comparing each DataContext
        /// to the item by reference. Only realized containers are visited, since ContainerFromIndex
        /// returns null for items without one, so items under never-expanded nodes are not found.
        /// Example: a grandchild is found by going from WorkTreeView to its category's container
        /// and then into that container's items.
        /// </summary>
        private TreeViewItem GetTreeViewItem(ItemsControl container, object item)
        {
            if (container == null)
                throw new ArgumentNullException(nameof(container));
            if (item == null)
                throw new ArgumentNullException(nameof(item));

            // A TreeViewItem's DataContext is its data item; a match at the WorkTreeView itself
            // yields null through the as-cast.
            if (container.DataContext == item)
                return container as TreeViewItem;

            for (int i = 0; i < container.Items.Count; i++)
            {
                var currentContainer = container.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;
                if (currentContainer != null)
                {
                    var foundContainer = GetTreeViewItem(currentContainer, item);
                    if (foundContainer != null)
                        return foundContainer;
                }
            }

            // Null tells the callers to skip the container refresh.
            return null;
        }


        #endregion Load Work

        #region Copy and Paste Description & Handle Id

        /// <summary>
        /// The button's DataContext is the row's data item; an empty DisplayedDescription copies
        /// nothing and shows no message.
        /// </summary>
        private void CopyDescription_Click(object sender, RoutedEventArgs e)
        {
            var dataContext = (sender as System.Windows.Controls.Button)?.DataContext as ClassifierWorkElements;
            if (dataContext != null && !string.IsNullOrEmpty(dataContext.DisplayedDescription))
            {
                System.Windows.Clipboard.SetText(dataContext.DisplayedDescription);
                var message = LanguageManager.GetMessageByLanguage(
                    "Опис скопійовано в буфер обміну!",
                    "The description copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, message);
            }
        }

        private void CopyCode_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag, read as a string, is what goes to the clipboard; a missing,
            // non-string or empty Tag does nothing.
            var tag = (sender as System.Windows.Controls.Button)?.Tag as string;
            if (!string.IsNullOrEmpty(tag))
            {
                System.Windows.Clipboard.SetText(tag);
                var message = LanguageManager.GetMessageByLanguage(
                    "Код скопійовано в буфер обміну!",
                    "The code copied to clipboard!");
                DialogManager.ShowSuccessMessage(this, message);
            }
        }

        /// <summary>
        /// Writes the clicked row's _id, Code and DescriptionUA into three shared parameters of
        /// every selected element in one transaction, then commits and saves the document. An
        /// element that lacks any of the three gets no values and adds one message per missing
        /// parameter, while the other elements are still written. Example: with three elements
        /// where the second lacks Code and Description, the first and third are written, the
        /// transaction commits, and the dialog lists those two messages.
        /// </summary>
        private void ButtonSetParameters_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Direct casts throw InvalidCastException if the sender or its DataContext has
                // another type; the catch below reports it in a TaskDialog.
                var data = (ClassifierWorkElements)((Button)sender).DataContext;
                var selection = RevitManager.UIDocument.Selection.GetElementIds();
                if (selection == null || selection.Count == 0)
                {
                    var messageNotElements = LanguageManager.GetMessageByLanguage("Виберіть елементи для класифікації", "Select items to classify");
                    DialogManager.ShowErrorMessage(this, messageNotElements);
                    return;
                }

                List<string> errorMessages = new List<string>();
                // Disposing the transaction at the end of the try block rolls it back if an
                // exception occurs before Commit.
                using var transaction = new Autodesk.Revit.DB.Transaction(RevitManager.Document, "Classification");
                transaction.Start();
                foreach (var id in selection)
                {
                    var element = RevitManager.Document.GetElement(id);
                    // Snapshot of the message count, so the check below sees only the messages
                    // added for this element.
                    int errorsBefore = errorMessages.Count;
                    // Looked up on the element by shared-parameter GUID; null means this element
                    // does not have that parameter.
                    var paramIdWork = element.get_Parameter(StaticProjectParameters.cpvWorkIdGUID);
                    var paramCodeWork = element.get_Parameter(StaticProjectParameters.cpvWorkCodeGUID);
                    var paramDescriptionWork = element.get_Parameter(StaticProjectParameters.cpvWorkDescriptionGUID);

                    // Перевірка наявності параметрів
                    if (paramIdWork == null)
                    {
                        errorMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Work.Id\" відсутній у елемента.", "Parameter \"CPV.Work.Id\" is missing in the element."));
                    }
                    if (paramCodeWork == null)
                    {
                        errorMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Work.Code\" відсутній у елемента.", "Parameter \"CPV.Work.Code\" is missing in the element."));
                    }
                    if (paramDescriptionWork == null)
                    {
                        errorMessages.Add(LanguageManager.GetMessageByLanguage("Параметр \"CPV.Work.Description\" відсутній у елемента.", "Parameter \"CPV.Work.Description\" is missing in the element."));
                    }
                    // Values are written only when none of the three parameters was missing for
                    // this element.
                    if (errorMessages.Count == errorsBefore)
                    {
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvWorkIdGUID, data._id);
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvWorkCodeGUID, data.Code);
                        GetCpvCode.SetParameterValueTypeAndInstance(element, StaticProjectParameters.cpvWorkDescriptionGUID, data.DescriptionUA);
                    }
                }
                // Commit runs even when some elements were skipped, so the elements that were
                // written keep their values.
                transaction.Commit();
                // Saving follows the commit, so an exception here is reported by the catch after
                // the changes are already committed.
                RevitManager.Document.Save();

                if (errorMessages.Count == 0)
                {
                    var messageSuccess = LanguageManager.GetMessageByLanguage("Класифікацію присвоєно", "Classification assigned");
                    DialogManager.ShowSuccessMessage(this, messageSuccess);
                }
                else
                {
                    var allErrors = string.Join("\n", errorMessages);
                    DialogManager.ShowErrorMessage(this, allErrors);
                }
            }
            catch (Exception ex)
            {
                // Errors from the Revit calls go to a Revit TaskDialog rather than the window's
                // DialogManager.
                Autodesk.Revit.UI.TaskDialog.Show("Error", ex.Message);
            }
        }

        #endregion Copy and Paste Description & Handle Id

        #region Add Work

        /// <summary>
        /// The clicked row becomes the parent of the new entry. AddServiceWindow is shown modeless,
        /// and the work happens in its ServiceAdded handler: the new item is sent to the server,
        /// appended to the parent's Children, sorted by Code, cached under the parent's _id, and
        /// the parent's container is refreshed.
        /// </summary>
        private void AddServiceButton_Click(object sender, RoutedEventArgs e)
        {
            var user = new ClassifierServer().IsTokenValid();

            var button = sender as Button;
            var parentItem = button?.DataContext as ClassifierWorkElements;
            if (parentItem == null) return;

            // Відкриваємо вікно для додавання послуги
            var newServiceWindow = new AddServiceWindow(parentItem);
            // An async lambda, so exceptions from the server call are caught inside it rather than
            // by the window that raises the event.
            newServiceWindow.ServiceAdded += async (s, newItem) =>
            {
                try
                {
                    // The item put into the tree is newItem as passed by the event.
                    await _service.AddNewService(newItem);

                    // Переконайтесь, що колекція Children інціалізована
                    if (parentItem.Children == null)
                    {
                        parentItem.Children = new List<ClassifierWorkElements>();
                    }

                    // Додаємо новий елемент до Children батьківського елемента
                    parentItem.Children.Add(newItem);

                    // Сортуємо елементи в parentItem.Children
                    parentItem.Children = parentItem.Children.OrderBy(c => c.Code).ToList();

                    // Кешуємо дочірні елементи для швидкого доступу
                    _servicesCache[parentItem._id] = parentItem.Children;

                    // Assigning null first makes the container rebuild its items even if the same
                    // list instance is assigned again.
                    Dispatcher.Invoke(() =>
                    {
                        var treeViewItem = GetTreeViewItem(WorkTreeView, parentItem);
                        if (treeViewItem != null)
                        {
                            treeViewItem.ItemsSource = null;
                            treeViewItem.ItemsSource = parentItem.Children; // Оновлюємо ItemsSource
                            treeViewItem.IsExpanded = true; // Розширюємо батьківський елемент
                        }
                    });

                    // A Unit of "category" marks a category; only the success message depends on
                    // it.
                    if (newItem.Unit == "category")
                    {
                        var messageCategoty = LanguageManager.
                            GetMessageByLanguage("Категорія успішно додано!",
                            "Category successfully added!");
                        DialogManager.ShowSuccessMessage(this, messageCategoty);
                    }
                    else
                    {
                        var messageElement = LanguageManager.
                            GetMessageByLanguage("Елемент успішно додано!",
                            "Element successfully added!");
                        DialogManager.ShowSuccessMessage(this, messageElement);
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Error adding service: " + ex.Message);
                }
            };
            // Show is modeless, so this window stays usable and the handler runs whenever the
            // other window raises ServiceAdded.
            newServiceWindow.Show();
        }

        #endregion Add Work

        #region Edit Work

        /// <summary>
        /// Sends the edited item to the server, then swaps it into its parent's Children, sorts
        /// them by Code, recaches and refreshes the parent's container. The parent is found by
        /// scanning every cached list, including the root list under the empty key. If no cached
        /// item has the edited item as a child, as for a main category, the server is updated but
        /// the tree and messages are left unchanged.
        /// </summary>
        private void EditServiceButton_Click(object sender, RoutedEventArgs e)
        {
            var user = new ClassifierServer().IsTokenValid();

            var button = sender as Button;
            var selectedItem = button?.DataContext as ClassifierWorkElements;
            if (selectedItem == null) return;

            var editServiceWindow = new EditServiceWindow(selectedItem);
            editServiceWindow.ServiceEdited += async (s, updatedItem) =>
            {
                try
                {
                    await _service.UpdateServiceOnServer(updatedItem);

                    var parentItem = _servicesCache.Values.SelectMany(p => p)
                        .FirstOrDefault(p => p.Children != null && p.Children.Any(c => c._id == updatedItem._id));

                    if (parentItem != null)
                    {
                        // Matching by _id works whether updatedItem is the original object or a
                        // new one.
                        var index = parentItem.Children.FindIndex(c => c._id == updatedItem._id);
                        if (index != -1)
                        {
                            parentItem.Children[index] = updatedItem;

                            // Sorted again because the edit may have changed Code.
                            parentItem.Children = parentItem.Children.OrderBy(c => c.Code).ToList();

                            // The cache entry is replaced with the new sorted list so later parent
                            // lookups see the updated child.
                            _servicesCache[parentItem._id] = parentItem.Children;

                            Dispatcher.Invoke(() =>
                            {
                                var treeViewItem = GetTreeViewItem(WorkTreeView, parentItem);
                                if (treeViewItem != null)
                                {
                                    treeViewItem.ItemsSource = null;
                                    treeViewItem.ItemsSource = parentItem.Children;
                                    treeViewItem.IsExpanded = true;
                                }
                            });

                            if (updatedItem.Unit == "category")
                            {
                                var messageCategotyEdit = LanguageManager.
                                GetMessageByLanguage("Категорія успішно редаговано!",
                                "Category edited successfully!");
                                DialogManager.ShowSuccessMessage(this, messageCategotyEdit);
                            }
                            else
                            {
                                var messageElementEdit = LanguageManager.GetMessageByLanguage("Послугу/роботу успішно редаговано!", "Service/work edited successfully!");
                                DialogManager.ShowSuccessMessage(this, messageElementEdit);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    System.Windows.MessageBox.Show("Error updating service: " + ex.Message);
                }
            };
            editServiceWindow.Show();
        }

        #endregion Edit Work

        #region Delete Work

        /// <summary>
        /// Deletes the tree's current selection, not the row whose button was clicked, after a Yes
        /// in the confirmation dialog. The DELETE request goes to the configured server URL plus
        /// /api/v1/service/{_id} with a bearer token. A trailing slash on the URL is trimmed so the
        /// path joins with a single slash.
        /// </summary>
        private async void DeleteServiceButton_Click(object sender, RoutedEventArgs e)
        {
            var user = new ClassifierServer().IsTokenValid();
        
            var selectedItem = WorkTreeView.SelectedItem as ClassifierWorkElements;
            if (selectedItem == null || string.IsNullOrEmpty(selectedItem._id)) return;
            // Unit is kept before the request so the success message can still tell a category
            // from a service.
            string unitMessege = selectedItem.Unit;

            if (!ShowConfirmationDialog(selectedItem.DisplayedDescription, selectedItem.Code)) return;

            try
            {
                using (HttpClient client = new HttpClient())
                {
                    string token = Settings.Default.AuthToken;
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    var response = await client.DeleteAsync(Settings.Default.ClassifierServerUrl.TrimEnd('/') + $"/api/v1/service/{selectedItem._id}");

                    if (response.IsSuccessStatusCode)
                    {
                        // Drops the deleted item's own children list, so it can no longer be found
                        // as a parent; the list that holds the item stays cached, so its parent
                        // can still be found below.
                        if (_servicesCache.ContainsKey(selectedItem._id))
                        {
                            _servicesCache.Remove(selectedItem._id);
                        }
                        Dispatcher.Invoke(() =>
                        {
                            // Removal below is by reference, so it works when the selected object
                            // is the same instance held in the parent's Children.
                            var parentItem = _servicesCache.Values.SelectMany(p => p)
                                .FirstOrDefault(p => p.Children != null && p.Children.Any(c => c._id == selectedItem._id));

                            if (parentItem != null)
                            {
                                parentItem.Children.Remove(selectedItem); // Видаляємо елемент із дочірніх
                                var treeViewItem = GetTreeViewItem(WorkTreeView, parentItem);
                                if (treeViewItem != null)
                                {
                                    treeViewItem.ItemsSource = null;
                                    treeViewItem.ItemsSource = parentItem.Children; // Оновлюємо ItemsSource
                                }
                            }
                            else
                            {
                                // No cached parent holds the item, e.g. a main category: the root
                                // is reloaded with all main categories.
                                WorkTreeView.ItemsSource = null;
                                // LoadMainCategories is async void, so the root reappears only
                                // once its server call returns.
                                LoadMainCategories();
                            }
                        });
                        // The message relies on the Unit captured before the delete.
                        if (unitMessege == "category")
                        {
                            var message = LanguageManager.
                            GetMessageByLanguage("Категорію успішно видалено!",
                            "Category successfully deleted!");
                            DialogManager.ShowSuccessMessage(this, message);
                        }
                        else
                        {
                            var message = LanguageManager.
                            GetMessageByLanguage("Послугу/роботу успішно видалено!",
                            "Service/work successfully deleted!");
                            DialogManager.ShowSuccessMessage(this, message);
                        }
                    }
                    else
                    {
                        // A non-success status leaves the cache and the tree unchanged.
                        System.Windows.MessageBox.Show($"Failed to delete service. Status code: {response.StatusCode}");
                    }
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Error deleting  the service: " + ex.Message);
            }
        }

        /// <summary>
        /// The text is English only; the method returns true only when the user presses Yes.
        /// </summary>
        private bool ShowConfirmationDialog(string description, string code)
        {
            var result = System.Windows.MessageBox.Show(
                $"Are you sure you want to delete the service?\nDescription: {description}\nCode: {code}",
                "Confirm Delete",
                MessageBoxButton.YesNo,
                MessageBoxImage.Question
            );

            return result == MessageBoxResult.Yes;
        }

        #endregion Delete Work
    }
}
