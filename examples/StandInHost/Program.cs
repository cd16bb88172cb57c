// Does the host's part, and no more, on the host's stand-in from stubs/: builds a part, loads the
// add-in, activates the part and shows the task pane's window in a plain form until it is closed.
using System;
using System.Windows.Forms;
using PartReviewer;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace StandInHost
{
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            var app = new SldWorksStandIn();
            var part = app.NewDocument(swDocumentTypes_e.swDocPART);
            part.AddFeature("Sketch1", "ProfileFeature", false);
            part.AddFeature("Boss-Extrude1", "Extrusion", true).AddComment("Base plate, 10 mm thick.");
            part.AddFeature("Sketch2", "ProfileFeature", false);
            part.AddFeature("Fillet1", "Fillet", true);

            var addin = new SwAddin();
            addin.ConnectToSW(app, 0);
            app.Activate(part);

            var pane = Control.FromHandle(new IntPtr(app.TaskpaneView.WindowHandle));
            pane.Dock = DockStyle.Fill;
            var form = new Form { Text = "Part Reviewer", Width = 320, Height = 480 };
            form.Controls.Add(pane);
            Application.Run(form);

            addin.DisconnectFromSW();
        }
    }
}
