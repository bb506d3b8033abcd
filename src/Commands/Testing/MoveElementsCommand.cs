/*
 * Lets the user pick one or more elements and maps the outcome to a Revit result: Succeeded after
 * the pick, Cancelled on Escape, or Failed with the exception text placed in message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;
using System.Collections.Generic;

namespace BrataVan.Commands.Testing
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class MoveElementsCommand : IExternalCommand
    {
        // Schritte des Plugins:
        // 1. Nutzer wählt Elemente aus

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Aktives Dokument und UIDocument abrufen
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;

            // Both cancel exception types are caught ahead of the general Exception handler; in
            // the reverse order the compiler would reject them as unreachable.
            try
            {
                // Benutzerinteraktion zur Auswahl der Elemente
                Selection selection = uiDoc.Selection;
                // PickObjects blocks until the user finishes the selection; pressing Escape throws
                // the Revit OperationCanceledException caught below.
                IList<Reference> selectedReferences = selection.PickObjects(ObjectType.Element, "Select elements to move");

                return Result.Succeeded;
            }
            catch (OperationCanceledException)
            {
                // Abbruch durch den Benutzer
                return Result.Cancelled;
            }
            catch (Autodesk.Revit.Exceptions.OperationCanceledException)
            {
                // Abbruch durch den Benutzer
                return Result.Cancelled;
            }
            catch (Exception ex)
            {
                // Fehlerbehandlung
                message = ex.Message;
                return Result.Failed;
            }
        }

    }
}
