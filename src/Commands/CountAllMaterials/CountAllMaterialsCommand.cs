/*
 * Runs the material count command. It first makes sure a classifier auth token is present,
 * optionally letting the user log in through the settings panel. It then checks the project
 * parameter, collects elements that carry a material code, loads the material classifier and hands
 * the combined rows to a modeless window. Each failure point shows a dialog and returns early,
 * except a null classifier, which returns Failed silently. The window is owned by Revit's main
 * window and stays open after Execute returns.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using System.Collections.Generic;
using BrataVan.Services.Parameters;
using BrataVan.Filters;
using BrataVan.Models;
using BrataVan.Commands.CountAllMaterials.Views;
using BrataVan.Utils;
using BrataVan.Commands.CountAllMaterials.Models;
using System.Diagnostics;
using System.Windows.Interop;
using BrataVan.Utils.UI;
using BrataVan.Commands.UserAccountControl.View;
using Settings = BrataVan.Properties.Settings;

namespace BrataVan.Commands.CountAllMaterials
{
    [Autodesk.Revit.Attributes.Transaction(TransactionMode.Manual)]
    [Autodesk.Revit.Attributes.Regeneration(RegenerationOption.Manual)]
    internal class CountAllMaterialsCommand : IExternalCommand
    {
        [System.Obsolete]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Stored on RevitManager first, before any classifier or element call below.
            RevitManager.CommandData = commandData;

            // An empty token starts the login flow. If the user declines the dialog, nothing is
            // cancelled here; the check below simply skips all work, so the command ends with
            // Succeeded.
            if (string.IsNullOrEmpty(Settings.Default.AuthToken))
            {
                // Сообщение об отсутствии подключения к классификатору
                var msg = new BH_InfoDialog
                {
                    Title = LanguageManager.GetMessageByLanguage("УВАГА! Класифікатор недоступний, необхідна авторизація!",
                        "WARNING! The classifier is not accessible to unauthorized users!"),
                    textBox =
                    {
                        Text = LanguageManager.GetMessageByLanguage("Бажаєте відкрити панель налаштувань і увійти в обліковий запис або зареєструватися?",
                            "Would you like to open the settings panel and log in to your account or register?")
                    }
                };
                msg.ShowDialog();

                // Открытие окна авторизации
                if (msg.ContinueClicked)
                {
                    // Shown modally, so the token is read again only after the panel closes. If
                    // the token is set by then, execution falls through to the main block.
                    var authInWindow = new SettingsPanel();
                    authInWindow.ShowDialog();

                    // Валидация авторизации в классификаторе
                    if (string.IsNullOrEmpty(Settings.Default.AuthToken))
                    {
                        var title = LanguageManager.GetMessageByLanguage("Вхід не виконано!", "Login failed.");
                        var text = LanguageManager.GetMessageByLanguage("Вибачте, токен не активний. Програма буде закрита.",
                            "Sorry, the token is not active. The program will be closed.");
                        TaskDialog.Show(title, text);
                        return Result.Cancelled;
                    }
                }
            }

            // Если есть подключение к классификатору, производим действия
            if (!string.IsNullOrWhiteSpace(Settings.Default.AuthToken))
            {
                // Проверка на доступность параметра проекта для подсчета
                if (!GetCpvCode.IsParameterExistsInProject(StaticProjectParameters.cpvMaterialCodeGUID))
                {
                    // Reached when the material code parameter is missing from the project;
                    // returning Failed stops before any element is collected.
                    string text = LanguageManager.GetMessageByLanguage("Перевірте наявність параметрів в проекті", "Check for parameters in the project");
                    TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка", "Error"), text);
                    return Result.Failed;
                }

                // Сбор объектов с указанным кодом
                List<Element> elementsWithCode =
                    FilterMulticategory.GetElementsFromMulticategories(StaticProjectParameters.cpvMaterialCodeGUID);

                // Прерывание действий, если код не найден
                if (elementsWithCode == null || elementsWithCode.Count == 0)
                {
                    // Covers both a null list and an empty one, so the classifier is never
                    // requested for a model with no coded elements.
                    string title = LanguageManager.GetMessageByLanguage("Помилка з даними", "Data error");
                    string text = LanguageManager.GetMessageByLanguage("Щоб виконати дану команду, елементи в моделі повинні бути класифіковані.",
                        "To run this command, the elements in the model must be classified.");
                    TaskDialog.Show(title, text);
                    return Result.Failed;
                }

                // Получение классификатора материалов
                var classifier = new ClassifierDataService();
                var classifierMatireal = classifier.GetClassifierMaterial();

                // A null classifier ends the command with Failed and shows no dialog of its own.
                if (classifierMatireal == null)
                {
                    return Result.Failed;
                }

                // Создание списка объектов
                var result = ElementUtilsPruduct.GetAllElements(elementsWithCode, classifierMatireal);

                // Получение текущего процесса
                using Process currentProcess = Process.GetCurrentProcess();

                // Создание окна подсчета материалов
                CountAllMaterialsView countAllMaterialsWindow = new CountAllMaterialsView(result);

                // Закрепление окна в качестве дочернего и отображение
                WindowInteropHelper windowInteropHelper = new WindowInteropHelper(countAllMaterialsWindow);
                // Owning the WPF window by Revit's main window handle ties it to Revit. Show is
                // modeless, so Execute returns while the window is still open, and the disposed
                // Process object only supplied the handle.
                windowInteropHelper.Owner = currentProcess.MainWindowHandle;
                countAllMaterialsWindow.Show();
            }

            // Also returned when the token is whitespace only: the first check sees it as
            // non-empty, and the second skips the work.
            return Result.Succeeded;
        }
    }
}
