// Stand-in for the CAD host: a small in-memory host behind the interop interfaces. It keeps an
// application with preferences and documents, a part's ordered feature tree with its rollback bar,
// freeze bar, comments and bodies, and a task pane view. The plain public methods that are not on
// the interfaces do the host's part for the tests and the example.
using System.Collections.Generic;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorksStandIn : SldWorks
    {
        private readonly Dictionary<int, int> _preferences = new Dictionary<int, int>();
        private readonly List<ModelDocStandIn> _documents = new List<ModelDocStandIn>();

        public object ActiveDoc { get; private set; }
        public TaskpaneViewStandIn TaskpaneView { get; private set; }

        public event DSldWorksEvents_ActiveDocChangeNotifyEventHandler ActiveDocChangeNotify;
        public event DSldWorksEvents_CommandOpenPreNotifyEventHandler CommandOpenPreNotify;
        public event DSldWorksEvents_CommandCloseNotifyEventHandler CommandCloseNotify;
        public event DSldWorksEvents_InterfaceBrightnessThemeChangeNotifyEventHandler InterfaceBrightnessThemeChangeNotify;

        public int GetUserPreferenceIntegerValue(int UserPreferenceValue)
        {
            int value;
            _preferences.TryGetValue(UserPreferenceValue, out value);
            return value;
        }

        public void SetUserPreferenceIntegerValue(int UserPreferenceValue, int Value)
        {
            _preferences[UserPreferenceValue] = Value;
        }

        public TaskpaneView CreateTaskpaneView2(string Bitmap, string ToolTip)
        {
            TaskpaneView = new TaskpaneViewStandIn();
            return TaskpaneView;
        }

        /// <summary>
        /// Opens a new document; a part starts with its comments folder, three planes and the origin.
        /// </summary>
        public ModelDocStandIn NewDocument(swDocumentTypes_e type)
        {
            var doc = new ModelDocStandIn((int)type);
            _documents.Add(doc);
            return doc;
        }

        public void Activate(ModelDocStandIn doc)
        {
            ActiveDoc = doc;
            ActiveDocChangeNotify?.Invoke();
        }

        /// <summary>
        /// Closes a document: it is destroyed first, then the last other open document (or none) is
        /// activated.
        /// </summary>
        public void Close(ModelDocStandIn doc)
        {
            doc.Destroy();
            _documents.Remove(doc);
            Activate(_documents.Count > 0 ? _documents[_documents.Count - 1] : null);
        }

        public void RunCommand(int command, bool open)
        {
            if (open)
                CommandOpenPreNotify?.Invoke(command, 0);
            else
                CommandCloseNotify?.Invoke(command, 0);
        }

        public void ChangeTheme(int theme)
        {
            SetUserPreferenceIntegerValue((int)swUserPreferenceIntegerValue_e.swSystemColorsBackground, theme);
            InterfaceBrightnessThemeChangeNotify?.Invoke();
        }
    }

    public class ModelDocStandIn : ModelDoc2, PartDoc, FeatureManager
    {
        private readonly int _type;
        private readonly Dictionary<int, string> _summaryInfo = new Dictionary<int, string>();
        internal readonly List<FeatureStandIn> Features = new List<FeatureStandIn>();
        internal readonly List<CommentStandIn> Comments = new List<CommentStandIn>();
        /// <summary>Features at this index and after are rolled back.</summary>
        internal int RollbackIndex;
        /// <summary>Features before this index are frozen.</summary>
        internal int FreezeIndex;

        public event DPartDocEvents_FeatureManagerTreeRebuildNotifyEventHandler FeatureManagerTreeRebuildNotify;
        public event DPartDocEvents_DestroyNotifyEventHandler DestroyNotify;
        public event DPartDocEvents_NewSelectionNotifyEventHandler NewSelectionNotify;

        internal ModelDocStandIn(int type)
        {
            _type = type;
            if (type != (int)swDocumentTypes_e.swDocPART) return;
            AddFeature("Comments", "CommentsFolder", false);
            AddFeature("Front Plane", "RefPlane", false);
            AddFeature("Top Plane", "RefPlane", false);
            AddFeature("Right Plane", "RefPlane", false);
            AddFeature("Origin", "OriginProfileFeature", false);
        }

        int ModelDoc2.GetType()
        {
            return _type;
        }

        public object FirstFeature()
        {
            return Features.Count > 0 ? Features[0] : null;
        }

        public FeatureManager FeatureManager
        {
            get { return this; }
        }

        public string get_SummaryInfo(int FieldId)
        {
            string value;
            return _summaryInfo.TryGetValue(FieldId, out value) ? value : "";
        }

        public void set_SummaryInfo(int FieldId, string Value)
        {
            _summaryInfo[FieldId] = Value;
        }

        /// <summary>
        /// Moves the rollback bar; a place above the freeze bar, or an unknown feature, is refused.
        /// </summary>
        public bool EditRollback(int Position, string FeatureName)
        {
            var index = Features.FindIndex(f => f.Name == FeatureName);
            switch ((swMoveRollbackBarTo_e)Position)
            {
                case swMoveRollbackBarTo_e.swMoveRollbackBarToEnd:
                    index = Features.Count;
                    break;
                case swMoveRollbackBarTo_e.swMoveRollbackBarToBeforeFeature:
                    break;
                case swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature:
                    if (index >= 0) index++;
                    break;
                default:
                    return false;
            }
            if (index < 0 || index < FreezeIndex) return false;
            RollbackIndex = index;
            FeatureManagerTreeRebuildNotify?.Invoke();
            return true;
        }

        /// <summary>
        /// Adds a feature at the end of the tree, with a body when asked; a bar at the end stays at
        /// the end.
        /// </summary>
        public FeatureStandIn AddFeature(string name, string typeName, bool withBody)
        {
            var feature = new FeatureStandIn(this, name, typeName, withBody ? new BodyStandIn() : null);
            if (RollbackIndex == Features.Count) RollbackIndex++;
            Features.Add(feature);
            return feature;
        }

        /// <summary>
        /// Moves the freeze bar to just after the named feature, taking the rollback bar with it
        /// where it stood above.
        /// </summary>
        public void FreezeThrough(string name)
        {
            FreezeIndex = Features.FindIndex(f => f.Name == name) + 1;
            if (RollbackIndex < FreezeIndex) RollbackIndex = FreezeIndex;
        }

        internal void Destroy()
        {
            DestroyNotify?.Invoke();
        }
    }

    public class FeatureStandIn : Feature, CommentFolder, Face2
    {
        private readonly ModelDocStandIn _doc;
        private readonly string _typeName;
        private readonly BodyStandIn _body;

        internal FeatureStandIn(ModelDocStandIn doc, string name, string typeName, BodyStandIn body)
        {
            _doc = doc;
            Name = name;
            _typeName = typeName;
            _body = body;
        }

        public string Name { get; set; }

        public string GetTypeName2()
        {
            return _typeName;
        }

        public bool IsRolledBack()
        {
            return _doc.Features.IndexOf(this) >= _doc.RollbackIndex;
        }

        public bool IsFrozen()
        {
            return _doc.Features.IndexOf(this) < _doc.FreezeIndex;
        }

        public object GetNextFeature()
        {
            var index = _doc.Features.IndexOf(this) + 1;
            return index < _doc.Features.Count ? _doc.Features[index] : null;
        }

        /// <summary>
        /// The comments folder is its own CommentFolder; other features have no specific object here.
        /// </summary>
        public object GetSpecificFeature2()
        {
            return _typeName == "CommentsFolder" ? this : null;
        }

        /// <summary>
        /// One face per body: the feature itself, whose GetBody gives the body.
        /// </summary>
        public object GetFaces()
        {
            return _body == null ? null : new object[] { this };
        }

        public object GetBody()
        {
            return _body;
        }

        public Comment AddComment(string Text)
        {
            var comment = new CommentStandIn(_doc, this, Text);
            _doc.Comments.Add(comment);
            return comment;
        }

        public object GetComments()
        {
            return _doc.Comments.Count > 0 ? _doc.Comments.ToArray() : null;
        }
    }

    public class CommentStandIn : Comment
    {
        private readonly ModelDocStandIn _doc;

        internal CommentStandIn(ModelDocStandIn doc, Feature owner, string text)
        {
            _doc = doc;
            FeatureOwner = owner;
            Text = text;
        }

        public string Text { get; set; }
        public Feature FeatureOwner { get; private set; }

        public bool Delete()
        {
            return _doc.Comments.Remove(this);
        }
    }

    public class BodyStandIn : Body2
    {
        public bool Visible { get; private set; } = true;

        public bool HideBody(bool Hide)
        {
            Visible = !Hide;
            return true;
        }
    }

    public class TaskpaneViewStandIn : TaskpaneView
    {
        public long WindowHandle { get; private set; }

        public event DTaskpaneViewEvents_TaskPaneDeactivateNotifyEventHandler TaskPaneDeactivateNotify;

        public bool DisplayWindowFromHandlex64(long Handle)
        {
            WindowHandle = Handle;
            return true;
        }

        public bool DeleteView()
        {
            return true;
        }

        public void Deactivate()
        {
            TaskPaneDeactivateNotify?.Invoke();
        }
    }
}
