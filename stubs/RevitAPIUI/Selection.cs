// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the queue a test fills with the user's picks.

using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI.Selection
{
    public enum ObjectType { Element = 1 }

    public class Selection
    {
        private List<ElementId> selected = new List<ElementId>();

        /// <summary>The references the user will pick, in order. Empty means the user presses Esc.</summary>
        public Queue<Reference> QueuedPicks { get; } = new Queue<Reference>();

        public ICollection<ElementId> GetElementIds() => new List<ElementId>(selected);

        public void SetElementIds(ICollection<ElementId> elementIds) => selected = new List<ElementId>(elementIds);

        /// <summary>Takes the next queued reference; throws OperationCanceledException when none is queued.</summary>
        public Reference PickObject(ObjectType objectType, string statusPrompt)
        {
            if (QueuedPicks.Count == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            return QueuedPicks.Dequeue();
        }

        /// <summary>Takes all queued references; throws OperationCanceledException when none is queued.</summary>
        public IList<Reference> PickObjects(ObjectType objectType, string statusPrompt)
        {
            if (QueuedPicks.Count == 0)
                throw new Autodesk.Revit.Exceptions.OperationCanceledException();
            var picks = new List<Reference>(QueuedPicks);
            QueuedPicks.Clear();
            return picks;
        }
    }
}
