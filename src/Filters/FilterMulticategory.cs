using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BrataVan.Utils;

namespace BrataVan.Filters
{
    public static class FilterMulticategory
    {
        /// <summary>
        /// The active document's elements, of any category, that carry a value for the shared
        /// parameter, on the instance or else on its type. Element types themselves are left out.
        /// </summary>
        public static List<Element> GetElementsFromMulticategories(Guid parameterGuid)
        {
            var document = RevitManager.Document;
            return new FilteredElementCollector(document)
                .WhereElementIsNotElementType()
                .Where(element => HasValue(element.get_Parameter(parameterGuid)) ||
                                  HasValue(document.GetElement(element.GetTypeId())?.get_Parameter(parameterGuid)))
                .ToList();
        }

        private static bool HasValue(Parameter parameter)
        {
            return parameter != null && parameter.HasValue && !string.IsNullOrEmpty(parameter.AsString());
        }
    }
}
