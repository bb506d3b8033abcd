/*
 * Finds the level name for Revit elements. GetLevelNameFromElement chooses a rule by element kind:
 * walls prefer the base constraint, floors and RebarInSystem use LevelId, pipes and ducts use
 * their start level, rebar asks its host, and other elements use the base constraint or their
 * LevelId. Other helpers cover elements in linked documents and elements without a level. For
 * those, GetElementLocation gives a point, and its Z is compared against the levels from
 * GetSortedLevels. "Not found" results differ by method: null, "", "Level Not Found", or a fixed
 * Ukrainian text, so callers must know which helper they called.
 */
using System.Linq;
using BrataVan.Utils;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Structure;

namespace BrataVan.Services.Parameters
{
    public class GetLevel
    {
        /// <summary>
        /// Elements other than walls, floors, pipes, ducts and rebar fall to the generic block at
        /// the end. Lookups in the branches go through RevitManager.Document, so the element must
        /// belong to that document.
        /// </summary>
        public static string? GetLevelNameFromElement(Element element)
        {
            if (element is Wall)
            {
                Wall wall = element as Wall;
                Level level = RevitManager.Document.GetElement(wall.LevelId) as Level;
                // The wall's base-constraint level is read first; LevelId is used only when that
                // parameter has no valid level.
                Parameter levelParam = wall.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                if (levelParam != null && levelParam.HasValue)
                {
                    ElementId Id = levelParam.AsElementId();

                    if (Id != ElementId.InvalidElementId)
                    {
                        if (RevitManager.Document.GetElement(Id) is Level newElement)
                        {
                            return newElement.Name;
                        }
                    }
                }

                return level?.Name;
            }
            else if (element is Floor)
            {
                Floor? floor = element as Floor;
                // A floor's level comes only from LevelId; a missing level gives null.
                Level? level = RevitManager.Document.GetElement(floor?.LevelId) as Level;
                return level?.Name;
            }
            else if (element is Pipe || element is Duct || element is FlexDuct)
            {
                // The start level parameter is returned as its display text.
                return element.get_Parameter(BuiltInParameter.RBS_START_LEVEL_PARAM).AsValueString();
            }
            else if (element is Rebar)
            {
                    // A rebar has no level of its own, so its host's level is used. The host's
                    // LevelId comes first, and the host's LEVEL_PARAM overrides it when it points
                    // to a real level. The host's base constraint is tried only if both gave no
                    // name.
                    ElementId hostIdInRebar = (element as Rebar).GetHostId();
                    Element hostRebar = RevitManager.Document.GetElement(hostIdInRebar);
                    
                    ElementId levelId = hostRebar.LevelId;
                    string? levelRebarName = (RevitManager.Document.GetElement(levelId) as Level)?.Name;
                    
                    Parameter param = hostRebar.get_Parameter(BuiltInParameter.LEVEL_PARAM);
                    if (param != null && param.HasValue)
                    {
                        ElementId Id = param.AsElementId();

                        if (Id != ElementId.InvalidElementId)
                        {
                            if (RevitManager.Document.GetElement(Id) is Level newElement)
                            {
                                levelRebarName = newElement.Name;
                            }
                        }
                    }

                    if (levelRebarName == null)
                    {
                        Parameter? param2 = hostRebar.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                        if (param2 != null && param2.HasValue)
                        {
                            ElementId Id = param2.AsElementId();

                            if (Id != ElementId.InvalidElementId)
                            {
                                if (RevitManager.Document.GetElement(Id) is Level newElement)
                                {
                                    levelRebarName = newElement.Name;
                                }
                            }
                        }
                    }
                    
                    return levelRebarName;
            }
            else if (element is RebarInSystem)
            {
                // Bars in an area or path system take the host's LevelId only, with no parameter
                // fallbacks.
                ElementId hostId = (element as RebarInSystem).GetHostId();
                Element host = RevitManager.Document.GetElement(hostId);
                ElementId levelId = host.LevelId;

                return (RevitManager.Document.GetElement(levelId) as Level)?.Name;
            }

            // Проверяем параметры "Ограничение в основании" (BuiltInParameter.WALL_BASE_CONSTRAINT),
            // "Смещение от уровня" (BuiltInParameter.WALL_BASE_OFFSET) и "Уровень" для других типов элементов
            if (element is not null)
            {
                // Generic case: a writable base constraint with a value gives its display text.
                // Any other case gives the element's LevelId level through GetElementLevelName.
                Parameter? baseConstraintLevelParam = element.get_Parameter(BuiltInParameter.WALL_BASE_CONSTRAINT);
                Parameter? baseOffsetLevelParam = element.get_Parameter(BuiltInParameter.WALL_BASE_OFFSET);

                string levelStringResult = string.Empty;

                if (baseConstraintLevelParam != null && !baseConstraintLevelParam.IsReadOnly &&
                    baseConstraintLevelParam.HasValue)
                {
                    levelStringResult = baseConstraintLevelParam.AsValueString();
                } 
                else if (baseOffsetLevelParam != null && !baseOffsetLevelParam.IsReadOnly && baseOffsetLevelParam.HasValue)
                {
                    // A base offset is a length, not a level, so the element's own level is given.
                    levelStringResult = GetElementLevelName(element);
                } 
                else
                {
                    return GetElementLevelName(element);
                }

                return levelStringResult;
            }

            // Only a null element reaches here, because every non-null element returns in the
            // branches above.
            return "";
        }

        // Визначення рівня елемента для усіх елементів крім WALL та FLOOR
        public static string GetElementLevelName(Element element)
        {
            // The element's own Document is used, not RevitManager.Document, so this also works
            // for elements read from a linked file.
            Document doc = element.Document;

            if (element.LevelId != ElementId.InvalidElementId)
            {
                Level? level = doc.GetElement(element.LevelId) as Level;
                if (level != null)
                {
                    return level.Name;
                }
            }

            return "Level Not Found";
        }

        /// <summary>
        /// Levels are sorted by ascending elevation, which the elevation-based GetLevelName relies
        /// on. The query is deferred, so it runs again each time the result is enumerated, and the
        /// document must still be open then.
        /// </summary>
        public static IOrderedEnumerable<Level> GetSortedLevels(Document doc)
        {
            return new FilteredElementCollector(doc)
                .OfClass(typeof(Level))
                .Cast<Level>()
                .OrderBy(lev => lev.Elevation);
        }
        
        /// <summary>
        /// Returns "" both for a null element and for an element without a valid level; it never
        /// returns null.
        /// </summary>
        public static string? GetLevelName(Element? element, double? levelFromLocation)
        {
            if (element == null)
                return string.Empty;

            Document doc = element.Document;
            Level? level = null;

            // Спроба отримати рівень через LevelId
            ElementId levelId = element.LevelId;
            if (levelId != null && levelId != ElementId.InvalidElementId)
            {
                level = doc.GetElement(levelId) as Level;
            }

            return level?.Name ?? string.Empty;
        }
        
        // Получение уровня из связанного элемента (RevitLinkInstance)
        public static string GetLevelNameFromLinkedElement(RevitLinkInstance linkInstance, Element linkedElement)
        {
            // GetLinkDocument gives null when the link is not loaded, and in that case the fixed
            // Ukrainian "not defined" text is returned.
            Document linkedDoc = linkInstance.GetLinkDocument();
            
            if (linkedDoc != null)
            {
                ElementId levelId = linkedElement.LevelId;
                if (levelId != ElementId.InvalidElementId)
                {
                    Level level = linkedDoc.GetElement(levelId) as Level;
                    if (level != null)
                    {
                        return level.Name;
                    }
                }
            }

            return "Рівень не визначено";
        }

        /// <summary>
        /// An element with its own LevelId uses it. Otherwise the first level whose elevation is at
        /// or above z is chosen. With levels at 0, 3.0 and 6.0 and z = 4.0, the loop skips 0 and
        /// 3.0 and returns the 6.0 level; a z above every level gives null. z must be in Revit
        /// internal units, as Elevation is.
        /// </summary>
        public static string? GetLevelName(Element e, double z, IOrderedEnumerable<Level> levels)
        {
            Level level = null;

            ElementId levelId = e.LevelId;
            if (null == levelId || ElementId.InvalidElementId == levelId)
            {
                foreach (Level l in levels)
                {
                    double levelOfHeight = l.Elevation;

                    if (z == levelOfHeight || z <= l.Elevation)
                    {
                        level = l;
                        break;
                    }
                }
            }
            else
            {
                level = e.Document.GetElement(levelId) as Level;
            }

            if (level != null)
            {
                return level.Name;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// A point-based element gives its insertion point. A curve-based element gives the
        /// midpoint, because 0.5 on the normalized parameter is halfway along the curve. Other
        /// locations, or none, give null.
        /// </summary>
        public static XYZ? GetElementLocation(Element element)
        {
            Location location = element.Location;

            if (location is LocationPoint locationPoint)
            {
                return locationPoint.Point;
            }

            if (location is LocationCurve locationCurve)
            {
                return locationCurve.Curve.Evaluate(0.5, true); // Центральная точка кривой
            }

            return null; // Если локация имеет другой тип или отсутствует
        }
    }
}
