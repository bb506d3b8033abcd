using Autodesk.Revit.DB;
using BrataVan.Commands.UserParameters.Models;
using BrataVan.Utils.UI;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace BrataVan.Utils.DataManagement
{
    /// <summary>
    /// Keeps the family parameters chosen by the user in a JSON file next to the saved project
    /// file.
    /// </summary>
    public class DataManager
    {
        private static string _documentPath;
        private static string _path;

        /// <summary>
        /// Worked out from the active document on first use, and again whenever the active
        /// document's path changes, so a project saved later or another project made active gets
        /// its own file.
        /// </summary>
        public static string PATH
        {
            get
            {
                string documentPath = RevitManager.Document.PathName ?? string.Empty;
                if (_documentPath != documentPath)
                {
                    _documentPath = documentPath;
                    _path = GetProjectFolderPath();
                }
                return _path;
            }
        }
        
        public static void SaveSelectedParameters(List<SelectedParameterForFamily> selectedParameters)
        {
            // An unsaved project gives a null path, and the selection is then silently not saved.
            if (string.IsNullOrEmpty(PATH))
            {
                return;
            }

            string json = JsonConvert.SerializeObject(selectedParameters);
            File.WriteAllText(PATH, json);
        }

        public static List<SelectedParameterForFamily> LoadSelectedParameters()
        {
            // File.Exists returns false for a null path, so an unsaved project loads an empty
            // list.
            if (!File.Exists(PATH))
            {
                return new List<SelectedParameterForFamily>();
            }

            string json = File.ReadAllText(PATH);
            // A file containing only "null" deserializes to null rather than an empty list.
            return JsonConvert.DeserializeObject<List<SelectedParameterForFamily>>(json);
        }

        public static string GetProjectFolderPath()
        {
            // Отримуємо шляхи активного документу
            string documentPath = RevitManager.Document.PathName;

            // Перевіряємо, чи не є шлях порожнім
            if (string.IsNullOrEmpty(documentPath))
            {
                string title = LanguageManager.GetMessageByLanguage("Помилка отримання місця збереження проекту", "Error getting project save location");
                MessageBox.Show(LanguageManager.GetMessageByLanguage("Для продовження керетного виконання команди необхідно зберегти проект.", "To continue executing the command, you must save the project."), title, MessageBoxButton.OK);
                return null;
            }

            // Only the extension is changed, whatever its case or kind (.rvt, .RVT, .rfa).
            return Path.ChangeExtension(documentPath, ".json");
        }
    }
}
