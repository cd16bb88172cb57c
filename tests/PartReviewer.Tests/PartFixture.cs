using System.Collections.Generic;
using PartReviewer;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace PartReviewer.Tests
{
    /// <summary>
    /// A manager on the host's stand-in with one active part: Sketch1, Boss-Extrude1 (body),
    /// Sketch2, Cut-Extrude1 (body, commented) and Fillet1 (body, commented) after the origin.
    /// Every event the manager raises is recorded.
    /// </summary>
    internal class PartFixture
    {
        public readonly SldWorksStandIn App = new SldWorksStandIn();
        public readonly ReviewManager Manager;
        public readonly ModelDocStandIn Part;
        public readonly List<string> Events = new List<string>();

        public PartFixture()
        {
            Manager = new ReviewManager(App);
            Manager.RollbackEvent += (s, activated, feat) => Events.Add("rollback " + activated + " " + (feat == null ? "" : feat.Name));
            Manager.DocumentChangedEvent += (s, newDocument, destroyed) => Events.Add("document " + newDocument + " " + destroyed);
            Manager.ThemeChangedEvent += (s, theme) => Events.Add("theme " + theme);
            Manager.CommandOpenedCloseEvent += (s, command, opened) => Events.Add("command " + command + " " + opened);
            Part = App.NewDocument(swDocumentTypes_e.swDocPART);
            Part.AddFeature("Sketch1", "ProfileFeature", false);
            Part.AddFeature("Boss-Extrude1", "Extrusion", true);
            Part.AddFeature("Sketch2", "ProfileFeature", false);
            Part.AddFeature("Cut-Extrude1", "Cut", true).AddComment("check the depth");
            Part.AddFeature("Fillet1", "Fillet", true).AddComment("radius 2");
            App.Activate(Part);
            Events.Clear();
        }

        /// <summary>
        /// The current feature's name, as the pane reads it.
        /// </summary>
        public string Current
        {
            get
            {
                string name;
                bool isComponent, frozen, isParentFeature;
                Manager.GetFeatureComment(out name, out isComponent, out frozen, out isParentFeature);
                return name;
            }
        }

        public string LastEvent
        {
            get { return Events.Count == 0 ? null : Events[Events.Count - 1]; }
        }
    }
}
