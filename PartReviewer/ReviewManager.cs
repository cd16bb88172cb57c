using System.Collections.Generic;
using System.Timers;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace PartReviewer
{
    public delegate void RollbackEventHandler(object sender, bool activated, Feature swFeat);
    public delegate void DocumentChangedEventHandler(object sender, bool newDocument, bool destroyed);
    public delegate void TaskPaneEventHandler(object sender);
    public delegate void ThemeChangedEventHandler(object sender, int theme);
    public delegate void CommandOpenedCloseEventHandler(object sender, int commandId, bool opened);

    /// <summary>
    /// Review Manager: steps the active part's rollback bar through its features, reads and edits
    /// their comments, and passes the host's notifications on to the pane.
    /// </summary>
    public class ReviewManager
    {
        private readonly SldWorks _swApp;
        /// <summary>
        /// One handler per open part, so a part activated again is known.
        /// </summary>
        private readonly Dictionary<ModelDoc2, PartEventHandler> _parts = new Dictionary<ModelDoc2, PartEventHandler>();
        private readonly Timer _playTimer = new Timer();
        private bool _playShowSketch;
        private bool _commandRunning;

        public event RollbackEventHandler RollbackEvent;
        public event DocumentChangedEventHandler DocumentChangedEvent;
        public event TaskPaneEventHandler TaskPaneEvent;
        public event ThemeChangedEventHandler ThemeChangedEvent;
        public event CommandOpenedCloseEventHandler CommandOpenedCloseEvent;

        public ReviewManager(SldWorks swApp)
        {
            _swApp = swApp;
            _playTimer.Elapsed += PlayTimer_Elapsed;
            _swApp.ActiveDocChangeNotify += ActiveDocChangeNotify;
            _swApp.CommandOpenPreNotify += CommandOpenPreNotify;
            _swApp.CommandCloseNotify += CommandCloseNotify;
            _swApp.InterfaceBrightnessThemeChangeNotify += InterfaceBrightnessThemeChangeNotify;
        }

        /// <summary>
        /// Sketches are steps while this is set, as well as when a move asks for them.
        /// </summary>
        public bool ShowSketches { get; set; }

        /// <summary>
        /// Only features with a comment are steps while this is set.
        /// </summary>
        public bool ShowCommentedFeaturesOnly { get; set; }

        /// <summary>
        /// Unhooks the host's notifications, the open parts' included, and stops playing; called
        /// when the add-in disconnects.
        /// </summary>
        public void DetachHostEvents()
        {
            Pause();
            foreach (var handler in _parts.Values)
                handler.DetachEventHandlers();
            _swApp.ActiveDocChangeNotify -= ActiveDocChangeNotify;
            _swApp.CommandOpenPreNotify -= CommandOpenPreNotify;
            _swApp.CommandCloseNotify -= CommandCloseNotify;
            _swApp.InterfaceBrightnessThemeChangeNotify -= InterfaceBrightnessThemeChangeNotify;
        }

        /// <summary>
        /// The bar goes just after the first step, or just before it.
        /// </summary>
        public void JumpToStart(bool toFirstFeature)
        {
            var doc = ActivePart();
            if (doc == null) return;
            var steps = GetSteps(GetTree(doc), ShowSketches);
            if (steps.Count == 0) return;
            MoveRollback(toFirstFeature
                ? swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature
                : swMoveRollbackBarTo_e.swMoveRollbackBarToBeforeFeature, steps[0].Name);
        }

        public void JumpToEnd()
        {
            MoveRollback(swMoveRollbackBarTo_e.swMoveRollbackBarToEnd, "");
        }

        /// <summary>
        /// The bar goes just after the next step; after the last step it goes back to the first.
        /// </summary>
        public void StepForward(bool showSketch)
        {
            var doc = ActivePart();
            if (doc == null) return;
            var next = NextStep(GetTree(doc), showSketch);
            if (next == null)
                JumpToStart(true);
            else
                MoveRollback(swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, next.Name);
        }

        /// <summary>
        /// The bar goes just after the step before the current feature; from the first step or
        /// above it, to the end.
        /// </summary>
        public void StepBack(bool showSketch)
        {
            var doc = ActivePart();
            if (doc == null) return;
            var tree = GetTree(doc);
            var current = CurrentIndex(tree);
            var previous = GetSteps(tree, showSketch || ShowSketches).FindLast(f => tree.IndexOf(f) < current);
            if (previous == null)
                JumpToEnd();
            else
                MoveRollback(swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, previous.Name);
        }

        /// <summary>
        /// Steps forward every interval milliseconds until the bar is at the end.
        /// </summary>
        public void Play(int interval, bool fromStart, bool showSketch)
        {
            if (fromStart) JumpToStart(true);
            _playShowSketch = showSketch;
            _playTimer.Interval = interval;
            _playTimer.Start();
        }

        public void Pause()
        {
            _playTimer.Stop();
        }

        private void PlayTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (_playTimer)
            {
                // A tick that was already waiting when Pause ran does nothing.
                if (!_playTimer.Enabled) return;
                var doc = ActivePart();
                var next = doc == null ? null : NextStep(GetTree(doc), _playShowSketch);
                DetachEvents();
                // Past the last step the bar goes to the end, where stepping forward would wrap.
                if (next == null)
                    JumpToEnd();
                else
                    MoveRollback(swMoveRollbackBarTo_e.swMoveRollbackBarToAfterFeature, next.Name);
                AttachEvents();
                if (IsRolledToEnd()) Pause();
            }
        }

        public Comment GetFeatureComment(out string featureName, out bool isComponent, out bool frozen,
            out bool isParentFeature)
        {
            return GetFeatureComment(out featureName, out isComponent, out frozen, out isParentFeature, null);
        }

        /// <summary>
        /// Reads the comment and flags of swFeat, or of the current feature when swFeat is null.
        /// isComponent: it stands at or above the origin, before every step; isParentFeature: it is
        /// the first step.
        /// </summary>
        public Comment GetFeatureComment(out string featureName, out bool isComponent, out bool frozen,
            out bool isParentFeature, Feature swFeat)
        {
            featureName = "";
            isComponent = false;
            frozen = false;
            isParentFeature = false;
            var doc = ActivePart();
            if (doc == null) return null;
            var tree = GetTree(doc);
            var feat = swFeat ?? CurrentFeature(tree);
            if (feat == null) return null;
            var steps = GetSteps(tree, ShowSketches);
            featureName = feat.Name;
            isComponent = tree.IndexOf(feat) <= OriginIndex(tree);
            frozen = feat.IsFrozen();
            isParentFeature = steps.Count > 0 && steps[0] == feat;
            return FindComment(GetComments(tree), feat);
        }

        public bool IsLastFeature(string name)
        {
            var doc = ActivePart();
            if (doc == null) return false;
            var tree = GetTree(doc);
            return tree.Count > 0 && tree[tree.Count - 1].Name == name;
        }

        public bool IsRolledToEnd()
        {
            var doc = ActivePart();
            return doc == null || GetTree(doc).TrueForAll(f => !f.IsRolledBack());
        }

        public bool IsPartDoc()
        {
            return ActivePart() != null;
        }

        public string GetAuthor()
        {
            var doc = _swApp.ActiveDoc as ModelDoc2;
            if (doc == null) return "";
            return doc.get_SummaryInfo((int)swSummInfoField_e.swSumInfoAuthor) ?? "";
        }

        /// <summary>
        /// Whether the current feature's body is shown; true when it has none.
        /// </summary>
        public bool GetFeatureVisibility()
        {
            var body = CurrentBody();
            return body == null || body.Visible;
        }

        public void SetFeatureVisibility(bool visible)
        {
            var body = CurrentBody();
            if (body != null) body.HideBody(!visible);
        }

        /// <summary>
        /// Sets the named feature's comment text, adding a comment where it has none, and renames
        /// the feature when the new name differs.
        /// </summary>
        public void SetComment(string featureName, string newFeatureName, string text)
        {
            List<Feature> tree;
            var feat = FindFeature(featureName, out tree);
            if (feat == null) return;
            var comment = FindComment(GetComments(tree), feat);
            if (comment != null)
                comment.Text = text;
            else
                feat.AddComment(text);
            if (newFeatureName != featureName) feat.Name = newFeatureName;
        }

        public void DeleteComment(string featureName)
        {
            List<Feature> tree;
            var feat = FindFeature(featureName, out tree);
            if (feat == null) return;
            var comment = FindComment(GetComments(tree), feat);
            if (comment != null) comment.Delete();
        }

        public int GetBackgroundTheme()
        {
            return _swApp.GetUserPreferenceIntegerValue((int)swUserPreferenceIntegerValue_e.swSystemColorsBackground);
        }

        /// <summary>
        /// The host's icon size as the button size in pixels that the pane expects.
        /// </summary>
        public int GetButtonSize()
        {
            switch (_swApp.GetUserPreferenceIntegerValue((int)swUserPreferenceIntegerValue_e.swButtonSize))
            {
                case 1: // medium
                    return 32;
                case 2: // large
                    return 40;
                default: // small
                    return 20;
            }
        }

        /// <summary>
        /// True while a host command is open.
        /// </summary>
        public bool AnyCommandRunningInSW()
        {
            return _commandRunning;
        }

        public void RemoveDocument(ModelDoc2 doc)
        {
            _parts.Remove(doc);
        }

        public void RaiseRollbackEvent()
        {
            var doc = ActivePart();
            RollbackEvent?.Invoke(this, false, doc == null ? null : CurrentFeature(GetTree(doc)));
        }

        public void RaiseDocumentChangedEvent(bool newDocument, bool destroyed)
        {
            DocumentChangedEvent?.Invoke(this, newDocument, destroyed);
        }

        public void RaiseTaskPaneEvent()
        {
            TaskPaneEvent?.Invoke(this);
        }

        /// <summary>
        /// Stops the active part's handler from passing on tree rebuilds while the bar is moved here.
        /// </summary>
        public void DetachEvents()
        {
            var handler = ActiveHandler();
            if (handler != null) handler.DetachEventHandlers();
        }

        public void AttachEvents()
        {
            var handler = ActiveHandler();
            if (handler != null) handler.AttachEventHandlers();
        }

        private int ActiveDocChangeNotify()
        {
            var doc = ActivePart();
            if (doc != null && !_parts.ContainsKey(doc))
            {
                _parts.Add(doc, new PartEventHandler(doc, this));
                RaiseDocumentChangedEvent(true, false);
            }
            else
            {
                RaiseDocumentChangedEvent(false, false);
            }
            return 0;
        }

        private int CommandOpenPreNotify(int Command, int UserCommand)
        {
            _commandRunning = true;
            CommandOpenedCloseEvent?.Invoke(this, Command, true);
            return 0;
        }

        private int CommandCloseNotify(int Command, int reason)
        {
            _commandRunning = false;
            CommandOpenedCloseEvent?.Invoke(this, Command, false);
            return 0;
        }

        private int InterfaceBrightnessThemeChangeNotify()
        {
            ThemeChangedEvent?.Invoke(this, GetBackgroundTheme());
            return 0;
        }

        private ModelDoc2 ActivePart()
        {
            var doc = _swApp.ActiveDoc as ModelDoc2;
            return doc != null && doc.GetType() == (int)swDocumentTypes_e.swDocPART ? doc : null;
        }

        private PartEventHandler ActiveHandler()
        {
            var doc = ActivePart();
            PartEventHandler handler = null;
            if (doc != null) _parts.TryGetValue(doc, out handler);
            return handler;
        }

        private void MoveRollback(swMoveRollbackBarTo_e position, string featureName)
        {
            var doc = ActivePart();
            if (doc == null) return;
            doc.FeatureManager.EditRollback((int)position, featureName);
            RollbackEvent?.Invoke(this, true, CurrentFeature(GetTree(doc)));
        }

        private static List<Feature> GetTree(ModelDoc2 doc)
        {
            var tree = new List<Feature>();
            for (var feat = (Feature)doc.FirstFeature(); feat != null; feat = (Feature)feat.GetNextFeature())
                tree.Add(feat);
            return tree;
        }

        /// <summary>
        /// The active part's feature of that name, with the tree it was found in.
        /// </summary>
        private Feature FindFeature(string featureName, out List<Feature> tree)
        {
            var doc = ActivePart();
            tree = doc == null ? new List<Feature>() : GetTree(doc);
            return tree.Find(f => f.Name == featureName);
        }

        private static int OriginIndex(List<Feature> tree)
        {
            return tree.FindIndex(f => f.GetTypeName2() == "OriginProfileFeature");
        }

        /// <summary>
        /// The last feature that is not rolled back.
        /// </summary>
        private static int CurrentIndex(List<Feature> tree)
        {
            return tree.FindLastIndex(f => !f.IsRolledBack());
        }

        private static Feature CurrentFeature(List<Feature> tree)
        {
            var index = CurrentIndex(tree);
            return index < 0 ? null : tree[index];
        }

        /// <summary>
        /// The features the bar stops after: those after the origin, less sketches unless shown,
        /// less uncommented ones while only commented ones are shown.
        /// </summary>
        private List<Feature> GetSteps(List<Feature> tree, bool showSketch)
        {
            var steps = new List<Feature>();
            var comments = GetComments(tree);
            for (var i = OriginIndex(tree) + 1; i < tree.Count; i++)
            {
                var type = tree[i].GetTypeName2();
                if (!showSketch && (type == "ProfileFeature" || type == "3DProfileFeature")) continue;
                if (ShowCommentedFeaturesOnly && FindComment(comments, tree[i]) == null) continue;
                // The bar cannot stand above the freeze bar, so of the frozen features only the
                // last is a step.
                if (tree[i].IsFrozen() && i + 1 < tree.Count && tree[i + 1].IsFrozen()) continue;
                steps.Add(tree[i]);
            }
            return steps;
        }

        private Feature NextStep(List<Feature> tree, bool showSketch)
        {
            var current = CurrentIndex(tree);
            return GetSteps(tree, showSketch || ShowSketches).Find(f => tree.IndexOf(f) > current);
        }

        private Body2 CurrentBody()
        {
            var doc = ActivePart();
            var feat = doc == null ? null : CurrentFeature(GetTree(doc));
            var faces = feat == null ? null : feat.GetFaces() as object[];
            if (faces == null || faces.Length == 0) return null;
            return ((Face2)faces[0]).GetBody() as Body2;
        }

        /// <summary>
        /// The comments in the tree's comments folder; null when there are none.
        /// </summary>
        private static object[] GetComments(List<Feature> tree)
        {
            var folder = tree.Find(f => f.GetTypeName2() == "CommentsFolder");
            return folder == null ? null : ((CommentFolder)folder.GetSpecificFeature2()).GetComments() as object[];
        }

        /// <summary>
        /// The comment of those whose owner is feat.
        /// </summary>
        private static Comment FindComment(object[] comments, Feature feat)
        {
            if (comments == null) return null;
            foreach (Comment comment in comments)
                if (comment.FeatureOwner == feat) return comment;
            return null;
        }
    }
}
