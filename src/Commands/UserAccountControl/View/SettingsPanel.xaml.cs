/*
 * Shows a settings window that binds to itself and copies persisted application settings into
 * notifying properties, keeping a snapshot of each so Cancel can restore it. Most choices stay in
 * memory until Save writes them all back and persists them in one call. The classifier source is
 * the exception, because its setter saves at once and clears the buffer flag. The same window
 * hosts the account controls: login and register dialogs that report success through their dialog
 * result, a logout, and email and token status texts derived from the stored auth token. Further
 * buttons open the classifier, file, currency and family-parameter dialogs, and one triggers a
 * classifier update.
 */
using BrataVan.Commands.UserAccountControl.Utils;
using BrataVan.Commands.UserParameters.Models;
using BrataVan.Properties;
using BrataVan.Utils;
using BrataVan.Utils.DataManagement;
using BrataVan.Utils.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using WpfWindow = System.Windows.Window;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class SettingsPanel : WpfWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Created in the constructor with a reference to this panel.
        /// </summary>
        private readonly CurrencyConverter _currencyConverter;
        /// <summary>
        /// These snapshots are taken once in the constructor, right after each property is loaded,
        /// and are read back only by Cancel_Click.
        /// </summary>
        private string _selectedLanguageBackup;
        private string _selectedCurrencyBackup;
        private string _selectedClassifierBackup;
        private string _currentUrlClassifierServerBackup;
        private bool _mainMaterialsCheckedBackup;
        private bool _budgetClassifierCheckedBackup;
        private bool _additionalMaterialsCheckedBackup;
        public double _dollarExchangeRateValue;
        private double _currencyExchangeRate;
        private bool _bufferOnlineClassifierCheckedBackup;

        /// <summary>
        /// Loaded from settings in the constructor and written back only by Save_Click; the setter
        /// raises a change so bound controls refresh.
        /// </summary>
        public double CurrencyExchangeRate
        {
            get => _currencyExchangeRate;
            set
            {
                _currencyExchangeRate = value;

                OnPropertyChanged(nameof(CurrencyExchangeRate));
            }
        }
        private void OpenCurrencySettings_Click(object sender, RoutedEventArgs e)
        {
            var settingsView = new CurrencySettingsView(SelectedCurrency);
            settingsView.ShowDialog();
        }

        /// <summary>
        /// These option lists are get-only and fixed, so bindings see the same instances for the
        /// life of the window.
        /// </summary>
        public List<string> Classifier { get; } = new List<string>
        {
            "Online",
            "Reserve Online",
            "Reserve Offline"
        };

        public List<string> Languages { get; } = new List<string>
        {
            "English",
            "Українська"
        };

        public List<string> Currency { get; } = new List<string>
        {
            "UAH",
            "USD",
            "EUR"
        };

        /// <summary>
        /// These plain auto-properties raise no change notification, so they must be filled before
        /// DataContext is set for bindings to show them.
        /// </summary>
        public string ToolTipForAdditionalMaterial { get; set; }
        public string ToolTipForBuferClassifier { get; set; }
        public string ToolTipForMainMaterial { get; set; }
        public string ToolTipForBudgetClassifier { get; set; }
        public string AdditionalMaterialBatton { get; set; }
        public double DollarExchangeRate { get; set; }

        /// <summary>
        /// InitializeComponent has to run first, because SetInstalerVersion writes to a named
        /// element that it creates.
        /// </summary>
        public SettingsPanel()
        {
            InitializeComponent();
            SetInstalerVersion();
            _currencyConverter = new CurrencyConverter(this);
            CurrencyExchangeRate = Settings.Default.CurrencyExchangeRate;
            SelectedLanguage = Properties.Settings.Default.ClassifierLanguage;
            _selectedLanguageBackup = SelectedLanguage;
            SelectedCurrency = Properties.Settings.Default.UserCurrency;
            _selectedCurrencyBackup = SelectedCurrency;
            // This setter saves settings and clears the buffer flag, which is why the buffer flag
            // is loaded only afterwards, at the next step.
            SelectedClassifier = Properties.Settings.Default.ClassifierSource;
            _selectedClassifierBackup = SelectedClassifier;
            MainMaterialsChecked = Properties.Settings.Default.MainMaterials;
            _mainMaterialsCheckedBackup = MainMaterialsChecked;
            BudgetClassifierChecked = Properties.Settings.Default.BudgetClassifier;
            _budgetClassifierCheckedBackup = BudgetClassifierChecked;
            AdditionalMaterialsChecked = Properties.Settings.Default.AdditionalMaterials;
            _additionalMaterialsCheckedBackup = AdditionalMaterialsChecked;
            BufferOnlineClassifierChecked = Settings.Default.ClassifierBufferOnline;
            _bufferOnlineClassifierCheckedBackup = BufferOnlineClassifierChecked;
            // The setter writes the same value straight back to the setting it came from, so this
            // line leaves the stored URL unchanged.
            CurrentUrlClassifierServer = Settings.Default.UrlClassifierServerServiceFromGoogle;
            _currentUrlClassifierServerBackup = CurrentUrlClassifierServer;
            

            AdditionalMaterialBatton = LanguageManager.GetMessageByLanguage(
                "Додаткові матеріали",
                "Additional Materials");

            ToolTipForMainMaterial = LanguageManager.GetMessageByLanguage(
                "Додавання в розрахунок матеріалі, що містяться в моделі та закласифіковані",
                "Adding to the calculation the material contained in the model.");

            ToolTipForBudgetClassifier = LanguageManager.GetMessageByLanguage(
                "Отримання одиничних розцінок, витрату ресурсів з бюджетного класифікатора. Наразі працює лише з Google Таблицями",
                "Obtaining unit prices, consumption of resources from the budget classifier. Currently only works with Google Sheets");

            ToolTipForAdditionalMaterial = LanguageManager.GetMessageByLanguage(
                "Додавання в розрахунок матеріалі, що не містяться в моделі. Для прикладу розчин для кладки стіни",
                "Adding to the calculation materials which are not included in the model. For example, mortar for laying a wall");

            ToolTipForBuferClassifier = LanguageManager.GetMessageByLanguage(
                "Використання буферизації даних класифікатора для прискорення обробки програми>",
                "Use of classifier data buffering to speed up program processing");
            // Assigned last, so bindings first read properties that are already filled.
            DataContext = this;
        }
        private void SetInstalerVersion()
        {
            curentVersion.Text = "Curent Version: " + Properties.Settings.Default.InstlerVersion;
        }

        private async void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count > 0)
            {
                var selectedItem = e.AddedItems[0].ToString();
            }
        }

        /// <summary>
        /// When no auth token is stored the getter returns a placeholder instead of the stored
        /// email. The setter writes the setting without saving it.
        /// </summary>
        public string Email
        {
            get
            {
                if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    return "Not authorized";
                }

                return Properties.Settings.Default.UserEmail;
            }
            set
            {
                Properties.Settings.Default.UserEmail = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        /// <summary>
        /// This property has no setter or backing field, so each handler that changes the
        /// credentials has to raise its change by hand.
        /// </summary>
        public string TokenStatus
        {
            get
            {
                if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                {
                    return "Token Not Active";
                }

                return "Token Active";
            }
        }

        #region URL
        /// <summary>
        /// No backing field: both accessors go straight to the stored setting, so a dialog that
        /// changes that setting shows up here once a change is raised.
        /// </summary>
        public string CurrentUrlClassifierServer
        {
            get
            {
                return Properties.Settings.Default.UrlClassifierServerServiceFromGoogle;
            }
            set
            {
                Properties.Settings.Default.UrlClassifierServerServiceFromGoogle = value;
                OnPropertyChanged(nameof(CurrentUrlClassifierServer));
            }
        }
        #endregion

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        private void LogIn_Click(object sender, RoutedEventArgs e)
        {
            var loginView = new LoginView();
            loginView.ShowDialog();
            if (loginView.DialogResult == true)
            {
                // Reload pulls in what the login dialog stored, and it also drops any settings
                // changed in memory but not yet saved, such as a URL edit.
                Settings.Default.Reload();
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(TokenStatus));
            }
        }
        /// <summary>
        /// Email is set to "Guest" before the credentials are removed; the reload then discards
        /// that unsaved write, so both texts are read again from the stored settings.
        /// </summary>
        private void LogOut_Click(object sender, RoutedEventArgs e)
        {
                
                Email = "Guest";
                UserAuthManager.RemoveCredentials();
                Settings.Default.Reload();
                OnPropertyChanged(nameof(Email));
                OnPropertyChanged(nameof(TokenStatus));
        }
        /// <summary>
        /// Mirrors LogIn_Click, relying on RegisterView setting a true dialog result only after a
        /// successful registration.
        /// </summary>
        private void Register_Click(object sender, RoutedEventArgs e)
        {
           var registerView = new RegisterView();
            registerView.ShowDialog();
            if (registerView.DialogResult == true)
            {
                Settings.Default.Reload();
                OnPropertyChanged(nameof(Email)); 
                OnPropertyChanged(nameof(TokenStatus)); 
            }

        }
        /// <summary>
        /// Nothing here is awaited, so the three updates run one after another on the UI thread,
        /// each on its own service instance.
        /// </summary>
        private async void UpdateClassifier_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedClassifier != null)
            {
                var materialClassifierUpdateResult = new ClassifierDataService().UpdateClassifierMaterial();
                var serviceClassifierUpdateResult = new ClassifierDataService().UpdateClassifierService();
                var budgetClassifierUpdateResult = new ClassifierDataService().UpdateClassifierBudget();

                // The buffer flag turns on only when all three results are non-null; it stays in
                // memory and is persisted only if Save is clicked.
                if (materialClassifierUpdateResult != null && serviceClassifierUpdateResult != null && budgetClassifierUpdateResult != null)
                {
                    BufferOnlineClassifierChecked = true;
                    OnPropertyChanged(nameof(BufferOnlineClassifierChecked));
                }
            }
        }
        private void OnlineClassifier_Click(object sender, RoutedEventArgs e)
        {
            var selectClassifierView = new SelectClassifierView();
            selectClassifierView.ShowDialog();
            // Raising the change makes the binding re-read the stored URL, which the dialog may
            // have changed.
            OnPropertyChanged(nameof(CurrentUrlClassifierServer));
        }
        private void OfflineClassifier_Click(object sender, RoutedEventArgs e)
        {
            var selectClassifieFiles = new SelectClassifieFiles();
            selectClassifieFiles.ShowDialog();
        }
        string _selectedClassifier;
        /// <summary>
        /// Any change of source, including the one made in the constructor and in Cancel, turns the
        /// buffer flag off and saves all settings at once.
        /// </summary>
        public string SelectedClassifier
        {
            get => _selectedClassifier;
            set
            {
                BufferOnlineClassifierChecked = false;
                OnPropertyChanged(nameof(BufferOnlineClassifierChecked));
                _selectedClassifier = value;
                OnPropertyChanged(nameof(SelectedClassifier));
                Properties.Settings.Default.ClassifierSource = value;
                Properties.Settings.Default.Save();
            }
        }
        /// <summary>
        /// Opened modeless with the stored choices, so this panel stays usable while it is open.
        /// </summary>
        private void FamiliesParameters_Click(object sender, RoutedEventArgs e)
        {
            // The stored family parameter choices are loaded at click time and handed to the
            // view's constructor.
            List<SelectedParameterForFamily> selectedParameterForFamilies = DataManager.LoadSelectedParameters();
            UserCustomParameterView parameterView = new UserCustomParameterView(selectedParameterForFamilies);
            parameterView.Show();
            OnPropertyChanged(nameof(CurrentUrlClassifierServer));
        }
        string _selectedLanguage;
        /// <summary>
        /// Language and currency change only in memory here; they reach settings through
        /// Save_Click.
        /// </summary>
        public string SelectedLanguage
        {
            get => _selectedLanguage;
            set
            {
                _selectedLanguage = value;
                OnPropertyChanged(nameof(SelectedLanguage));
            }
        }
        string _selectedCurrency;
        public string SelectedCurrency
        {
            get => _selectedCurrency;
            set
            {
                _selectedCurrency = value;
                OnPropertyChanged(nameof(SelectedCurrency));
            }
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // UseShellExecute makes the system open the link with its default handler; marking the
            // event handled stops further routing.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }
        
        bool _bufferOnlineClassifierChecked;
        public bool BufferOnlineClassifierChecked
        {
            get => _bufferOnlineClassifierChecked;
            set
            {
                _bufferOnlineClassifierChecked = value;
                OnPropertyChanged(nameof(BufferOnlineClassifierChecked));
            }
        }
        bool _additionalMaterialsChecked;
        public bool AdditionalMaterialsChecked
        {
            get => _additionalMaterialsChecked;
            set
            {
                _additionalMaterialsChecked = value;

                OnPropertyChanged(nameof(AdditionalMaterialsChecked));
            }
        }
        bool _mainMaterialsChecked;
        public bool MainMaterialsChecked
        {
            get => _mainMaterialsChecked;
            set
            {
                _mainMaterialsChecked = value;
                OnPropertyChanged(nameof(MainMaterialsChecked));
            }
        }
        bool _budgetClassifierChecked;
        public bool BudgetClassifierChecked
        {
            get => _budgetClassifierChecked;
            set
            {
                _budgetClassifierChecked = value;
                OnPropertyChanged(nameof(BudgetClassifierChecked));
            }
        }
        #region Кнопки
        /// <summary>
        /// Each in-memory choice is copied back to settings and persisted with a single Save before
        /// the window closes.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Email is copied back only while a token exists, because without one the getter
            // returns the "Not authorized" placeholder, which would otherwise be stored as the
            // email.
            if (!string.IsNullOrEmpty(Settings.Default.AuthToken))
                Settings.Default.UserEmail = Email;
            Settings.Default.ClassifierLanguage = SelectedLanguage;
            Settings.Default.UserCurrency = SelectedCurrency;
            Settings.Default.ClassifierSource = SelectedClassifier;
            Settings.Default.MainMaterials = MainMaterialsChecked;
            Settings.Default.AdditionalMaterials = AdditionalMaterialsChecked;
            Settings.Default.UrlClassifierServerServiceFromGoogle = CurrentUrlClassifierServer;
            Settings.Default.CurrencyExchangeRate = CurrencyExchangeRate;
            Settings.Default.BudgetClassifier = BudgetClassifierChecked;
            Settings.Default.ClassifierBufferOnline = BufferOnlineClassifierChecked;
            Settings.Default.Save();
            Close();
        }

        /// <summary>
        /// The restored language, currency and material flags live only in the panel. The URL is
        /// restored first, because restoring the classifier goes through its setter, which saves
        /// settings right away and clears the buffer flag.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            SelectedLanguage = _selectedLanguageBackup;
            SelectedCurrency = _selectedCurrencyBackup;
            CurrentUrlClassifierServer = _currentUrlClassifierServerBackup;
            SelectedClassifier = _selectedClassifierBackup;
            MainMaterialsChecked = _mainMaterialsCheckedBackup;
            BudgetClassifierChecked = _budgetClassifierCheckedBackup;
            AdditionalMaterialsChecked = _additionalMaterialsCheckedBackup;
            // The window closes without calling Save, so the restored values that live only in the
            // panel are never written to settings.
            Close();
        }
        #endregion
    }

}
