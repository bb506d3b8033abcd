/*
 * Runs a Revit external command that shows the classified elements of the open model in a window,
 * after making sure the user is logged in. When no auth token is stored, it offers the settings
 * panel and fails if that does not yield a token. It then requires the work-code shared parameter
 * to exist in the project. It collects every element that carries that parameter and loads the
 * service and material classifiers. Each step can stop with Cancelled, and the collected per-unit
 * item data is finally handed to a modeless view.
 */
using System;
using System.Diagnostics;
using System.Windows.Interop;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Commands.CountAllWorks.Views;
using BrataVan.Commands.UserAccountControl.View;
using BrataVan.Filters;
using BrataVan.Models;
using Settings = BrataVan.Properties.Settings;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.CountAllWorks;

/// <summary>
/// With manual transaction and regeneration modes, Revit opens no transaction around Execute and
/// does not regenerate for it.
/// </summary>
[Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
internal class CountAllWorksCommand : IExternalCommand
{
    [Obsolete]
    public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
    {
        // Stored before any other step, so any code reading the command data from RevitManager
        // during this run sees the current session.
        RevitManager.CommandData = commandData;

        if (string.IsNullOrEmpty(Settings.Default.AuthToken))
        {
            var option = new BH_InfoDialog
            {
                Title = LanguageManager.GetMessageByLanguage(
                    "УВАГА! Класифікатор недоступний, необхідна авторизація!",
                    "WARNING! The classifier is not accessible to unauthorized users!"),
                textBox = { Text = LanguageManager.GetMessageByLanguage(
                    "Бажаєте відкрити панель налаштувань і увійти в обліковий запис або зареєструватися?",
                    "Would you like to open the settings panel and log in to your account or register?") }
            };
            option.ShowDialog();
            // If the user closes the dialog without continuing, the token stays empty, the block
            // at the next check is skipped and the command ends with Succeeded without showing
            // anything.
            if (option.ContinueClicked)
            {
                var window = new SettingsPanel();
                window.ShowDialog();
                // The token is checked again after the settings window closes, since logging in
                // there is what fills it.
                if (string.IsNullOrEmpty(Settings.Default.AuthToken))
                {
                    var title = LanguageManager.GetMessageByLanguage("Вхід не виконано!", "Login failed.");
                    var mess = LanguageManager.GetMessageByLanguage("Вибачте, токен не активний. Програма буде закрита.",
                        "Sorry, the token is not active. The program will be closed.");
                    TaskDialog.Show(title, mess);
                    return Result.Failed;
                }
            }
        }
        
        // This check is stricter than the first one: a token made only of whitespace passes the
        // empty test above but not this one, and the command then returns Succeeded with no
        // window.
        if (!string.IsNullOrWhiteSpace(Settings.Default.AuthToken))
        {
            if (!GetCpvCode.IsParameterExistsInProject(StaticProjectParameters.cpvWorkCodeGUID))
            {
                var mess = LanguageManager.GetMessageByLanguage("Перевірте наявність параметрів в проекті",
                    "Check for parameters n the project");
                TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка", "Error"), mess);
                return Result.Cancelled;
            }

            // Отримуємо елементи всіх категорій, що мають параметр коду робіт
            var elementsFromMulticategories =
                FilterMulticategory.GetElementsFromMulticategories(
                    StaticProjectParameters.cpvWorkCodeGUID);
            if (elementsFromMulticategories == null || elementsFromMulticategories.Count == 0)
            {
                var title = LanguageManager.GetMessageByLanguage("Помилка з даними", "Data error");
                var mess = LanguageManager.GetMessageByLanguage(
                    "Щоб виконати дану команду, елементи в моделі повинні бути класифіковані.",
                    "To run this command, the elements in the model must be classified.");
                TaskDialog.Show(title, mess);
                return Result.Cancelled;
            }

            // A null classifier ends the command with Cancelled and no message of its own; the
            // material classifier below is handled the same way.
            var servicesClassifier = new ClassifierDataService().GetClassifierService();
            if (servicesClassifier is null)
            {
                return Result.Cancelled;
            }

            var materialsClassifier = new ClassifierDataService().GetClassifierMaterial();
            if (materialsClassifier is null)
            {
                return Result.Cancelled;
            }


            // Збираємо всі класифіковані елементи проекту 
            var dataPerUnitItems =
                ElementUtilsService.GetAllElements(elementsFromMulticategories, servicesClassifier,
                    materialsClassifier);

            // The process object is disposed when Execute returns, but the window was opened with
            // Show, so it stays open after the command ends. Setting the owner to Revit's main
            // window handle keeps the window tied to Revit.
            using var currentProc = Process.GetCurrentProcess();
            var itemsView = new ItemServicesView(dataPerUnitItems);
            new WindowInteropHelper(itemsView).Owner = currentProc.MainWindowHandle;
            itemsView.Show();
        }

        return Result.Succeeded;
    }
}
