using SolidWorks.Interop.sldworks;

namespace PartReviewer
{
    /// <summary>
    /// Part Event Handler, for handles events for a given part.
    /// </summary>
    public partial class PartEventHandler
    {
        /// <summary>
        /// The same document seen as ModelDoc2; this is the reference handed to the review manager
        /// when the document is removed.
        /// </summary>
        private ModelDoc2 _modDoc;
        private PartDoc doc;
        private ReviewManager _rm;
        private bool _activated;
        private bool _attached;
        public PartEventHandler(ModelDoc2 modDoc, ReviewManager rm)
        {
            // The cast assumes the handler is only created for part documents; any other document
            // type makes it throw here.
            doc = (PartDoc)modDoc;
            _modDoc = modDoc;
            _rm = rm;
            AttachEventHandlers();
        }
        /// <summary>
        /// Event is generated after each feature has been changed (or added or deleted) in FeatureManager design tree.
        /// </summary>
        /// <returns>
        /// returns 0.
        /// </returns>
        private int doc_FeatureManagerTreeRebuildNotify()
        {
            _rm.RaiseRollbackEvent();
            return 0;
        }
        /// <summary>
        /// Event is generated when a SOLIDWORKS document is destroyed.
        /// </summary>
        /// <returns>
        /// returns 0.
        /// </returns>
        public int OnDestroy()
        {
            // The document is removed before the events are raised, so listeners see the state
            // without this part.
            _rm.RemoveDocument(_modDoc);
            _rm.RaiseRollbackEvent();
            _rm.RaiseDocumentChangedEvent(false, true);
            // Detaching comes last so the handler keeps listening until every notice above has
            // gone out.
            DetachEventHandlers();
            return 0;
        }
        /// <summary>
        ///  Event is generated when a new selection is made.
        /// </summary>
        /// <returns>
        /// returns 0.
        /// </returns>
        public int OnNewSelection()
        {
            return 0;
        }
        /// <summary>
        /// Hooks the part's tree rebuild, destroy and selection notifications, once.
        /// </summary>
        public void AttachEventHandlers()
        {
            if (_attached) return;
            doc.FeatureManagerTreeRebuildNotify += doc_FeatureManagerTreeRebuildNotify;
            doc.DestroyNotify += OnDestroy;
            doc.NewSelectionNotify += OnNewSelection;
            _attached = true;
        }
        /// <summary>
        /// Unhooks the notifications that AttachEventHandlers hooked.
        /// </summary>
        public void DetachEventHandlers()
        {
            if (!_attached) return;
            doc.FeatureManagerTreeRebuildNotify -= doc_FeatureManagerTreeRebuildNotify;
            doc.DestroyNotify -= OnDestroy;
            doc.NewSelectionNotify -= OnNewSelection;
            _attached = false;
        }
        /// <summary>
        /// checks if document is activated or deactivated.
        /// </summary>
        public bool Activated
        {
            get { return _activated; }
            set { _activated = value; }
        }
    }
}
