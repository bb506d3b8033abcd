using System;
using System.Text;
using BrataVan.Commands.ClassifierMaterial.Model;
using BrataVan.Commands.ClassifierWork.Model;
using ModelCpvClassifier = BrataVan.Models.ModelCpvClassifier;

namespace BrataVan.Services.Parameters
{
    public class GetDescription
    {
        /// <summary>
        /// Description is picked by the saved language setting; any value other than the two exact
        /// names yields the unsupported-language text.
        /// </summary>
        public static string ClassifierLanguage(ClassifierMaterialElements classifierElement)
        {
            string? language = Properties.Settings.Default.ClassifierLanguage;

            if (language == "English")
            {
                return classifierElement.DescriptionEN;
            }
            else if (language == "Українська")
            {
                return classifierElement.DescriptionUA;
            }
            
            return "Вибрана мова не підтримується"; // Для всех остальных случаев
        }
        
        public static string ClassifierLanguage(ClassifierWorkElements classifierElement)
        {
            string? language = Properties.Settings.Default.ClassifierLanguage;

            if (language == "English")
            {
                return classifierElement.DescriptionEN;
            }
            else if (language == "Українська")
            {
                return classifierElement.DescriptionUA;
            }
            
            return "Вибрана мова не підтримується"; // Для всех остальных случаев
        }
        
        public static string ClassifierLanguage(ModelCpvClassifier classifierElement)
        {
            if (classifierElement == null)
            {
                return "Об'єкт classifierElement має значення null";
            }
            
            string? language = Properties.Settings.Default.ClassifierLanguage;
            if (language == null)
            {
                return "Мова не вибрана";
            }
            
            if (language == "English")
            {
                return classifierElement.DescriptionEN;
            }
            else if (language == "Українська")
            {
                // Онлайн-классификатор: перекодируем описание в UTF-8
                if (Properties.Settings.Default.ClassifierSource == "Online")
                {
                    // Re-encodes text that was read with the wrong code page: the bytes in
                    // Encoding.Default are decoded again as UTF-8. On .NET 8 Encoding.Default is
                    // UTF-8, so here the round trip leaves the text unchanged. A missing
                    // description gives "".
                    return Encoding.UTF8.GetString(Encoding.Default.GetBytes(classifierElement.DescriptionUA ?? string.Empty));
                }
                else if (Properties.Settings.Default.ClassifierSource == "Reserve Online")
                {
                    return Encoding.UTF8.GetString(Encoding.Default.GetBytes(classifierElement.DescriptionUA ?? string.Empty));
                }
                
                // Локальный классификатор (возможно, кракозябры)
                string descriptionUA = classifierElement.DescriptionUA;
                // Text containing Ð is treated as UTF-8 bytes that were decoded as a single-byte
                // code page. A null DescriptionUA gives "", as in the method below.
                if (descriptionUA == null || descriptionUA.Contains("Ð"))
                {
                    return Encoding.UTF8.GetString(Encoding.Default.GetBytes(descriptionUA ?? string.Empty));
                }
                return descriptionUA;
            }
            else
            {
                return "Вибрана мова не підтримується"; // Для всех остальных случаев
            }
        }
            
        // Метод для выбора языкового поля
        public static string ClassifierLanguageDescriptionForRelatedMaterial(ModelCpvClassifier.MaterialsForService classifierElement)
        {
            if (classifierElement == null)
            {
                return "Об'єкт classifierElement має значення null";
            }
            
            string? language = Properties.Settings.Default.ClassifierLanguage;
            if (string.IsNullOrEmpty(language))
            {
                return "Мова не вибрана";
            }

            string descriptionUA = classifierElement.DescriptionUA;
            
            if (language == "Українська")
            {
                // Онлайн-классификатор: перекодируем описание в UTF-8
                if (Properties.Settings.Default.ClassifierSource == "Online" ||
                    Properties.Settings.Default.ClassifierSource == "Reserve Online")
                {
                    return Encoding.UTF8.GetString(Encoding.Default.GetBytes(descriptionUA ?? string.Empty));
                }

                // Локальный классификатор (возможно, кракозябры)
                if (descriptionUA == null || descriptionUA.Contains("Ð"))
                {
                    // Null is turned into an empty string before encoding, so a missing
                    // description returns "".
                    return Encoding.UTF8.GetString(Encoding.Default.GetBytes(descriptionUA ?? string.Empty));
                }

                return descriptionUA;
            }


            // English is not handled here, so every language other than Ukrainian gets this text.
            return "Вибрана мова не підтримується";
        }
    }
}
