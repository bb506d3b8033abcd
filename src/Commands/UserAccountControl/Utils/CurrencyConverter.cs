/*
 * Looks up exchange rates among US dollars, euros and hryvnias from the Monobank public currency
 * endpoint, and keeps the whole response in application settings. GetExchangeRateMonobank maps the
 * three-letter codes to numeric ones with GetNumericCode. It then reads the stored JSON if the
 * last download is under an hour old, or otherwise downloads a new list and stores it. It scans
 * the list for one of six supported pairs, writes the rate to a per-pair setting and returns it;
 * the USD-to-EUR case goes through GetInverseRate. Any failure inside the lookup shows an error
 * dialog on the parent window and returns -1.
 */
using BrataVan.Properties;
using BrataVan.Utils.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;

namespace BrataVan.Commands.UserAccountControl.Utils
{
    public class CurrencyConverter
    {
        /// <summary>
        /// Owner window for every error dialog the converter shows.
        /// </summary>
        private readonly Window parentWindow;
        /// <summary>
        /// Last rate this instance returned; starts at -1, the same value the lookup returns on
        /// failure.
        /// </summary>
        private double cachedExchangeRate;
        /// <summary>
        /// ISO 4217 numeric codes, which is how entries in the Monobank response identify
        /// currencies; only these three are understood, so any other code maps to null.
        /// </summary>
        private static readonly Dictionary<string, int> currencyCodes = new Dictionary<string, int>
        {
            { "USD", 840 },
            { "EUR", 978 },
            { "UAH", 980 }
        };

        public CurrencyConverter(Window parentWindow)
        {
            this.parentWindow = parentWindow;
            this.cachedExchangeRate = -1;
        }

        public async Task<double> GetExchangeRateMonobank(string currencyCodeA, string currencyCodeB)
        {
            string ApiUrl = @"https://api.monobank.ua/bank/currency";
            // Captured before any work so the cache branches can write the timestamp back
            // unchanged; reading from the cache therefore never extends the one-hour window, which
            // counts from the last real download.
            var lastRequestTime = Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank;

            // Unknown codes become null, and null never equals a number in the branch tests, so
            // the search ends in "rate not found". A null code makes the dictionary lookup throw
            // here, outside the try, so it faults the returned task instead of showing a dialog.
            int? intCurrencyCodeA = GetNumericCode(currencyCodeA);
            int? intCurrencyCodeB = GetNumericCode(currencyCodeB);

            // A new client is created and disposed on each call, even when the cached path returns
            // without sending any request.
            using (HttpClient httpClient = new HttpClient())
            {
                try
                {
                    // Under an hour since the last download, the answer comes from the stored
                    // JSON. A miss here shows the error and returns -1; it does not fall through
                    // to a fresh download. If the stored JSON is empty or missing, deserialization
                    // or the loop throws and the general catch reports it.
                    if ((DateTime.Now - Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank).TotalHours < 1)
                    {
                        // Динамічно отримуємо поточні курси з локальної бази
                        var serializedCurrencyFromMonobank = Properties.Settings.Default.SerializedCurrencyFromMonobank;
                        dynamic allCaInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<List<dynamic>>(serializedCurrencyFromMonobank);

                        foreach (dynamic caInfo in allCaInfo)
                        {
                            // Each branch pairs a requested direction with one specific entry in
                            // the list, and the first matching entry wins. Both UAH to USD and USD
                            // to UAH use the USD/UAH entry's rateSell unchanged. For example, an
                            // entry 840/980 with rateSell 41.5 gives 41.5 for either request. EUR
                            // and UAH work the same way.
                            if (intCurrencyCodeA == 980 && (int)caInfo.currencyCodeA == 840 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 980 && intCurrencyCodeB == 840)
                            {
                                cachedExchangeRate = caInfo.rateSell;
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankUAHtoUSD = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                            else if (intCurrencyCodeA == 980 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 980 && intCurrencyCodeB == 978)
                            {
                                cachedExchangeRate = caInfo.rateSell;
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankUAHtoEUR = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                            else if (intCurrencyCodeA == 840 && (int)caInfo.currencyCodeA == 840 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 840 && intCurrencyCodeB == 980)
                            {
                                cachedExchangeRate = caInfo.rateSell;
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankUSDtoUAH = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                            else if (intCurrencyCodeA == 840 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 840 && intCurrencyCodeA == 840 && intCurrencyCodeB == 978)
                            {
                                // USD to EUR is the only inverted case: the EUR/USD entry's
                                // rateSell of 1.085 becomes 1/1.085, rounded to 0.9217.
                                cachedExchangeRate = (double)GetInverseRate((decimal)caInfo.rateSell);
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankUSDtoEUR = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                            else if (intCurrencyCodeA == 978 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 978 && intCurrencyCodeB == 980)
                            {
                                cachedExchangeRate = caInfo.rateSell;
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankEURtoUAH = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                            else if (intCurrencyCodeA == 978 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 840 && intCurrencyCodeA == 978 && intCurrencyCodeB == 840)
                            {
                                // EUR to USD reads the same EUR/USD entry as the branch above, but
                                // without inversion.
                                cachedExchangeRate = caInfo.rateSell;
                                Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = lastRequestTime;
                                Properties.Settings.Default.CurrentRateBankEURtoUSD = cachedExchangeRate;
                                return cachedExchangeRate;
                            }
                        }

                        string cachedMessage = LanguageManager.GetMessageByLanguage("Курс не знайдено для вибраної пари валют.", "Rate not found for the selected currency pair.");
                        DialogManager.ShowErrorMessage(parentWindow, cachedMessage);
                        return -1;
                    }

                    // Reached only when the stored data is an hour old or older.
                    // EnsureSuccessStatusCode turns a non-success status into an
                    // HttpRequestException, which the first catch handles.
                    HttpResponseMessage response = await httpClient.GetAsync(ApiUrl);
                    response.EnsureSuccessStatusCode();
                    string jsonResponse = await response.Content.ReadAsStringAsync();
                    dynamic allCaInfoData = Newtonsoft.Json.JsonConvert.DeserializeObject<List<dynamic>>(jsonResponse);

                    // The whole parsed list is stored, not just the requested pair, so later calls
                    // within the hour can answer any of the six pairs from settings. Save runs
                    // here, before the matching loop.
                    var serializedData = Newtonsoft.Json.JsonConvert.SerializeObject(allCaInfoData);
                    Properties.Settings.Default.SerializedCurrencyFromMonobank = serializedData;
                    Settings.Default.Save();

                    foreach (dynamic caInfo in allCaInfoData)
                    {
                        if (intCurrencyCodeA == 980 && (int)caInfo.currencyCodeA == 840 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 980 && intCurrencyCodeB == 840)
                        {
                            cachedExchangeRate = caInfo.rateSell;
                            // Unlike the cache branches, a fresh download stamps the current time,
                            // which starts a new one-hour window.
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankUAHtoUSD = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                        else if (intCurrencyCodeA == 980 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 980 && intCurrencyCodeB == 978)
                        {
                            cachedExchangeRate = caInfo.rateSell;
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankUAHtoEUR = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                        else if (intCurrencyCodeA == 840 && (int)caInfo.currencyCodeA == 840 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 840 && intCurrencyCodeB == 980)
                        {
                            cachedExchangeRate = caInfo.rateSell;
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankUSDtoUAH = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                        else if (intCurrencyCodeA == 840 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 840 && intCurrencyCodeA == 840 && intCurrencyCodeB == 978)
                        {
                            cachedExchangeRate = (double)GetInverseRate((decimal)caInfo.rateSell);
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankUSDtoEUR = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                        else if (intCurrencyCodeA == 978 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 980 && intCurrencyCodeA == 978 && intCurrencyCodeB == 980)
                        {
                            cachedExchangeRate = caInfo.rateSell;
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankEURtoUAH = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                        else if (intCurrencyCodeA == 978 && (int)caInfo.currencyCodeA == 978 && (int)caInfo.currencyCodeB == 840 && intCurrencyCodeA == 978 && intCurrencyCodeB == 840)
                        {
                            cachedExchangeRate = caInfo.rateSell;
                            Properties.Settings.Default.LastRequestTimeCurrencyFromMonobank = DateTime.Now;
                            Properties.Settings.Default.CurrentRateBankEURtoUSD = cachedExchangeRate;
                            return cachedExchangeRate;
                        }
                    }

                    string message = LanguageManager.GetMessageByLanguage("Курс не знайдено для вибраної пари валют.", "Rate not found for the selected currency pair.");
                    DialogManager.ShowErrorMessage(parentWindow, message);
                    return -1;
                }
                catch (HttpRequestException ex)
                {
                    // Both language variants are the same text built from the exception message.
                    string errorMessage = LanguageManager.GetMessageByLanguage($"HTTP Error: {ex.Message}", $"HTTP Error: {ex.Message}");
                    DialogManager.ShowErrorMessage(parentWindow, errorMessage);
                    return -1;
                }
                catch (Exception ex)
                {
                    // Catches every other failure inside the try, including JSON parse errors,
                    // failed dynamic casts and division by zero from GetInverseRate.
                    string errorMessage = LanguageManager.GetMessageByLanguage($"Error: {ex.Message}", $"Error: {ex.Message}");
                    DialogManager.ShowErrorMessage(parentWindow, errorMessage);
                    return -1;
                }
            }
        }

        /// <summary>
        /// Returns 1/rateSell rounded to four decimals using decimal.Round's default banker's
        /// rounding; 1.25 gives 0.8 and 1.085 gives 0.9217. A zero rate throws
        /// DivideByZeroException.
        /// </summary>
        public decimal GetInverseRate(decimal rateSell)
        {
            return decimal.Round(1.0M / rateSell, 4);
        }

        /// <summary>
        /// The dictionary uses the default case-sensitive comparer, so "usd" or "GBP" both return
        /// null.
        /// </summary>
        public int? GetNumericCode(string currencyCode)
        {
            return currencyCodes.TryGetValue(currencyCode, out var code) ? (int?)code : null;
        }
    }
}
