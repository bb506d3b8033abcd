/*
 * Asks the user to pick two family instances, a cutter and then a target, and in one transaction
 * copes the target with the cutter via AddCoping. The transaction is committed only when AddCoping
 * reports success; otherwise it is rolled back and an error dialog is shown. Pressing Escape
 * during either pick yields Cancelled, and any other exception yields Failed with its text in
 * message.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using System;

namespace BrataVan.Commands.Testing
{
    /// <summary>
    /// With TransactionMode.Manual Revit opens no transaction for the command, so the model change
    /// below must run inside its own Transaction.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    internal class MoveElemnents : IExternalCommand
    {
        // Schritte des Plugins:
        // 1. Nutzer wählt zwei Balken aus

        public Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements)
        {
            // Aktives Dokument und UIDocument abrufen
            UIDocument uiDoc = commandData.Application.ActiveUIDocument;
            Document doc = uiDoc.Document;

            try
            {
                // Benutzerinteraktion zur Auswahl des Familien-Elements
                Selection selection = uiDoc.Selection;

                // Zuerst den Cutter-Balken auswählen
                Reference cutterRef = selection.PickObject(ObjectType.Element, "Select the first beam (cutter)");
                // The as cast gives null for elements that are not family instances, such as
                // walls; any family instance passes, whether or not it is a beam.
                FamilyInstance cutterBeam = doc.GetElement(cutterRef) as FamilyInstance;
                if (cutterBeam == null)
                {
                    TaskDialog.Show("Error", "The selected element is not a valid beam.");
                    return Result.Failed;
                }

                // Dann den Ziel-Balken auswählen
                Reference targetRef = selection.PickObject(ObjectType.Element, "Select the second beam (target)");
                FamilyInstance targetBeam = doc.GetElement(targetRef) as FamilyInstance;
                if (targetBeam == null)
                {
                    TaskDialog.Show("Error", "The selected element is not a valid beam.");
                    return Result.Failed;
                }

                // Transaktion starten
                using (Transaction trans = new Transaction(doc, "Add Coping"))
                {
                    trans.Start();

                    // Coping hinzufügen: Der Cutter-Balken schneidet in den Ziel-Balken
                    bool success = targetBeam.AddCoping(cutterBeam);

                    // On false the started transaction is rolled back before returning, so no
                    // partial change reaches the model.
                    if (!success)
                    {
                        TaskDialog.Show("Error", "Failed to add coping.");
                        trans.RollBack();
                        return Result.Failed;
                    }

                    trans.Commit();
                }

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
                // Revit shows message to the user when Failed is returned.
                return Result.Failed;
            }
        }

    }
}
