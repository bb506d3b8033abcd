using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using Autodesk.Revit.UI;
using BrataVan.Models;
using BrataVan.Properties;
using BrataVan.Utils.UI;
using Newtonsoft.Json;

namespace BrataVan.Utils
{
    /// <summary>
    /// Gives the material, service and budget classifiers from the source chosen in the settings:
    /// "Online" (the classifier web service), "Reserve Online" (the JSON at the saved Google Sheets
    /// URL) or "Reserve Offline" (the JSON file the user chose). While ClassifierBufferOnline is on,
    /// the Get methods return the copy kept in the settings by the last Update. A failure is told
    /// to the user and gives null.
    /// </summary>
    public class ClassifierDataService
    {
        private static readonly HttpClient client = new HttpClient();

        private enum Classifier { Material, Service, Budget }

        public ModelElementJson GetClassifierMaterial() => Load(Classifier.Material, false);

        public ModelElementJson GetClassifierService() => Load(Classifier.Service, false);

        /// <summary>
        /// Null while the budget classifier is switched off.
        /// </summary>
        public ModelElementJson GetClassifierBudget(bool budgetClassifier) => budgetClassifier ? Load(Classifier.Budget, false) : null;

        public ModelElementJson UpdateClassifierMaterial() => Load(Classifier.Material, true);

        public ModelElementJson UpdateClassifierService() => Load(Classifier.Service, true);

        public ModelElementJson UpdateClassifierBudget() => Load(Classifier.Budget, true);

        public ModelElementJson GetClassifierFromFile(string path)
        {
            try
            {
                return Parse(File.ReadAllText(path));
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Reads the classifier from its source (or from the kept copy when buffering and not
        /// updating) and keeps its JSON in the settings; an update also saves the settings.
        /// </summary>
        private static ModelElementJson Load(Classifier classifier, bool update)
        {
            var settings = Settings.Default;
            string copy = classifier == Classifier.Material ? settings.SerializedClassifierMaterial
                : classifier == Classifier.Service ? settings.SerializedClassifierService
                : settings.SerializedClassifierBudget;
            try
            {
                string json = !update && settings.ClassifierBufferOnline && !string.IsNullOrEmpty(copy) ? copy : Download(classifier);
                var data = Parse(json);
                if (classifier == Classifier.Material) settings.SerializedClassifierMaterial = json;
                else if (classifier == Classifier.Service) settings.SerializedClassifierService = json;
                else settings.SerializedClassifierBudget = json;
                if (update)
                {
                    settings.Save();
                }
                return data;
            }
            catch (Exception ex)
            {
                ShowError(ex.Message);
                return null;
            }
        }

        private static string Download(Classifier classifier)
        {
            var settings = Settings.Default;
            if (settings.ClassifierSource == "Reserve Offline")
            {
                string path = classifier == Classifier.Material ? settings.ClassifierMaterialFilePath
                    : classifier == Classifier.Service ? settings.ClassifierServiceFilePath
                    : settings.ClassifierBudgetFilePath;
                if (string.IsNullOrEmpty(path))
                {
                    throw new InvalidOperationException(LanguageManager.GetMessageByLanguage("Файл класифікатора не вибрано.", "No classifier file is chosen."));
                }
                return File.ReadAllText(path);
            }

            string url;
            if (settings.ClassifierSource == "Online" && classifier != Classifier.Budget)
            {
                url = settings.ClassifierServerUrl.TrimEnd('/') + (classifier == Classifier.Material ? "/api/v1/material" : "/api/v1/service");
            }
            else
            {
                url = classifier == Classifier.Material ? settings.UrlClassifierServerMaterialFromGoogle
                    : classifier == Classifier.Service ? settings.UrlClassifierServerServiceFromGoogle
                    : settings.UrlClassifierServerBudgetFromGoogle;
                if (string.IsNullOrEmpty(url))
                {
                    throw new InvalidOperationException(LanguageManager.GetMessageByLanguage("Посилання на класифікатор не вказано.", "No classifier URL is set."));
                }
            }

            using (var request = new HttpRequestMessage(HttpMethod.Get, url))
            {
                if (settings.ClassifierSource == "Online" && !string.IsNullOrEmpty(settings.AuthToken))
                {
                    request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", settings.AuthToken);
                }
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
        }

        /// <summary>
        /// A classifier JSON is {"data": [...]}; anything else is refused.
        /// </summary>
        private static ModelElementJson Parse(string json)
        {
            var data = JsonConvert.DeserializeObject<ModelElementJson>(json);
            if (data?.data == null)
            {
                throw new JsonException(LanguageManager.GetMessageByLanguage("Дані класифікатора не прочитано.", "The classifier data could not be read."));
            }
            return data;
        }

        private static void ShowError(string message)
        {
            TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка класифікатора", "Classifier error"), message);
        }
    }
}
