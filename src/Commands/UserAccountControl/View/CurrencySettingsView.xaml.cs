/*
 * Modal window for choosing between bank rates and user-entered exchange rates among UAH, USD and
 * EUR, and for editing the user rates. It binds to itself, and every rate, visibility and
 * selection property raises PropertyChanged. The constructor restores the chosen rate source from
 * settings, starts fetching bank rates for the currency passed in without waiting, and loads all
 * twelve stored rates. When the fetch finishes, it overwrites the two bank rates for that
 * currency. Save copies the six user rates into settings and persists them; Cancel closes with a
 * false result.
 */
using BrataVan.Properties;
using System;
using System.Windows;
using System.Threading.Tasks;
using BrataVan.Commands.UserAccountControl.Utils;
using System.ComponentModel;

namespace BrataVan.Commands.UserAccountControl.View
{
    public partial class CurrencySettingsView : Window, INotifyPropertyChanged
    {
        #region Private Fields

        /// <summary>
        /// Rates the user types in, one for each ordered pair of currencies; only these are written
        /// back to settings on Save.
        /// </summary>
        private double _customRateUSDtoUAH;
        private double _customRateUSDtoEUR;

        private double _customRateUAHtoUSD;
        private double _customRateUAHtoEUR;

        private double _customRateEURtoUAH;
        private double _customRateEURtoUSD;

        /// <summary>
        /// Bank rates, filled from settings at start and replaced by fetched values for the
        /// selected currency.
        /// </summary>
        private double _bankRateUAHtoUSD;
        private double _bankRateUAHtoEUR;

        private double _bankRateUSDtoUAH;
        private double _bankRateUSDtoEUR;

        private double _bankRateEURtoUAH;
        private double _bankRateEURtoUSD;

        /// <summary>
        /// All start hidden; only the block for the selected currency is made visible.
        /// </summary>
        private System.Windows.Visibility _isUAHVisible = System.Windows.Visibility.Hidden;
        private System.Windows.Visibility _isUSDVisible = System.Windows.Visibility.Hidden;
        private System.Windows.Visibility _isEURVisible = System.Windows.Visibility.Hidden;

        /// <summary>
        /// Backing flags for the rate-source choice, kept mutually exclusive by their property
        /// setters.
        /// </summary>
        private bool _isBankCurrencySelected;
        private bool _isUserCurrencySelected;

        /// <summary>
        /// Must exist before UpdateCurrencyExchangeRate runs, which is why the constructor creates
        /// it just before starting the fetch.
        /// </summary>
        private readonly CurrencyConverter _currencyConverter;

        private string _currentRateSource;
        #endregion

        #region Constructor

        public CurrencySettingsView(string selectedCurrency)
        {
            InitializeComponent();
            // Bindings in the window resolve against this class's own properties.
            DataContext = this;

            string currentRateBankOrUser = Settings.Default.CurrentRateBankOrUser;

            // Any other stored value leaves both flags false and CurrentRateSource null. Setting
            // either flag here also writes the source back into settings through
            // CurrentRateSource.
            if (currentRateBankOrUser == "BankCurrency")
            {
                IsBankCurrencySelected = true;
            }
            else if (currentRateBankOrUser == "UserCurrency")
            {
                IsUserCurrencySelected = true;
            }

            _currencyConverter = new CurrencyConverter(this);

            // Not awaited: the code up to the first await runs now and sets visibility. The rest
            // resumes later on the UI thread, because the inner awaits capture the WPF context,
            // and it updates bindings through property notifications.
            UpdateCurrencyExchangeRate(selectedCurrency).ConfigureAwait(false);

            // If the fetch has not finished yet, the stored bank rates show first and are replaced
            // when fetched values arrive. For example, with USD, BankRateUSDtoUAH first shows the
            // saved value and then the fetched one.
            LoadCustomRates();
        }
        #endregion
        #region Private Methods
        private void LoadCustomRates()
        {
            BankRateUAHtoEUR = Settings.Default.CurrentRateBankUAHtoEUR;
            BankRateUAHtoUSD = Settings.Default.CurrentRateBankUAHtoUSD;

            BankRateUSDtoEUR = Settings.Default.CurrentRateBankUSDtoEUR;
            BankRateUSDtoUAH = Settings.Default.CurrentRateBankUSDtoUAH;

            BankRateEURtoUAH = Settings.Default.CurrentRateBankEURtoUAH;
            BankRateEURtoUSD = Settings.Default.CurrentRateBankEURtoUSD;


            CustomRateUAHtoUSD = Settings.Default.CurrentRateUserUAHtoUSD;
            CustomRateUAHtoEUR = Settings.Default.CurrentRateUserUAHtoEUR;

            CustomRateUSDtoEUR = Settings.Default.CurrentRateUserUSDtoEUR;
            CustomRateUSDtoUAH = Settings.Default.CurrentRateUserUSDtoUAH;

            CustomRateEURtoUAH = Settings.Default.CurrentRateUserEURtoUAH;
            CustomRateEURtoUSD = Settings.Default.CurrentRateUserEURtoUSD;
        }
        /// <summary>
        /// Shows the block for currencyCodeA and fetches its two bank rates one after the other.
        /// The second request starts only after the first returns. The user rates for that currency
        /// are reread from settings, so they reflect only saved values. Any code other than UAH,
        /// USD or EUR leaves all blocks hidden and fetches nothing.
        /// </summary>
        private async Task UpdateCurrencyExchangeRate(string currencyCodeA)
        {
            IsUAHVisible = System.Windows.Visibility.Hidden;
            IsUSDVisible = System.Windows.Visibility.Hidden;
            IsEURVisible = System.Windows.Visibility.Hidden;

            if (currencyCodeA == "UAH")
            {
                IsUAHVisible = System.Windows.Visibility.Visible;

                BankRateUAHtoUSD = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "USD");
                BankRateUAHtoEUR = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "EUR");

                CustomRateUAHtoUSD = Settings.Default.CurrentRateUserUAHtoUSD;
                CustomRateUAHtoEUR = Settings.Default.CurrentRateUserUAHtoEUR;

                // Persists the settings, including the rate source written by the constructor;
                // this method itself does not put the fetched rates into settings.
                Settings.Default.Save();
            }
            else if (currencyCodeA == "USD")
            {
                IsUSDVisible = System.Windows.Visibility.Visible;

                BankRateUSDtoUAH = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "UAH");
                BankRateUSDtoEUR = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "EUR");

                CustomRateUSDtoUAH = Settings.Default.CurrentRateUserUSDtoUAH;
                CustomRateUSDtoEUR = Settings.Default.CurrentRateUserUSDtoEUR;

                Settings.Default.Save();
            }
            else if(currencyCodeA == "EUR")
            {
                IsEURVisible = System.Windows.Visibility.Visible;

                BankRateEURtoUAH = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "UAH");
                BankRateEURtoUSD = await _currencyConverter.GetExchangeRateMonobank(currencyCodeA, "USD");

                CustomRateEURtoUAH = Settings.Default.CurrentRateUserEURtoUAH;
                CustomRateEURtoUSD = Settings.Default.CurrentRateUserEURtoUSD;


                Settings.Default.Save();
            }
            
        }

        /// <summary>
        /// Setting true makes this the rate source and clears the other flag. Setting false changes
        /// nothing else, so the two setters call each other only one level deep. Clearing both
        /// flags leaves CurrentRateSource at its last value.
        /// </summary>
        public bool IsBankCurrencySelected
        {
            get => _isBankCurrencySelected;
            set
            {
                _isBankCurrencySelected = value;
                if (value)
                {
                    CurrentRateSource = "BankCurrency";
                    IsUserCurrencySelected = false; // Обеспечивает взаимное исключение
                }
                OnPropertyChanged(nameof(IsBankCurrencySelected));
            }
        }

        public bool IsUserCurrencySelected
        {
            get => _isUserCurrencySelected;
            set
            {
                _isUserCurrencySelected = value;
                if (value)
                {
                    CurrentRateSource = "UserCurrency";
                    IsBankCurrencySelected = false; // Обеспечивает взаимное исключение
                }
                OnPropertyChanged(nameof(IsUserCurrencySelected));
            }
        }

        /// <summary>
        /// Writes straight into the in-memory settings. It reaches disk only when
        /// Settings.Default.Save is called later, as in Save_Click or UpdateCurrencyExchangeRate.
        /// </summary>
        public string CurrentRateSource
        {
            get => _currentRateSource;
            set
            {
                _currentRateSource = value;
                Settings.Default.CurrentRateBankOrUser = value; // Сохраняем в настройки
                OnPropertyChanged(nameof(CurrentRateSource));
            }
        }

        public double CustomRateUAHtoEUR
        {
            get => _customRateUAHtoEUR;
            set { _customRateUAHtoEUR = value; OnPropertyChanged(nameof(CustomRateUAHtoEUR)); }
        }

        public double CustomRateUAHtoUSD
        {
            get => _customRateUAHtoUSD;
            set { _customRateUAHtoUSD = value; OnPropertyChanged(nameof(CustomRateUAHtoUSD)); }
        }

        public double CustomRateUSDtoUAH
        {
            get => _customRateUSDtoUAH;
            set { _customRateUSDtoUAH = value; OnPropertyChanged(nameof(CustomRateUSDtoUAH)); }
        }

        public double CustomRateUSDtoEUR
        {
            get => _customRateUSDtoEUR;
            set { _customRateUSDtoEUR = value; OnPropertyChanged(nameof(CustomRateUSDtoEUR)); }
        }

        public double CustomRateEURtoUAH
        {
            get => _customRateEURtoUAH;
            set { _customRateEURtoUAH = value; OnPropertyChanged(nameof(CustomRateEURtoUAH)); }
        }
        public double CustomRateEURtoUSD
        {
            get => _customRateEURtoUSD;
            set { _customRateEURtoUSD = value; OnPropertyChanged(nameof(CustomRateEURtoUSD)); }
        }

        public double BankRateUAHtoUSD
        {
            get => _bankRateUAHtoUSD;
            set { _bankRateUAHtoUSD = value; OnPropertyChanged(nameof(BankRateUAHtoUSD)); }
        }

        public double BankRateUAHtoEUR
        {
            get => _bankRateUAHtoEUR;
            set { _bankRateUAHtoEUR = value; OnPropertyChanged(nameof(BankRateUAHtoEUR)); }
        }

        public double BankRateUSDtoUAH
        {
            get => _bankRateUSDtoUAH;
            set { _bankRateUSDtoUAH = value; OnPropertyChanged(nameof(BankRateUSDtoUAH)); }
        }

        public double BankRateUSDtoEUR
        {
            get => _bankRateUSDtoEUR;
            set { _bankRateUSDtoEUR = value; OnPropertyChanged(nameof(BankRateUSDtoEUR)); }
        }

        public double BankRateEURtoUAH
        {
            get => _bankRateEURtoUAH;
            set { _bankRateEURtoUAH = value; OnPropertyChanged(nameof(BankRateEURtoUAH)); }
        }
        public double BankRateEURtoUSD
        {
            get => _bankRateEURtoUSD;
            set { _bankRateEURtoUSD = value; OnPropertyChanged(nameof(BankRateEURtoUSD)); }
        }
        public event PropertyChangedEventHandler PropertyChanged;

        public System.Windows.Visibility IsUAHVisible
        {
            get => _isUAHVisible;
            set
            {
                _isUAHVisible = value;
                OnPropertyChanged(nameof(IsUAHVisible));
            }
        }

        public System.Windows.Visibility IsUSDVisible
        {
            get => _isUSDVisible;
            set
            {
                _isUSDVisible = value;
                OnPropertyChanged(nameof(IsUSDVisible));
            }
        }
        public System.Windows.Visibility IsEURVisible
        {
            get => _isEURVisible;
            set
            {
                _isEURVisible = value;
                OnPropertyChanged(nameof(IsEURVisible));
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Copies only the user rates; the rate-source choice is already in settings through
        /// CurrentRateSource and is persisted by the same Save call. Setting DialogResult to true
        /// makes ShowDialog return true to the caller.
        /// </summary>
        private void Save_Click(object sender, RoutedEventArgs e)
        {
            Settings.Default.CurrentRateUserUAHtoUSD = CustomRateUAHtoUSD;
            Settings.Default.CurrentRateUserUAHtoEUR = CustomRateUAHtoEUR;

            Settings.Default.CurrentRateUserUSDtoUAH = CustomRateUSDtoUAH;
            Settings.Default.CurrentRateUserUSDtoEUR = CustomRateUSDtoEUR;

            Settings.Default.CurrentRateUserEURtoUAH = CustomRateEURtoUAH;
            Settings.Default.CurrentRateUserEURtoUSD = CustomRateEURtoUSD;

            Settings.Default.Save();

            this.DialogResult = true;

            this.Close();
        }

        /// <summary>
        /// Leaves the stored user rates unchanged, but a rate-source choice made in the window is
        /// still held in the in-memory settings.
        /// </summary>
        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;

            this.Close();
        }

        /// <summary>
        /// Called by every bindable setter; it raises the event on each set, even when the value is
        /// unchanged.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
