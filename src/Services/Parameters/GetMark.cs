/*
 * Reads an element's Mark as a string. Ceilings, floors, pipes, ducts, walls and family instances
 * read their own ALL_MODEL_MARK. Rebar and RebarInSystem take the mark of their host, and
 * DirectShape reads its IfcTag parameter. Missing values give an empty string, and other element
 * kinds also get an empty string.
 */
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace BrataVan.Services.Parameters
{
    public static class GetMark
    {
        /// <summary>
        /// Branches are tested in order, so only the first matching kind decides the result; an
        /// element of an unlisted kind returns "".
        /// </summary>
        public static string? GetElementMark(Element element)
        {
            string mark = string.Empty;

            if (element is Ceiling)
            {
                return GetBuiltInParameterValueAsString(element, BuiltInParameter.ALL_MODEL_MARK);
            }
            else if (element is Floor)
            {
                return GetBuiltInParameterValueAsString(element, BuiltInParameter.ALL_MODEL_MARK);
            }
            else if (element is Pipe)
            {
                return GetBuiltInParameterValueAsString(element, BuiltInParameter.ALL_MODEL_MARK);
            }
            else if (element is Duct)
            {
                return GetBuiltInParameterValueAsString(element, BuiltInParameter.ALL_MODEL_MARK);
            }
            else if (element is Autodesk.Revit.DB.Structure.Rebar rebar)
            {
                // A bar has no mark of its own here, so every bar in the same host reports that
                // host's mark. An invalid host id leaves the result "".
                ElementId hostIdInRebar = rebar.GetHostId();
                if (hostIdInRebar != ElementId.InvalidElementId)
                {
                    // A deleted host gives no parameter, as in the RebarInSystem branch.
                    Parameter param = element.Document.GetElement(hostIdInRebar)?.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (param != null && param.HasValue)
                    {
                        mark = param.AsString();
                    }
                }
            } else if (element is Wall)
            {
                return GetBuiltInParameterValueAsString(element, BuiltInParameter.ALL_MODEL_MARK);  
            } 
            else if (element is RebarInSystem)
            {
                ElementId hostIdInRebar = (element as RebarInSystem).GetHostId();
                if (hostIdInRebar != ElementId.InvalidElementId)
                {
                    Parameter param = element.Document.GetElement(hostIdInRebar)?.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (param != null && param.HasValue)
                    {
                        mark = param.AsString();
                    }
                }
            } else if (element is FamilyInstance instence)
            {
                Parameter param = instence.get_Parameter(BuiltInParameter.ALL_MODEL_MARK);
                    if (param != null && param.HasValue)
                    {
                        mark = param.AsString();
                    }      
            } else if (element is DirectShape directShape)
            {
                // DirectShape reads the IfcTag parameter; a shape that lacks it gives "".
                return element.LookupParameter("IfcTag")?.AsString() ?? mark;
            }
            
            return mark;
        }

        /// <summary>
        /// Returns "" when the parameter is absent or has no value; otherwise it returns AsString,
        /// which gives null for a parameter that is not stored as text.
        /// </summary>
        public static string GetBuiltInParameterValueAsString(Element element, BuiltInParameter parameter)
        {
            string value = string.Empty;

            Parameter param = element.get_Parameter(parameter);
            
            if (param != null && param.HasValue)
            {
                value = param.AsString();
            }

            return value;
        }
    }
}
