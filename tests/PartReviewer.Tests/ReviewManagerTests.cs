/*
 * Exercises the review manager against PartFixture's in-memory part, in which Sketch1,
 * Boss-Extrude1, Sketch2, Cut-Extrude1 and Fillet1 come in that order, Front Plane is the second
 * feature, and Cut-Extrude1 and Fillet1 carry comments. Moves are checked through f.Current and
 * through the last recorded event string. Stepping wraps at both ends, and the rolled-to-end state
 * takes the place of the last step. Each test builds its own fixture, so no state carries between
 * tests.
 */
using System.Diagnostics;
using System.Threading;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;
using Xunit;

namespace PartReviewer.Tests
{
    public class ReviewManagerTests
    {
        [Fact]
        public void MovesStepThroughFeaturesAndWrap()
        {
            var f = new PartFixture();

            f.Manager.JumpToStart(true);
            // With sketches hidden the first step is Boss-Extrude1, and the manager's move is
            // recorded with True.
            Assert.Equal("rollback True Boss-Extrude1", f.LastEvent);
            f.Manager.StepForward(false);
            Assert.Equal("Cut-Extrude1", f.Current);
            f.Manager.StepForward(false);
            Assert.Equal("Fillet1", f.Current);
            // A step forward from the last step, Fillet1, wraps to the first.
            f.Manager.StepForward(false);
            Assert.Equal("Boss-Extrude1", f.Current);

            // Stepping back from the first step wraps to the end rather than to a rolled-back
            // Fillet1, so the next step back lands on Cut-Extrude1.
            f.Manager.StepBack(false);
            Assert.True(f.Manager.IsRolledToEnd());
            f.Manager.StepBack(false);
            Assert.Equal("rollback True Cut-Extrude1", f.LastEvent);
            Assert.False(f.Manager.IsRolledToEnd());

            // With false the jump leaves Sketch1 current, the feature just before Boss-Extrude1.
            f.Manager.JumpToStart(false);
            Assert.Equal("Sketch1", f.Current);
            f.Manager.JumpToEnd();
            Assert.Equal("rollback True Fillet1", f.LastEvent);
        }

        [Fact]
        public void SketchesAreStepsOnlyWhileShown()
        {
            var f = new PartFixture();
            f.Manager.JumpToStart(true);

            // The argument lets this one step stop on Sketch2 although ShowSketches is off; a
            // plain step back returns to Boss-Extrude1.
            f.Manager.StepForward(true);
            Assert.Equal("Sketch2", f.Current);
            f.Manager.StepBack(false);
            Assert.Equal("Boss-Extrude1", f.Current);

            // Once ShowSketches is set, sketches are ordinary steps, so the first step becomes
            // Sketch1.
            f.Manager.ShowSketches = true;
            f.Manager.JumpToStart(true);
            Assert.Equal("Sketch1", f.Current);
            f.Manager.StepForward(false);
            Assert.Equal("Boss-Extrude1", f.Current);
        }

        [Fact]
        public void CommentedOnlyFilterSkipsUncommentedFeatures()
        {
            var f = new PartFixture();
            // Only Cut-Extrude1 and Fillet1 have comments, so they are the only steps and the walk
            // wraps between them.
            f.Manager.ShowCommentedFeaturesOnly = true;

            f.Manager.JumpToStart(true);
            Assert.Equal("Cut-Extrude1", f.Current);
            f.Manager.StepForward(false);
            Assert.Equal("Fillet1", f.Current);
            f.Manager.StepForward(false);
            Assert.Equal("Cut-Extrude1", f.Current);
            f.Manager.StepBack(false);
            Assert.True(f.Manager.IsRolledToEnd());
        }

        [Fact]
        public void OnlyTheLastFrozenFeatureIsAStep()
        {
            var f = new PartFixture();
            // The assertions show the earlier frozen features are skipped and Cut-Extrude1, the
            // last frozen one, becomes the first step, flagged frozen and parent.
            f.Part.FreezeThrough("Cut-Extrude1");

            f.Manager.JumpToStart(true);
            string name;
            bool isComponent, frozen, isParentFeature;
            f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature);
            Assert.Equal("Cut-Extrude1", name);
            Assert.True(frozen);
            Assert.True(isParentFeature);
            Assert.False(isComponent);

            // Stepping back wraps straight to the end, so no earlier frozen feature can be
            // reached.
            f.Manager.StepBack(false);
            Assert.True(f.Manager.IsRolledToEnd());
        }

        [Fact]
        public void FeatureCommentFlags()
        {
            var f = new PartFixture();
            f.Manager.JumpToEnd();
            string name;
            bool isComponent, frozen, isParentFeature;

            // At the end the current feature is Fillet1, an ordinary feature that sets none of the
            // three flags.
            var comment = f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature);
            Assert.Equal("radius 2", comment.Text);
            Assert.Equal(new[] { false, false, false }, new[] { isComponent, frozen, isParentFeature });
            Assert.True(f.Manager.IsLastFeature(name));
            Assert.False(f.Manager.IsLastFeature("Cut-Extrude1"));

            // Sketches shown: the bar before the first step leaves the origin current.
            f.Manager.ShowSketches = true;
            f.Manager.JumpToStart(false);
            // The name out-parameter is filled even when null is returned; the origin reports
            // isComponent.
            Assert.Null(f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature));
            Assert.Equal("Origin", name);
            Assert.True(isComponent);
            Assert.False(isParentFeature);

            // The optional last argument asks about the given feature instead of the current one.
            f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature,
                (Feature)((Feature)f.Part.FirstFeature()).GetNextFeature());
            Assert.Equal("Front Plane", name);
            Assert.True(isComponent);

            // With no active document the call returns null and an empty name.
            f.App.Activate(null);
            Assert.Null(f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature));
            Assert.Equal("", name);
            Assert.False(f.Manager.IsPartDoc());
        }

        [Fact]
        public void SetCommentAddsReplacesAndRenamesAndDeleteCommentRemoves()
        {
            var f = new PartFixture();
            f.Manager.JumpToStart(true);
            string name;
            bool isComponent, frozen, isParentFeature;

            // The arguments are current name, new name and text: the first call adds a comment,
            // the second replaces its text and renames the feature to Base, so later calls must
            // use Base.
            f.Manager.SetComment("Boss-Extrude1", "Boss-Extrude1", "first");
            Assert.Equal("first", f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature).Text);

            f.Manager.SetComment("Boss-Extrude1", "Base", "second");
            Assert.Equal("second", f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature).Text);
            Assert.Equal("Base", name);

            // Removing Base's comment leaves Fillet1's comment in place.
            f.Manager.DeleteComment("Base");
            Assert.Null(f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature));
            f.Manager.JumpToEnd();
            Assert.Equal("radius 2", f.Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature).Text);
        }

        [Fact]
        public void VisibilityFollowsTheCurrentFeaturesBody()
        {
            var f = new PartFixture();
            f.Manager.JumpToStart(true);

            Assert.True(f.Manager.GetFeatureVisibility());
            // Hiding applies to the body of the current feature; after the step to Cut-Extrude1
            // the reading is true again.
            f.Manager.SetFeatureVisibility(false);
            Assert.False(f.Manager.GetFeatureVisibility());
            f.Manager.StepForward(false);
            Assert.True(f.Manager.GetFeatureVisibility());
            f.Manager.StepBack(false);
            f.Manager.SetFeatureVisibility(true);
            Assert.True(f.Manager.GetFeatureVisibility());

            // A sketch has no body.
            f.Manager.StepForward(true);
            Assert.Equal("Sketch2", f.Current);
            Assert.True(f.Manager.GetFeatureVisibility());
        }

        [Fact]
        public void ActivationTellsNewPartsFromKnownOnes()
        {
            var f = new PartFixture();
            // Activating the drawing records no document entry and IsPartDoc turns false; the new
            // part's entry has first flag True, and returning to the fixture's part gives False.
            var drawing = f.App.NewDocument(swDocumentTypes_e.swDocDRAWING);
            var second = f.App.NewDocument(swDocumentTypes_e.swDocPART);

            f.App.Activate(drawing);
            Assert.False(f.Manager.IsPartDoc());
            f.App.Activate(second);
            f.App.Activate(f.Part);
            Assert.Equal(new[] { "document False False", "document True False", "document False False" }, f.Events);
            Assert.True(f.Manager.IsPartDoc());
        }

        [Fact]
        public void HostCommandsAndTheme()
        {
            var f = new PartFixture();

            // Opening and closing command 7 toggles AnyCommandRunningInSW; both notifications and
            // the theme change are recorded in order.
            f.App.RunCommand(7, true);
            Assert.True(f.Manager.AnyCommandRunningInSW());
            f.App.RunCommand(7, false);
            Assert.False(f.Manager.AnyCommandRunningInSW());
            f.App.ChangeTheme(2);
            Assert.Equal(new[] { "command 7 True", "command 7 False", "theme 2" }, f.Events);
            Assert.Equal(2, f.Manager.GetBackgroundTheme());
        }

        [Fact]
        public void ButtonSizeAndAuthorComeFromTheHost()
        {
            var f = new PartFixture();
            var sizes = new int[4];
            // Preference values 0, 1 and 2 give 20, 32 and 40, and 3 gives 20 as well.
            for (var preference = 0; preference < 4; preference++)
            {
                f.App.SetUserPreferenceIntegerValue((int)swUserPreferenceIntegerValue_e.swButtonSize, preference);
                sizes[preference] = f.Manager.GetButtonSize();
            }
            Assert.Equal(new[] { 20, 32, 40, 20 }, sizes);

            // The author comes from the active part's summary info; it is empty before it is set
            // and when no document is active.
            Assert.Equal("", f.Manager.GetAuthor());
            f.Part.set_SummaryInfo((int)swSummInfoField_e.swSumInfoAuthor, "A. Reviewer");
            Assert.Equal("A. Reviewer", f.Manager.GetAuthor());
            f.App.Activate(null);
            Assert.Equal("", f.Manager.GetAuthor());
        }

        [Fact]
        public void PlayRunsToTheEndAndPauseStopsIt()
        {
            var f = new PartFixture();

            // As the pane starts it: the first move is its own, with the part's events detached.
            f.Manager.DetachEvents();
            f.Manager.Play(100, true, false);
            f.Manager.AttachEvents();
            // Pausing right after the start leaves only the first move; the 300 ms sleep gives any
            // further move time to appear.
            f.Manager.Pause();
            Thread.Sleep(300);
            Assert.Equal(new[] { "rollback True Boss-Extrude1" }, f.Events);

            f.Manager.DetachEvents();
            // A second Play starts again at Boss-Extrude1 and advances to Fillet1; the loop waits
            // up to 5 s for the end, and the extra 100 ms shows that no wrapping move follows.
            f.Manager.Play(10, true, false);
            f.Manager.AttachEvents();
            var watch = Stopwatch.StartNew();
            while (!f.Manager.IsRolledToEnd() && watch.ElapsedMilliseconds < 5000) Thread.Sleep(10);
            Thread.Sleep(100);
            Assert.Equal(new[] { "rollback True Boss-Extrude1", "rollback True Boss-Extrude1",
                "rollback True Cut-Extrude1", "rollback True Fillet1" }, f.Events);
        }
    }
}
