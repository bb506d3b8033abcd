/*
 * Reads and writes a classification code string on Revit elements, where the code lives in a
 * shared parameter identified by a GUID, falling back to the built-in Uniformat code. The readers
 * look at the element's own parameter first, then at its type (the family symbol, the rebar bar
 * type, or the type of certain categories), and then at the type's Uniformat code. When nothing is
 * found they return the hint text "Add CPV code!" rather than null. The writer follows the same
 * order: instance, then the family symbol or rebar bar type, then Uniformat. Types are resolved
 * through the shared RevitManager.Document, so it must be the document that holds the element.
 */
using System;
using BrataVan.Utils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;

namespace BrataVan.Services.Parameters
{
    /// <summary>
    /// Stateless helpers; every member is static and relies only on the element passed in and
    /// RevitManager.Document.
    /// </summary>
    public class GetCpvCode
    {
        /// <summary>
        /// Searches for the code in this order: the instance GUID parameter, then for walls,
        /// floors, roofs, ceilings, columns, foundations and cable trays the type's GUID parameter
        /// and then its Uniformat code, then for family instances the symbol's GUID and Uniformat
        /// values, or for rebar its bar type's values. A null element returns "Element is null!"
        /// instead of throwing, so callers must compare against these strings rather than test for
        /// null.
        /// </summary>
        [Obsolete]
        public static string GetParameterValueTypeOrInstance(Element element, Guid cpvGuidParameters)
        {
            if (element == null)
            {
                return "Element is null!";
            }
            
            // Отримуємо значення параметра ХАРАКТЕРИСТИКА, тобто можливо він доданий Instance
            Parameter param = element.get_Parameter(cpvGuidParameters);
            // The storage-type check keeps AsString off numeric and ElementId parameters. A blank
            // or whitespace-only instance value counts as absent, so the search moves on to the
            // type.
            if (param != null && param.HasValue && param.StorageType == StorageType.String)
            {
                string value = param.AsString();
                if (!string.IsNullOrWhiteSpace(value))
                {
                    return value; // Повертаємо значення параметра Instance
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015)
            if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Walls ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Floors ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Roofs ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Ceilings ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTray ||
                element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_CableTrayFitting)
            {
                // These categories keep the code on their type, so the type element is fetched
                // from the RevitManager document. A missing type, or a null document, leaves the
                // chain without a result, and the FamilyInstance block below still runs.
                ElementId typeId = element.GetTypeId();
                
                if (typeId != null)
                {
                    Element elemType = RevitManager.Document?.GetElement(typeId);

                    if (elemType != null)
                    {
                        string typeClassificationCode = elemType.get_Parameter(cpvGuidParameters)?.AsString();
                        // This test is IsNullOrEmpty, so a whitespace-only type value is returned
                        // as found, while the instance check above skips such a value.
                        if (!String.IsNullOrEmpty(typeClassificationCode))
                        {
                            return typeClassificationCode; // Повертаємо значення параметра ClassificationCode
                        }
                        
                        // Если параметр ClassificationCode не найден у типа, проверяем код Uniformat у типа
                        
                        string uniformatCode = elemType.get_Parameter(BuiltInParameter.UNIFORMAT_CODE).AsString();
                        // The Uniformat code is the fallback. For example, a floor type with no
                        // GUID value but with an assembly code gives that assembly code.
                        if (!string.IsNullOrEmpty(uniformatCode))
                        {
                            return uniformatCode;
                        }
                    }
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015) у типу елемента
            else if (element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralColumns ||
                     element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_Columns ||
                     element.Category.Id.IntegerValue == (int)BuiltInCategory.OST_StructuralFoundation)
            {
                ElementType elementType = RevitManager.Document.GetElement(element.GetTypeId()) as ElementType;

                if (elementType != null)
                {
                    string cpvClassificationCode = elementType.get_Parameter(cpvGuidParameters)?.AsString();
                    if (!String.IsNullOrEmpty(cpvClassificationCode))
                    {
                        return cpvClassificationCode;
                    }
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015) у типу "Стіна"
            else if (element is Wall Wall && Wall.GetTypeId() != null)
            {
                ElementId WallTypeId = Wall.GetTypeId();
                WallType? WallType = RevitManager.Document?.GetElement(WallTypeId) as WallType;

                if (WallType != null)
                {
                    string typeClassificationCode = WallType.get_Parameter(cpvGuidParameters)?.AsString();
                    if (!String.IsNullOrEmpty(typeClassificationCode))
                    {
                        return typeClassificationCode;
                    }
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015) у типу "Floor"
            else if (element is Floor Floor && Floor.GetTypeId() != null)
            {
                ElementId FloorTypeId = Floor.GetTypeId();
                FloorType? FloorType = RevitManager.Document?.GetElement(FloorTypeId) as FloorType;

                if (FloorType != null)
                {
                    string typeClassificationCode = FloorType.get_Parameter(cpvGuidParameters)?.AsString();
                    if (!String.IsNullOrEmpty(typeClassificationCode))
                    {
                        return typeClassificationCode;
                    }
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015) у типу "Ceiling"
            else if (element is Ceiling Ceiling && Ceiling.GetTypeId() != null)
            {
                ElementId CeilingTypeId = Ceiling.GetTypeId();
                CeilingType? CeilingType = RevitManager.Document?.GetElement(CeilingTypeId) as CeilingType;

                if (CeilingType != null)
                {
                    string typeClassificationCode = CeilingType.get_Parameter(cpvGuidParameters)?.AsString();
                    if (!String.IsNullOrEmpty(typeClassificationCode))
                    {
                        return typeClassificationCode;
                    }
                }
            }

            // Получаем параметр "ClassificationCode" у типа (FamilySymbol), если типа не найден у елемента
            if (element is FamilyInstance instance && instance.Symbol != null)
            {
                // This is a separate if, not part of the chain above, so a column family instance
                // whose category type gave nothing is checked again through its symbol. Any other
                // family instance is checked for the first time here.
                FamilySymbol symbol = instance.Symbol;
                Parameter cpvParam = symbol.get_Parameter(cpvGuidParameters);

                // Проверяем, если параметр найден, доступен для чтения и его значение не пустое
                if (cpvParam != null && cpvParam.HasValue && cpvParam.StorageType == StorageType.String)
                {
                    string cpvValue = cpvParam.AsString();
                    if (!string.IsNullOrEmpty(cpvValue))
                    {
                        return cpvValue; // Повертаємо значення параметра ClassificationCode
                    }
                }

                // Если параметр "ClassificationCode" не найден у типа, проверяем код Uniformat у типа
                Parameter uniformatParam = symbol.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                if (uniformatParam != null && uniformatParam.HasValue && 
                    uniformatParam.StorageType == StorageType.String)
                {
                    string uniformatPValue = uniformatParam.AsString();
                    if (!string.IsNullOrEmpty(uniformatPValue))
                    {
                        return uniformatPValue; // Повертаємо значення параметра Uniformat
                    }
                }
            }
            
            // Отримуємо значення КЛАСИФІКАЦІЯ ПРОДУКЦІЇ (ДК 021:2015) у арматурні стержні
            else if (element is Rebar rebar && rebar.GetTypeId() != null)
            {
                        // Rebar is reached only when the element is not a FamilyInstance. Its
                        // RebarBarType holds the code, with the bar type's Uniformat code as the
                        // fallback.
                        ElementId RebarTypeId = rebar.GetTypeId();
                        RebarBarType? RebarType = RevitManager.Document?.GetElement(RebarTypeId) as RebarBarType;

                        if (RebarType != null)
                        {
                            string typeClassificationCode = RebarType.get_Parameter(cpvGuidParameters)?.AsString();
                            // An empty string on the rebar type falls through to Uniformat, as in
                            // the other branches.
                            if (!String.IsNullOrEmpty(typeClassificationCode))
                            {
                                return typeClassificationCode;
                            }

                            Parameter uniformatTypeParam = RebarType.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                            if (uniformatTypeParam != null && uniformatTypeParam.HasValue &&
                                uniformatTypeParam.StorageType == StorageType.String)
                            {
                                string uniformatTypeCode = uniformatTypeParam.AsString();
                                if (!string.IsNullOrEmpty(uniformatTypeCode))
                                {
                                    return uniformatTypeCode;
                                }
                            }
                        }
            }
            
            // The same hint string is returned by the other readers in this class when they find
            // nothing, so one comparison covers all of them.
            return "Add CPV code!"; // Повертаємо підказку, якщо параметр не знайдено
        }

        // Метод для назначения CPV кода
        public static void SetParameterValueTypeAndInstance(Element element, Guid cpvGuidParameters, string value)
        {
            // Пытаемся получить параметр у елемента по заданному GUID
            Parameter param = element.get_Parameter(cpvGuidParameters);

            // The value goes to the first writable string parameter found: the instance GUID
            // parameter, then for family instances the symbol's GUID parameter and then its
            // Uniformat code, or for rebar the bar type's GUID parameter and then its Uniformat
            // code. Writing to a type changes the value for every element of that type. Set needs
            // an open Revit transaction. If no writable target exists, nothing is written and
            // nothing is reported.
            if (param != null && !param.IsReadOnly && param.StorageType == StorageType.String)
            {
                param.Set(value);
                return; // Назначение в инстанс елемента, завершаем метод
            }

            // Если параметр не назначен, проверяем, является ли он типом (например, FamilySymbol)
            if (element is FamilyInstance instance)
            {
                FamilySymbol symbol = instance?.Symbol;
                var symbolInType = symbol?.get_Parameter(cpvGuidParameters);
                if (symbolInType != null && !symbolInType.IsReadOnly && symbolInType.StorageType == StorageType.String)
                {
                    symbolInType.Set(value);
                    return; // Назначение в тип, завершаем метод
                }

                // If the symbol has no writable GUID parameter, the code is stored as the
                // Uniformat code, which GetParameterValueTypeOrInstance reads back as its fallback
                // for family instances.
                var symbolInCodeOfUniformat = symbol?.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                if (symbolInCodeOfUniformat != null && !symbolInCodeOfUniformat.IsReadOnly &&
                    symbolInCodeOfUniformat.StorageType == StorageType.String)
                {
                    symbolInCodeOfUniformat.Set(value);
                    return; // Назначение в тип, завершаем метод
                }
            }

            // Назначаем параметр для арматуры
            else if (element is Rebar rebar)
            {
                ElementId RebarTypeId = rebar.GetTypeId();
                // The bar type is looked up in RevitManager.Document, so the rebar must belong to
                // that document for the type to be found.
                Autodesk.Revit.DB.Structure.RebarBarType RebarType = RevitManager.Document.GetElement(RebarTypeId) as Autodesk.Revit.DB.Structure.RebarBarType;


                var cpvCodeInRebar = RebarType?.get_Parameter(cpvGuidParameters);
                if (cpvCodeInRebar != null && !cpvCodeInRebar.IsReadOnly && cpvCodeInRebar.StorageType == StorageType.String)
                {
                    cpvCodeInRebar.Set(value);
                    return; // Назначение в тип, завершаем метод
                }

                // As with family symbols, the Uniformat code is the second target when the bar
                // type lacks a writable GUID parameter.
                var uniformatCodeInRebar = RebarType?.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                if (uniformatCodeInRebar != null && !uniformatCodeInRebar.IsReadOnly &&
                    uniformatCodeInRebar.StorageType == StorageType.String)
                {
                    uniformatCodeInRebar.Set(value);
                }
            }
        }

        /// <summary>
        /// A lighter reader. It checks the instance parameter with the given GUID, then only the
        /// family symbol's Uniformat code; the symbol's GUID parameter and the type of other
        /// element kinds are not checked. The text must parse as a GUID, because new Guid throws on
        /// malformed or null input.
        /// </summary>
        public static string GetParameterValueGuidOrUniformatCode(
            Element element, string guidString)
        {
            Parameter param = element.get_Parameter(new Guid(guidString));
            
            if (param != null && param.HasValue && param.StorageType == StorageType.String)
            {
                string value = param.AsString();
                if (!string.IsNullOrEmpty(value))
                {
                    return value; // Повертаємо значення параметра ХАРАКТЕРИСТИКА Instance
                }
            }
            
            // Only family instances get the Uniformat fallback. Any other element without an
            // instance value gets the hint text.
            if (element is FamilyInstance instance)
            {
                FamilySymbol symbol = instance?.Symbol;
                
                // Получаем параметр Uniformat
                Parameter uniformatParam = symbol?.get_Parameter(BuiltInParameter.UNIFORMAT_CODE);
                // Проверяем, если параметр найден, доступен для чтения и его значение не пустое
                if (uniformatParam != null && uniformatParam.HasValue && 
                    uniformatParam.StorageType == StorageType.String)
                {
                    string uniformatValue = uniformatParam.AsString();
                    if (!string.IsNullOrEmpty(uniformatValue))
                    {
                        return uniformatValue; // Повертаємо значення параметра Uniformat
                    }
                }
            }
                        
            return "Add CPV code!";
        }
        
        /// <summary>
        /// Reads a parameter by its visible name rather than by GUID. LookupParameter returns the
        /// first match when several parameters share a name. A null name falls back to the
        /// attribute name below, and a missing parameter or an empty value gives "Add CPV code!".
        /// </summary>
        public static string GetParameterFromALLPLAN(Element element, string parameter)
        {
            if (parameter == null)
            {
                // The parameter is read by name; without one the material code attribute is read.
                parameter = "CPV.Material.Code(AllplanAttributes)";
            }
            
            string value = element.LookupParameter(parameter)?.AsString();
            return !string.IsNullOrEmpty(value) ? value : "Add CPV code!";
        }

        /// <summary>
        /// Scans every ParameterElement in the RevitManager document and returns true at the first
        /// SharedParameterElement whose GUID matches. Project parameters that are not shared never
        /// match. The cost grows with the number of parameter elements in the project.
        /// </summary>
        public static bool IsParameterExistsInProject(Guid parameterId)
        {
            var collector =
                new FilteredElementCollector(RevitManager.Document);

            foreach (var el in collector
                         .OfClass(typeof(ParameterElement))
                         .ToElements())
            {
                if (el is SharedParameterElement shared
                    && shared.GuidValue == parameterId)
                {
                    return true;
                }
            }
            
            return false;
        }
    }
}
