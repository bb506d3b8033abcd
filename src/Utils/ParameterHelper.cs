using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BrataVan.Utils
{
    public static class ParameterHelper
    {
        /// <summary>
        /// The built-in parameter whose parameter on the element has the given name; INVALID when
        /// the name belongs to no built-in parameter of the element.
        /// </summary>
        public static BuiltInParameter FindBuiltInParameterByName(Element element, string parameterName)
        {
            foreach (BuiltInParameter builtInParameter in Enum.GetValues(typeof(BuiltInParameter)))
            {
                if (builtInParameter != BuiltInParameter.INVALID &&
                    element.get_Parameter(builtInParameter)?.Definition.Name == parameterName)
                {
                    return builtInParameter;
                }
            }

            return BuiltInParameter.INVALID;
        }

        /// <summary>
        /// The parameters of the element and of its type that hold a number.
        /// </summary>
        public static IEnumerable<Parameter> GetDoubleParameters(Element element)
        {
            var elementType = element.Document?.GetElement(element.GetTypeId());
            var parameters = element.GetOrderedParameters().AsEnumerable();
            if (elementType != null)
            {
                parameters = parameters.Concat(elementType.GetOrderedParameters());
            }

            return parameters.Where(p => p.StorageType == StorageType.Double);
        }
    }
}
