/*
 * Drives the fixture's host and checks the strings PartFixture records as part events reach the
 * manager, covering how detaching hides host rebuilds and how closing a part ends its events.
 */
using SolidWorks.Interop.swconst;
using Xunit;

namespace PartReviewer.Tests
{
    public class PartEventHandlerTests
    {
        [Fact]
        public void TreeRebuildRaisesRollbackNotActivatedUnlessDetached()
        {
            var f = new PartFixture();

            f.Part.EditRollback((int)swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, "Boss-Extrude1");
            // A rollback made by the host is recorded with False.
            Assert.Equal(new[] { "rollback False Boss-Extrude1" }, f.Events);

            // The pane moves between DetachEvents and AttachEvents and hears only the manager.
            f.Events.Clear();
            f.Manager.DetachEvents();
            // The jump made while detached is recorded with True and the end feature Fillet1.
            f.Manager.JumpToEnd();
            f.Manager.AttachEvents();
            Assert.Equal(new[] { "rollback True Fillet1" }, f.Events);
        }

        [Fact]
        public void ClosingThePartRemovesAndDetachesIt()
        {
            var f = new PartFixture();

            f.App.Close(f.Part);
            // Closing first rolls the bar to the end, then gives two document entries that differ
            // in their last flag.
            Assert.Equal(new[] { "rollback False Fillet1", "document False True", "document False False" }, f.Events);

            f.Events.Clear();
            f.Part.EditRollback((int)swMoveRollbackBarTo_e.swMoveRollbackBarToEnd, "");
            Assert.Empty(f.Events);

            // Forgotten, so it counts as new when it comes back.
            f.App.Activate(f.Part);
            Assert.Equal("document True False", f.LastEvent);
        }
    }
}
