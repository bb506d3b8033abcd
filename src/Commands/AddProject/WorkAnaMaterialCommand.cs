using System;
using System.Linq;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Commands.AddProject.Models;
using BrataVan.Commands.AddProject.Views;
using BrataVan.Commands.CountAllWorks.Models;
using BrataVan.Filters;
using BrataVan.Models;
using BrataVan.Services.Parameters;
using BrataVan.Utils;
using BrataVan.Utils.UI;

namespace BrataVan.Commands.AddProject
{
    /// <summary>
    /// Opens the works-and-materials project window (External Tools), with the checks of the
    /// calculation command: token, work code parameter, classified elements, both classifiers.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class WorkAnaMaterialCommand : IExternalCommand
    {
        [Obsolete]
        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            RevitManager.CommandData = commandData;

            if (string.IsNullOrWhiteSpace(Properties.Settings.Default.AuthToken))
            {
                TaskDialog.Show(LanguageManager.GetMessageByLanguage("Вхід не виконано!", "Login failed."),
                    LanguageManager.GetMessageByLanguage("УВАГА! Класифікатор недоступний, необхідна авторизація!", "WARNING! The classifier is not accessible to unauthorized users!"));
                return Result.Cancelled;
            }

            if (!GetCpvCode.IsParameterExistsInProject(StaticProjectParameters.cpvWorkCodeGUID))
            {
                TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка", "Error"),
                    LanguageManager.GetMessageByLanguage("Перевірте наявність параметрів в проекті", "Check for parameters in the project"));
                return Result.Failed;
            }

            var classifiedElements = FilterMulticategory.GetElementsFromMulticategories(StaticProjectParameters.cpvWorkCodeGUID);
            if (classifiedElements == null || classifiedElements.Count == 0)
            {
                TaskDialog.Show(LanguageManager.GetMessageByLanguage("Помилка з даними", "Data error"),
                    LanguageManager.GetMessageByLanguage("Щоб виконати дану команду, елементи в моделі повинні бути класифіковані.", "To run this command, the elements in the model must be classified."));
                return Result.Failed;
            }

            ModelElementJson dataServices = new ClassifierDataService().GetClassifierService();
            ModelElementJson dataMaterials = new ClassifierDataService().GetClassifierMaterial();
            if (dataServices == null || dataMaterials == null)
                return Result.Failed;

            // Built as the window's own project upload builds them; works and materials are
            // looked up in one list, the services first.
            var rows = ElementWorkAnaMaterialModel.GetAllWorkAndMaterials(ElementUtilsService.GetAllElements(classifiedElements, dataServices, dataMaterials), new ModelElementJson { data = dataServices.data.Concat(dataMaterials.data).ToList() });
            new WorkAnaMaterialView(rows).ShowDialog();

            return Result.Succeeded;
        }
    }
}
