/*
 * Turns Revit elements into priced rows for classified work. It reads each element's material-code
 * shared parameter, finds the matching classifier entry, and resolves the element's group, parent
 * group, level and created phase. A quantity is computed whose meaning depends on the element
 * type: cubic metres for walls and floors, and a weight for rebar and family instances. Cost is
 * that quantity times the rounded unit price. Group and level lookups go through
 * RevitManager.Document, so that document must be set before any of these methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Structure;
using BrataVan.Models;
using BrataVan.Utils;
using BrataVan.Utils.Convert;

namespace BrataVan.Commands.GoogleDataCenter.Models;

public static class ElementUtilsPlatforms
{
    /// <summary>
    /// Shared-parameter GUID for the material code, kept as a string and parsed into a Guid on
    /// every GetParameterValueByGUID call.
    /// </summary>
    public const string cpvMaterialCodeGUIDstr = "720ac80c-5f85-47d7-ada3-74de49537ecd";

    // Метод для отримання всіх елементів з Revit проєкту і перетворення їх в список ModelRevitElement
    // Основна функція для класифікації елементів
    public static List<ModelRevitElementWithGroups> GetAllElementsPlatforms(List<Element> elements,
        ModelElementJson classifier)
    {
        var result = new List<ModelRevitElementWithGroups>();
        foreach (var element in elements)
        {
            var materialCode = GetParameterValueByGUID(element, cpvMaterialCodeGUIDstr);
            // Elements without the parameter, or with it left empty, never reach the result list.
            if (materialCode == null) continue;
            // Шукаємо в усіх елементах класифікатора елемент який є даний елемент
            var classifierElement = classifier.data.FirstOrDefault(e => e.Code == materialCode);
            if (classifierElement == null) continue;

            var subgroup = GetNameGroupFirst(element);
            // Only one level is walked: the parent is the group that contains the element's own
            // group, never a higher ancestor.
            var group = GetParentGroup(subgroup);
            var levelName = GetLevelNameFromElement(element);
            var elementVolume = GetElementVolumePerUnit(element, classifier);
            // An entry with no price is priced at 0, as GetPrice does.
            var priceUnit = Math.Round(classifierElement.Price ?? 0, 2);
            // Example: a quantity of 3.5 and a classifier price of 12.3449 give a unit price of
            // 12.34 and a cost of 3.5 × 12.34 = 43.19.
            var elementCost = Math.Round(elementVolume * priceUnit, 2);
            var elementCategory = element.Category.ToString();
            var elementPhase = GetPhaseName(element, BuiltInParameter.PHASE_CREATED);
            // Missing groups fall back to fixed labels, and the description always comes from the
            // English field.
            result.Add(new ModelRevitElementWithGroups
            {
                Element = element,
                Id = element.Id.IntegerValue,
                Phase = elementPhase,
                PerentGroup = group?.Name ?? "Without Group",
                SubGroup = subgroup?.Name ?? "Without SubGroup",
                Unit = classifierElement.Unit,
                Code = classifierElement.Code,
                Description = classifierElement.DescriptionEN,
                Category = element.Category.Name, Name = element.Name,
                Level = levelName, VolumePerUnit = elementVolume, PricePerUnit = priceUnit, Cost = elementCost
            });
        }

        return result;
    }


    /// <summary>
    /// An ungrouped element has an invalid GroupId, so GetElement finds nothing and the cast yields
    /// null, which the caller turns into "Without SubGroup".
    /// </summary>
    public static Group GetNameGroupFirst(Element element)
    {
        // Отримуємо групу, якщо елемент є частиною групи
        return RevitManager.Document.GetElement(element.GroupId) as Group;
    }

    // Додаткова функція для отримання батьківської групи
    public static Group GetParentGroup(Group group)
    {
        // A top-level group has an invalid GroupId, so it has no parent and null is returned.
        if (group != null && group.GroupId != ElementId.InvalidElementId)
        {
            return RevitManager.Document.GetElement(group.GroupId) as Group;
        }

        return null;
    }

    // Метод для отримання значення параметру за допомогою GUID
    public static string GetParameterValueByGUID(Element element, string guidString)
    {
        // Guid's constructor throws FormatException on a malformed string, so only well-formed
        // GUID strings may be passed in.
        var parameterGuid = new Guid(guidString);
        var parameter = element.get_Parameter(parameterGuid);
        if (parameter != null && parameter.HasValue)
        {
            // Only the string form is read. The caller compares the result directly with
            // classifier codes.
            return parameter.AsString();
        }

        return null;
    }

    // Метод для отримання назви фази з параметру типу ElementId
    private static string GetPhaseName(Element element, BuiltInParameter parameter)
    {
        // Отримуємо параметр фази
        var createdPhaseParam = element.get_Parameter(parameter);
        // The created-phase parameter stores an ElementId of a Phase. Anything else, including an
        // id that resolves to no Phase, gives an empty string.
        if (createdPhaseParam != null && createdPhaseParam.StorageType == StorageType.ElementId)
        {
            var phaseId = createdPhaseParam.AsElementId();
            if (element.Document.GetElement(phaseId) is Phase phase)
            {
                return phase.Name;
            }
        }

        return string.Empty;
    }

    // Допоміжний метод для отримання назви рівня
    public static string GetLevelNameFromElement(Element element)
    {
        // Визначення рівня для стін
        if (element is Wall)
        {
            var wall = element as Wall;

            // Спроба отримати рівень через прямий доступ до LevelId
            var wallLevel = RevitManager.Document.GetElement(wall.LevelId) as Level;

            // Спроба отримати рівень через параметр (якщо LevelId неактуальний)
            var baseLevelParam = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
            // For walls, the base-constraint parameter is preferred. The level from LevelId is
            // only the fallback and may itself be null.
            if (baseLevelParam != null && baseLevelParam.HasValue)
            {
                var levelId = baseLevelParam.AsElementId();
                if (levelId != ElementId.InvalidElementId)
                {
                    if (RevitManager.Document.GetElement(levelId) is Level level)
                    {
                        return level.Name;
                    }
                }
            }

            return wallLevel?.Name; // Повертаємо рівень через LevelId
        }

        if (element is Floor)
        {
            // Floors use LevelId alone; an unresolved id gives null.
            return (RevitManager.Document.GetElement(element.LevelId) as Level)?.Name;
        }

        if (element is Rebar)
        {
            // A rebar's level is taken from its host element rather than from the bar itself.
            var hostWallId = (element as Rebar)?.GetHostId();
            var wall = RevitManager.Document.GetElement(hostWallId);
            var levelId = wall.LevelId;
            var result = (RevitManager.Document.GetElement(levelId) as Level)?.Name;

            //якщо в основи є параметр рівня, то беремо його
            var levelTestParam = wall.get_Parameter(BuiltInParameter.SCHEDULE_LEVEL_PARAM);
            // A schedule level on the host replaces the level found from LevelId whenever it
            // resolves to a Level.
            if (levelTestParam != null && levelTestParam.HasValue)
            {
                var levelId2 = levelTestParam.AsElementId();
                if (levelId2 != ElementId.InvalidElementId)
                {
                    var level2 = RevitManager.Document.GetElement(levelId2) as Level;
                    if (level2 != null)
                    {
                        result = level2.Name;
                    }
                }
            }

            // якщо не вдалося отримати рівень, пробуємо через параметр опорного рівня
            if (result == null)
            {
                // The reference-level parameter is consulted only when neither of the earlier
                // lookups produced a name.
                var levelParam = wall.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
                if (levelParam != null && levelParam.HasValue)
                {
                    var levelId2 = levelParam.AsElementId();
                    if (levelId2 != ElementId.InvalidElementId)
                    {
                        var level2 = RevitManager.Document.GetElement(levelId2) as Level;
                        if (level2 != null)
                        {
                            result = level2.Name;
                        }
                    }
                }
            }


            return result;
        }

        if (element is not null)
        {
            var levelName = string.Empty;

            // 1. Пріоритет: Параметр, який представляє основний рівень елемента
            var baseLevelParam = element.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM);
            // Steps 1 and 3 return the parameter's display string, while step 2 resolves the
            // element id to a Level. Each step returns only a non-empty name; otherwise the next
            // step is tried.
            if (baseLevelParam != null && baseLevelParam.HasValue)
            {
                levelName = baseLevelParam.AsValueString();
                if (!string.IsNullOrEmpty(levelName))
                {
                    return levelName;
                }
            }

            // 2. Параметр, який вказує на базовий рівень елемента
            var hostLevelParam = element.get_Parameter(BuiltInParameter.FAMILY_BASE_LEVEL_PARAM);
            if (hostLevelParam != null && hostLevelParam.HasValue && hostLevelParam.StorageType == StorageType.ElementId)
            {
                var levelId = hostLevelParam.AsElementId();
                if (RevitManager.Document.GetElement(levelId) is Level level)
                {
                    levelName = level.Name;
                    if (!string.IsNullOrEmpty(levelName))
                    {
                        return levelName;
                    }
                }
            }

            // 3. Параметр рівня для специфікацій
            var schedulingLevelParam = element.get_Parameter(BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM);
            if (schedulingLevelParam != null && schedulingLevelParam.HasValue)
            {
                levelName = schedulingLevelParam.AsValueString();
                if (!string.IsNullOrEmpty(levelName))
                {
                    return levelName;
                }
            }

            // 4. Параметр для розташування в групах – рівні можуть бути визначеними через групу
            var groupId = element.GroupId;
            // For a grouped element, only the group's level is tried after step 3. If that fails,
            // whatever the earlier steps left in levelName is returned, which can be empty or
            // null, and LevelId is never consulted.
            if (groupId != ElementId.InvalidElementId)
            {
                if (RevitManager.Document.GetElement(groupId) is Group groupElement)
                {
                    var levelIdInGroup = groupElement.LevelId;
                    if (levelIdInGroup != ElementId.InvalidElementId)
                    {
                        if (RevitManager.Document.GetElement(levelIdInGroup) is Level groupLevel)
                        {
                            levelName = groupLevel.Name;
                            return levelName;
                        }
                    }
                }
            }
            else
            {
                var lenLevelParam = element.get_Parameter(BuiltInParameter.INSTANCE_SCHEDULE_ONLY_LEVEL_PARAM);

                // Step 3 already returned any non-empty value of this parameter. When the
                // parameter is writable and has a value, its display string is used even if empty,
                // and the LevelId lookup is skipped.
                if (lenLevelParam != null && !lenLevelParam.IsReadOnly && lenLevelParam.HasValue)
                {
                    levelName = lenLevelParam.AsValueString(); // Читаем Name из параметра
                }
                else
                {
                    // 5. Рівень елемента за його LevelId, якщо інших не знайдено
                    if (RevitManager.Document.GetElement(element.LevelId) is Level levelElement)
                    {
                        levelName = levelElement.Name;
                    }
                }
            }

            return levelName;
        }

        // Reached only when the element is null.
        return "Level not defined.";
    }

    public static double GetElementVolumePerUnit(Element element, ModelElementJson classifier)
    {
        // Case order matters: RebarInSystem is matched before Rebar, and walls and floors before
        // the generic FamilyInstance case. The first matching case decides the unit of the
        // returned quantity.
        switch (element)
        {
            // стіни
            case Wall:
                // HOST_VOLUME_COMPUTED is in internal cubic feet and is converted to cubic metres
                // without rounding.
                return UnitTypeManager.ConvertToCubicMeters(element
                    .get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble());

            // плити
            case Floor:
                return UnitTypeManager.ConvertToCubicMeters(element
                    .get_Parameter(BuiltInParameter.HOST_VOLUME_COMPUTED).AsDouble());

            case RebarInSystem:
                return Math.Round(UnitTypeManager.ConvertToCubicMeters((element as RebarInSystem).Volume) * 7850, 2);
            case Rebar:
            {
                //арматура
                var rebarVolume = UnitTypeManager.ConvertToCubicMeters((element as Rebar).Volume);
                // The code is read again and must match a classifier entry. Without a match the
                // case breaks out and 0 is returned, so the element's cost becomes 0.
                var materialCodePlatform = GetParameterValueByGUID(element, cpvMaterialCodeGUIDstr);
                var targetElement =
                    classifier.data.FirstOrDefault(e => e.Code == materialCodePlatform);
                if (targetElement != null)
                {
                    var weightKgPerUnit = targetElement.WeightKgPerUnit;
                    return Math.Round(weightKgPerUnit * rebarVolume, 2);
                }

                break;
            }
            case FamilyInstance:
            {
                // Starts from the classifier's fixed per-element weight. It stays 0 when no entry
                // matches the element's code.
                double weight = 0;
                var materialCodePlatform = GetParameterValueByGUID(element, cpvMaterialCodeGUIDstr);
                var targetElement =
                    classifier.data.FirstOrDefault(e => e.Code == materialCodePlatform);
                if (targetElement != null)
                {
                    double weightInElement = targetElement.WeightElementT;
                    weight = targetElement.WeightElementT;

                    // якщо параметр є, обчислюємо вагу на основі нього
                    var lengthParam = element
                        .get_Parameter(BuiltInParameter.INSTANCE_LENGTH_PARAM)
                        ?.AsDouble();
                    // A positive instance length replaces the fixed weight. Example: an internal
                    // length of 10 feet is 3.048 m; at 2.5 per metre that gives round(7.62, 2) =
                    // 7.62.
                    if (lengthParam != null && lengthParam > 0)
                    {
                        // конвертуємо у метри
                        var element_ln = UnitUtils.ConvertFromInternalUnits(lengthParam.Value, UnitTypeId.Meters);
                        weightInElement = Math.Round(element_ln * targetElement.WeightKgPerUnit, 2);

                        weight = weightInElement;
                    }

                    // якщо значення нульове, обчислюємо вагу через об'єм
                    if (weightInElement == 0)
                    {
                        if (element is FamilyInstance instance)
                        {
                            var volumeM3 = UnitUtils.Convert(GetTotalVolume(instance), UnitTypeId.CubicFeet,
                                UnitTypeId.CubicMeters);
                            weightInElement =
                                Math.Round(targetElement.MaterialDensity * volumeM3, 2);
                            weight = weightInElement;
                            // A zero volume goes on to the BH_Length fallback below.
                            if (weightInElement != 0) return weight;
                        }
                    }

                    if (weightInElement == 0)
                    {
                        // беремо параметр довжини елемента BH_Length
                        var bhLengthParam = element.LookupParameter("BH_Length");
                        // LookupParameter matches by name, so whichever parameter named
                        // "BH_Length" Revit finds first is used. If the parameter is absent, the
                        // zero weight is returned.
                        if (bhLengthParam != null && bhLengthParam.HasValue)
                        {
                            var internalValue = bhLengthParam.AsDouble();

                            // конвертуємо у метри
                            var bhLength = UnitUtils.ConvertFromInternalUnits(internalValue, UnitTypeId.Meters);

                            // Weighed per metre, as the length above is.
                            weightInElement = Math.Round(targetElement.WeightKgPerUnit * bhLength, 2);
                            weight = weightInElement;
                            return weight;
                        }
                    }
                }

                // Returns the fixed or length-based weight when that was non-zero. It is 0 when
                // every route failed.
                return weight;
            }
        }

        // Elements of any other type get quantity 0, but the caller still lists them with a cost
        // of 0.
        return 0;
    }

    /// <summary>
    /// Sums solids found directly in the instance geometry and solids inside nested
    /// GeometryInstance objects, using default geometry options. The result is in Revit's internal
    /// cubic feet, which the caller converts.
    /// </summary>
    private static double GetTotalVolume(FamilyInstance instance)
    {
        double totalVolume = 0;

        try
        {
            // Get all solid geometries
            var solids = new List<Solid>();
            // A null geometry element makes the foreach throw, which the catch turns into 0, the
            // same as any other failure.
            foreach (var geomObject in instance.get_Geometry(new Options()))
            {
                // Making sure that we're considering only "pure" geometries
                if (geomObject is Solid solid)
                {
                    solids.Add(solid);
                }

                // Obtain solids from instances
                if (geomObject is GeometryInstance instanceGeom)
                {
                    foreach (var instObject in instanceGeom.GetInstanceGeometry())
                    {
                        if (instObject is Solid solid2)
                        {
                            solids.Add(solid2);
                        }
                    }
                }
            }

            // Summarize each volume of solids
            totalVolume = solids.Sum(s => s.Volume);
        }
        catch
        {
            totalVolume = 0;
        }

        return totalVolume;
    }

    /// <summary>
    /// Collects solids the same way as GetTotalVolume but keeps only the single largest one. It
    /// returns null when there are no solids or the geometry read throws.
    /// </summary>
    private static Solid GetBiggestSolid(FamilyInstance instance)
    {
        Solid mostVolumetricSolid = null;

        try
        {
            var solids = new List<Solid>();
            foreach (var geomObject in instance.get_Geometry(new Options()))
            {
                // Making sure that we're considering only "pure" geometries
                if (geomObject is Solid)
                {
                    solids.Add(geomObject as Solid);
                }

                // Obtain solids from instances
                if (geomObject is GeometryInstance instanceGeom)
                {
                    foreach (var instObject in instanceGeom.GetInstanceGeometry())
                    {
                        if (instObject is Solid)
                        {
                            solids.Add(instObject as Solid);
                        }
                    }
                }
            }

            // Getting the most volumetric solid
            mostVolumetricSolid = solids.OrderByDescending(s => s.Volume).FirstOrDefault();
        }
        catch
        {
            mostVolumetricSolid = null;
        }

        return mostVolumetricSolid;
    }
}
