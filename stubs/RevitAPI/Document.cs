// Stand-in for Autodesk's Revit API (the host program). It holds only the types and members that
// BrataVan calls, written from those calls, plus the public constructors and setters that let a
// test build a small model.

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Document
    {
        private readonly List<Element> elements = new List<Element>();
        private readonly Dictionary<ElementId, Element> byId = new Dictionary<ElementId, Element>();
        private int nextId = 1000;

        public string PathName { get; set; } = "";
        public string Title { get; set; } = "";

        internal IEnumerable<Element> Elements => elements;

        /// <summary>Adds the element, giving it a new id if it has none, and sets its Document.</summary>
        public T AddElement<T>(T element) where T : Element
        {
            if (element.Id == null || element.Id == ElementId.InvalidElementId)
            {
                while (byId.ContainsKey(new ElementId(nextId)))
                    nextId++;
                element.Id = new ElementId(nextId++);
            }
            if (byId.ContainsKey(element.Id))
                throw new ArgumentException("An element with id " + element.Id + " is already in the document.");
            byId.Add(element.Id, element);
            elements.Add(element);
            element.Document = this;
            return element;
        }

        public Element GetElement(ElementId id)
        {
            if (id == null)
                throw new ArgumentNullException(nameof(id));
            return byId.TryGetValue(id, out Element element) ? element : null;
        }

        public Element GetElement(Reference reference)
        {
            if (reference == null)
                throw new ArgumentNullException(nameof(reference));
            return GetElement(reference.ElementId);
        }

        /// <summary>The stand-in keeps no file, so there is nothing to write.</summary>
        public void Save() { }
    }

    public class Reference
    {
        public Reference(Element element) : this(element.Id) { }
        public Reference(ElementId elementId) { ElementId = elementId; }
        public ElementId ElementId { get; }
    }

    public class ElementSet { }

    public class Transaction : IDisposable
    {
        private TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document, string name) { }

        public TransactionStatus Start() => status = TransactionStatus.Started;
        public TransactionStatus Commit() => status = TransactionStatus.Committed;
        public TransactionStatus RollBack() => status = TransactionStatus.RolledBack;

        /// <summary>A transaction still open when disposed is rolled back.</summary>
        public void Dispose()
        {
            if (status == TransactionStatus.Started)
                status = TransactionStatus.RolledBack;
        }
    }

    public class FilteredElementCollector : IEnumerable<Element>
    {
        private IEnumerable<Element> elements;

        public FilteredElementCollector(Document document)
        {
            if (document == null)
                throw new ArgumentNullException(nameof(document));
            elements = document.Elements.ToList();
        }

        public FilteredElementCollector OfClass(Type type)
        {
            elements = elements.Where(type.IsInstanceOfType);
            return this;
        }

        public FilteredElementCollector WhereElementIsNotElementType()
        {
            elements = elements.Where(e => !(e is ElementType));
            return this;
        }

        public IList<Element> ToElements() => elements.ToList();
        public IEnumerator<Element> GetEnumerator() => elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
