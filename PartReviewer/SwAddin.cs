using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using Microsoft.Win32;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swpublished;
using sldPartReviewerDisplay;

namespace PartReviewer
{
    /// <summary>
    /// The add-in the host loads: it creates the review manager and puts the review pane into a task
    /// pane view.
    /// </summary>
    [ComVisible(true)]
    [Guid("ea04a6e6-78bf-4a62-bc23-da41dcf2c8bd")]
    public class SwAddin : ISwAddin
    {
        private SldWorks _swApp;
        private ReviewManager _reviewManager;
        private TaskpaneView _taskpaneView;
        /// <summary>
        /// Kept so the window whose handle the task pane shows lives as long as the add-in.
        /// </summary>
        private Control _paneHost;

        public bool ConnectToSW(object ThisSW, int Cookie)
        {
            _swApp = (SldWorks)ThisSW;
            _reviewManager = new ReviewManager(_swApp);
            _taskpaneView = _swApp.CreateTaskpaneView2("", "Part Reviewer");
            _taskpaneView.TaskPaneDeactivateNotify += TaskPaneDeactivateNotify;
            ShowPane();
            return true;
        }

        /// <summary>
        /// Hosts the WPF pane in a Windows Forms window and hands its handle to the task pane view.
        /// </summary>
        private void ShowPane()
        {
            _paneHost = new ElementHost { Child = new ReviewControl(_reviewManager) };
            _taskpaneView.DisplayWindowFromHandlex64(_paneHost.Handle.ToInt64());
        }

        public bool DisconnectFromSW()
        {
            _reviewManager.DetachHostEvents();
            _taskpaneView.TaskPaneDeactivateNotify -= TaskPaneDeactivateNotify;
            _taskpaneView.DeleteView();
            return true;
        }

        private int TaskPaneDeactivateNotify()
        {
            _reviewManager.RaiseTaskPaneEvent();
            return 0;
        }

        [ComRegisterFunction]
        public static void RegisterFunction(Type t)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(AddInKey(t)))
            {
                key.SetValue(null, 1);
                key.SetValue("Description", "Steps through a part's features and reviews their comments");
                key.SetValue("Title", "Part Reviewer");
            }
        }

        [ComUnregisterFunction]
        public static void UnregisterFunction(Type t)
        {
            Registry.LocalMachine.DeleteSubKey(AddInKey(t), false);
        }

        private static string AddInKey(Type t)
        {
            return @"SOFTWARE\SolidWorks\AddIns\{" + t.GUID + "}";
        }
    }
}
