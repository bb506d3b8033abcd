/*
 * Runs two Revit external commands against an in-memory TestModel whose selection hands out queued
 * picks one at a time. When the queue runs empty, the test treats that as the user aborting a
 * pick, and the command is expected to report Result.Cancelled.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BrataVan.Commands.Testing;
using Xunit;

namespace BrataVan.Tests
{
    public class CommandsTests
    {
        [Fact]
        public void CopingCommandCutsTheSecondPickedBeamWithTheFirst()
        {
            var model = new TestModel();
            var cutter = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            var target = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            model.UIDocument.Selection.QueuedPicks.Enqueue(new Reference(cutter));
            model.UIDocument.Selection.QueuedPicks.Enqueue(new Reference(target));
            string message = null;

            // The first pick is the cutting beam and the second the one being cut, so only target
            // lists cutter among its copings.
            var result = new MoveElemnents().Execute(model.CommandData, ref message, new ElementSet());

            Assert.Equal(Result.Succeeded, result);
            Assert.Equal(new[] { cutter.Id }, target.GetCopingIds());
        }

        [Fact]
        public void CopingCommandIsCancelledWhenThePickIsAborted()
        {
            var model = new TestModel();
            var cutter = model.Add(new FamilyInstance(), BuiltInCategory.OST_StructuralFraming);
            model.UIDocument.Selection.QueuedPicks.Enqueue(new Reference(cutter));
            string message = null;

            // Only one pick is queued, so the second pick finds the queue empty.
            var result = new MoveElemnents().Execute(model.CommandData, ref message, new ElementSet());

            Assert.Equal(Result.Cancelled, result);
            // Nothing was coped, so the cutter has no coping ids either.
            Assert.Empty(cutter.GetCopingIds());
        }

        [Fact]
        public void PickCommandSucceedsOnPickedElementsAndIsCancelledOnEscape()
        {
            var model = new TestModel();
            var wall = model.Add(new Wall(), BuiltInCategory.OST_Walls);
            model.UIDocument.Selection.QueuedPicks.Enqueue(new Reference(wall));
            string message = null;

            Assert.Equal(Result.Succeeded, new MoveElementsCommand().Execute(model.CommandData, ref message, new ElementSet()));
            // The first run used up the only queued pick, so the second finds none and is
            // cancelled.
            Assert.Equal(Result.Cancelled, new MoveElementsCommand().Execute(model.CommandData, ref message, new ElementSet()));
        }
    }
}
