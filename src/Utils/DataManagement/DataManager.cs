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
        /// <summary>
        /// Evaluated once, when the type is first used, from the document active at that moment.
        /// Later document switches or saves do not change it.
        /// </summary>
        public static readonly string PATH = GetProjectFolderPath();
        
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

            // Replace is case-sensitive and swaps every ".rvt" occurrence in the path, not only
            // the extension.
            return documentPath.Replace(".rvt", ".json");
        }
    }
}
