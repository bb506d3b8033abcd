/*
 * Converts classifier prices into the currency the user picked in Settings.Default.
 * CurrentCurrency screens out a null item or a zero price, then rounds the result of
 * GetPriceFromClassifier to two decimals. GetPriceFromClassifier chooses a conversion from the
 * user currency, the item currency and the rate source. CurrentCurrencyBudget handles service
 * materials instead: it can prefer the UAH company price and converts with one exchange rate.
 */
using BrataVan.Models;
using BrataVan.Properties;
using System;

namespace BrataVan.Services.Parameters
{
    /// <summary>
    /// Holds no state of its own; every call reads the settings again, so a changed rate or
    /// currency applies from the next call.
    /// </summary>
    public class GetPrice
    {
        /// <summary>
        /// Get price in the currency selected by the user
        /// </summary>
        public static double CurrentCurrency(ModelCpvClassifier classifierElement)
        {
            // A null Price does not equal 0, so it reaches the converter, which also yields 0 for
            // it; a result such as 10.4567 comes back as 10.46.
            return classifierElement == null || classifierElement.Price == 0
                ? 0
                : Math.Round(GetPriceFromClassifier(classifierElement), 2);
        }

        /// <summary>
        /// Returns an unrounded value and 0 for any combination it does not match, for example an
        /// unknown item currency or a rate source other than "UserCurrency" or "BankCurrency".
        /// </summary>
        public static double GetPriceFromClassifier(ModelCpvClassifier classifierElement)
        {
            // A missing price counts as 0, so every branch then returns 0.
            double price = classifierElement.Price ?? 0;

            // Якщо усеред та в класифікаторі ціна в грн
            if (Settings.Default.UserCurrency == "UAH")
            {
                // When both currencies are the same, the price is returned unchanged.
                if (classifierElement.Currency == "UAH")
                    return price;
                else if (classifierElement.Currency == "USD")
                {
                    // Converting into UAH multiplies by the rate, so 10 at a rate of 40 gives 400.
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price * Settings.Default.CurrentRateUserUAHtoUSD;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price * Settings.Default.CurrentRateBankUAHtoUSD;
                }
                else if (classifierElement.Currency == "EUR")
                {
                    // For EUR it works the same way, with its own pair of rates.
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price * Settings.Default.CurrentRateUserUAHtoEUR;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price * Settings.Default.CurrentRateBankUAHtoEUR;
                }
            }

            // Якщо усеред та в класифікаторі ціна в доларах
            if (Settings.Default.UserCurrency == "USD")
            {
                // When the target is not UAH, every branch divides by the chosen rate instead of
                // multiplying.
                if (classifierElement.Currency == "USD")
                    return price;
                else if (classifierElement.Currency == "UAH")
                {
                    // 400 UAH divided by a rate of 40 gives 10.
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price / Settings.Default.CurrentRateUserUSDtoUAH;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price / Settings.Default.CurrentRateBankUSDtoUAH;
                }
                else if (classifierElement.Currency == "EUR")
                {
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price / Settings.Default.CurrentRateUserUSDtoEUR;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price / Settings.Default.CurrentRateBankUSDtoEUR;
                }
            }

            // Якщо усеред та в класифікаторі ціна в євро
            if (Settings.Default.UserCurrency == "EUR")
            {
                // The EUR target mirrors the USD block, dividing by the EUR rates.
                if (classifierElement.Currency == "EUR")
                    return price;
                else if (classifierElement.Currency == "UAH")
                {
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price / Settings.Default.CurrentRateUserEURtoUAH;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price / Settings.Default.CurrentRateBankEURtoUAH;
                }
                else if (classifierElement.Currency == "USD")
                {
                    if (Settings.Default.CurrentRateBankOrUser == "UserCurrency")
                        return price / Settings.Default.CurrentRateUserEURtoUSD;
                    else if (Settings.Default.CurrentRateBankOrUser == "BankCurrency")
                        return price / Settings.Default.CurrentRateBankEURtoUSD;
                }
            }

            // Якщо нема валюти
            return 0;
        }

        /// <summary>
        /// Get price in the currency selected by the user for CPV CODE BUDGET. 
        /// Because prices in the budget are in UAH. CPV CODE Classifier.
        /// </summary>
        public static double CurrentCurrencyBudget(ModelCpvClassifier.MaterialsForService classifierElement)
        {
            string userCurrency = Settings.Default.UserCurrency;
            bool budgetClassifier = Settings.Default.BudgetClassifier;
            double price = 0;

            // A null item returns 0 before any field is read.
            if (classifierElement == null)
                return 0;

            // Both nullable prices collapse to 0, so a missing company price counts as absent.
            double classifierPrice = classifierElement.Price ?? 0;
            double classifierBudgetPrice = classifierElement.CompanyPriceUAH ?? 0;

            // Якщо усеред ціна в грн
            if (userCurrency == "UAH")
            {
                // The company price is used only when this setting is on and that price is
                // positive; otherwise the ordinary Price is used.
                if (budgetClassifier)
                {
                    if (classifierBudgetPrice > 0)
                    {
                        price = classifierBudgetPrice;
                    }
                    else
                        price = classifierPrice;
                }
                else
                    price = classifierPrice;
            }
            else
            {
                // USD and EUR both divide by the single CurrencyExchangeRate, and here the result
                // is rounded; the UAH path is not. For example, 1000 / 40 gives 25.
                if (budgetClassifier)
                {                    
                    if (classifierBudgetPrice > 0)
                        price = Math.Round(classifierBudgetPrice / Settings.Default.CurrencyExchangeRate, 2);
                    else
                        price = Math.Round(classifierPrice / Settings.Default.CurrencyExchangeRate, 2);
                }
                else
                    price = Math.Round(classifierPrice / Settings.Default.CurrencyExchangeRate, 2);
            }

            // Unlike CurrentCurrency, a zero or missing price needs no special case and simply
            // yields 0.
            return price;
        }
    }
}
