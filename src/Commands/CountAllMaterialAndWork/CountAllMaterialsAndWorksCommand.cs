/*
 * Runs a Revit command that makes sure the user has an auth token, checks that the project has the
 * work-code parameter and classified elements, and fetches the work and material classifiers. It
 * then merges them into report rows and shows those rows in a modeless window owned by Revit's
 * main window. Login goes through a prompt that can open the settings panel. The saved token is
 * read again after that panel closes, so a login made there counts in the same run. Each failed
 * check shows a message or returns Failed or Cancelled before any window is created.
 */
using System;
using System.Diagnostics;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Commands.CountAllMaterialAndWork.Model;
using BrataVan.Commands.CountAllMaterialAndWork.Views;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Commands.UserAccountControl.View;
using BrataVan.Filters;
using BrataVan.Models;
using BrataVan.Services.Classifier;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.CountAllMaterialAndWork
{
    /// <summary>
    /// Manual transaction mode means Revit opens no transaction for this command, and the command
    /// itself only reads the model.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    class CountAllMaterialsAndWorksCommand : IExternalCommand
    {
        [Obsolete]
        public Result Execute(
            ExternalCommandData commandData,
            ref string message,
            ElementSet elements)
        {
            // Stored first because the view reads RevitManager.Document and
            // RevitManager.UIDocument, and since the window is modeless that happens after Execute
            // has returned.
            RevitManager.CommandData = commandData;

            if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
            {
                var infoDialog = new Utils.UI.BH_InfoDialog
                {
                    Title = LanguageManager.GetMessageByLanguage("УВАГА! Класифікатор недоступний, необхідна авторизація!", "WARNING! The classifier is not accessible to unauthorized users!"),
                    textBox = { Text = LanguageManager.GetMessageByLanguage("Бажаєте відкрити панель налаштувань і увійти в обліковий запис або зареєструватися?", "Would you like to open the settings panel and log in to your account or register?") }

                };
                infoDialog.ShowDialog();
                // If the user declines, execution falls through to the next check, which skips all
                // work while the token is still empty, and the command ends with Succeeded.
                if (infoDialog.ContinueClicked)
                {
                    // Відкриваємо вікно авторизації
                    var settingsWindow = new SettingsPanel();
                    settingsWindow.ShowDialog();

                    // Перевіряємо чи користувач пройшов авторизацію
                    if (string.IsNullOrEmpty(Properties.Settings.Default.AuthToken))
                    {
                        string title = LanguageManager.GetMessageByLanguage("Вхід не виконано!", "Login failed.");
                        string text = LanguageManager.GetMessageByLanguage("Вибачте, токен не активний. Програма буде закрита.", "Sorry, the token is not active. The program will be closed.");
                        TaskDialog.Show(title, text);
                        return Result.Cancelled;  // Завершуємо роботу плагіну, якщо авторизація не вдалася
                    }
                }
            }

            // This is a separate check rather than an else, so a token saved during the settings
            // dialog above is picked up here.
            if (!string.IsNullOrWhiteSpace(Properties.Settings.Default.AuthToken))
            {
                // перевірка токену
                var classifierServer = new ClassifierServer();
                classifierServer?.IsTokenValid();

                #region Перевірка параметрів в проекті та наявності елементів в моделі

                //перевірка параметрів
                if (!GetCpvCode.IsParameterExistsInProject(StaticProjectParameters.cpvWorkCodeGUID))
                {
                    string text = LanguageManager.GetMessageByLanguage("Перевірте наявність параметрів в проекті", "Check for parameters n the project");
                    TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка", "Error"), text);
                    return Result.Failed;
                }

                // Отримуємо елементи спочатку для робіт
                var classifiedElements = FilterMulticategory.GetElementsFromMulticategories(StaticProjectParameters.cpvWorkCodeGUID);

                //Відміна комманди якщо в моделі немає елементів з класифікацією
                if (classifiedElements == null || classifiedElements.Count == 0)
                {
                    string title = LanguageManager.GetMessageByLanguage("Помилка з даними", "Data error");
                    string text = LanguageManager.GetMessageByLanguage("Щоб виконати дану команду, елементи в моделі повинні бути класифіковані.", "To run this command, the elements in the model must be classified.");
                    TaskDialog.Show(title, text);
                    return Result.Failed;
                }

                var dataService = new ClassifierDataService();

                // Cервер для роботи
                ModelElementJson dataServices = dataService.GetClassifierService();
                // A null classifier from either fetch ends the command as Failed, and no message
                // is shown at this level.
                if (dataServices == null)
                    return Result.Failed;

                // Cервер для матеріалів
                ModelElementJson dataMaterials = new ClassifierDataService().GetClassifierMaterial();
                if (dataMaterials == null)
                    return Result.Failed;

                #endregion
                // Work rows are built first from the classified elements using both classifiers.
                // They are then passed, with the materials classifier, into a second step that
                // yields the ModelWorkAndMaterial list the view displays.
                var allElements = ElementWorkAndMaterials.GetAllElements(ElementUtilsService.GetAllElements(classifiedElements, dataServices, dataMaterials),dataMaterials);

                // Отримуємо поточний процес
                using var proc = Process.GetCurrentProcess();

                CountAllMaterialAndWorkView countAllMateralAndWorkView = new CountAllMaterialAndWorkView(allElements);
                // The owner is set from Revit's main window handle so the WPF window stays above
                // Revit. Show, not ShowDialog, lets Execute return Succeeded while the window
                // remains open.
                WindowInteropHelper helper = new WindowInteropHelper(countAllMateralAndWorkView);
                helper.Owner = proc.MainWindowHandle;
                countAllMateralAndWorkView.Show();
            }

            return Result.Succeeded;
        }

    }
}
