using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using SolidWorks.Interop.sldworks;

namespace sldPartReviewerDisplay;

/// <summary>
///     Main user control that provides the Part Reviewer's task pane UI.
/// </summary>
public partial class ReviewControl : UserControl
{
    /// <summary>
    /// Lets Dispatcher.Invoke take the two-argument LoadComment overload as a typed delegate, so the
    /// feature passed in reaches the UI thread with the document flag.
    /// </summary>
    private delegate void LoadCommentHandler(bool newDocument, Feature TopLevelFeature);

    /// <summary>
    /// Registered without metadata, so these sizes read 0 until InitIconSize assigns them, and the
    /// XAML bindings see 0 until then.
    /// </summary>
    public static readonly DependencyProperty IconSizeProperty =
        DependencyProperty.Register("IconSize", typeof(int), typeof(ReviewControl));

    public static readonly DependencyProperty ButtonSizeProperty =
        DependencyProperty.Register("ButtonSize", typeof(int), typeof(ReviewControl));

    public static readonly DependencyProperty PixelXformProperty =
        DependencyProperty.Register("PixelXform", typeof(double), typeof(ReviewControl));

    public static readonly DependencyProperty SpacerSizeProperty =
        DependencyProperty.Register("SpacerSize", typeof(double), typeof(ReviewControl));

    public static readonly DependencyProperty EditButtonSizeProperty =
        DependencyProperty.Register("EditButtonSize", typeof(double), typeof(ReviewControl));

    private bool IsNewDoc = true;

    private readonly PartReviewer.ReviewManager _rvMgr;
    private ResourceStringsHelper _resString;
    /// <summary>
    /// Click handlers test these flags, not IsEnabled, so each flag must be kept in step with its
    /// button. A button whose flag is false ignores clicks even when it is enabled.
    /// </summary>
    private bool _EditFeatureEnabled;
    private bool _featureVisible = true;
    private bool _FirstFeatureEnabled;
    private bool _HideBodyEnabled;
    private bool _LastFeatureEnabled;
    private bool _PlayEnabled;
    private bool _ShowCommentsEnabled;
    private bool _ShowParentEnabled;
    private bool _ShowSketch2Enabled;
    private bool _StepBackEnabled;
    private bool _StepForwardEnabled;
    private Comment displayComment;
    private bool IsEditing;
    private bool IsPlaying;


    public ReviewControl(PartReviewer.ReviewManager rvMgr)
    {
        // Initialize connections to the add-in through the review manager object
        _rvMgr = rvMgr;
        _rvMgr.RollbackEvent += _rvMgr_RollbackEvent; // watch for tree changes
        _rvMgr.DocumentChangedEvent += _rvMgr_DocumentChangedEvent; // new doc opened in SW
        _rvMgr.TaskPaneEvent += _rvMgr_TaskPaneEvent; // task pane UI isn't active
        _rvMgr.ThemeChangedEvent += _rvMgr_ThemeChangedEvent; // user changed UI theme
        _rvMgr.CommandOpenedCloseEvent += _rvMgr_CommandOpenedClosedEvent; // SW transitions to PropertyManager page state
        InitializeComponent();
        InitTheme();
        // Must run before InitIconSize, which multiplies by PixelXform.
        InitPixelXform();
        InitIconSize();
        VisualStateManager.GoToState(this, "CommentView", false);
        // Created before the LoadComment call below, which reads resource strings through it.
        _resString = new ResourceStringsHelper(this);
        FirstFeature.ToolTip = _resString.GetResourceString(ResourceStrings.Start);
        LastFeature.ToolTip = _resString.GetResourceString(ResourceStrings.End);
        StepBack.ToolTip = _resString.GetResourceString(ResourceStrings.StepBack);
        StepForward.ToolTip = _resString.GetResourceString(ResourceStrings.StepForward);
        ShowSketch2.ToolTip = _resString.GetResourceString(ResourceStrings.ShowSketch);
        ShowComments.ToolTip = _resString.GetResourceString(ResourceStrings.ShowComments);
        btnCancel.Content = _resString.GetResourceString(ResourceStrings.EditCommentCancel);
        btnDelete.Content = _resString.GetResourceString(ResourceStrings.EditCommentDelete);
        btnSave.Content = _resString.GetResourceString(ResourceStrings.EditCommentSave);
        btnTimeStamp.Content = _resString.GetResourceString(ResourceStrings.EditCommentDate);
        EditFeature.ToolTip = _resString.GetResourceString(ResourceStrings.EditCommentToolTip);
        LoadComment(true);
    }

    /// <summary>
    ///     Bindable icon size
    /// </summary>
    public int IconSize
    {
        get => (int)GetValue(IconSizeProperty);
        set => SetValue(IconSizeProperty, value);
    }

    /// <summary>
    ///     Bindable button size
    /// </summary>
    public int ButtonSize
    {
        get => (int)GetValue(ButtonSizeProperty);
        set => SetValue(ButtonSizeProperty, value);
    }

    /// <summary>
    ///     Bindable pixel transform factor
    /// </summary>
    public double PixelXform
    {
        get => (double)GetValue(PixelXformProperty);
        set => SetValue(PixelXformProperty, value);
    }

    /// <summary>
    ///     Bindable Spacer Size (partially redundant with ButtonSize)
    /// </summary>
    public double SpacerSize
    {
        get => (double)GetValue(SpacerSizeProperty);
        set => SetValue(SpacerSizeProperty, value);
    }

    /// <summary>
    ///     Bindable size for buttons on the comment editor screen
    /// </summary>
    public double EditButtonSize
    {
        get => (double)GetValue(EditButtonSizeProperty);
        set => SetValue(EditButtonSizeProperty, value);
    }

    private void _rvMgr_ThemeChangedEvent(object sender, int theme)
    {
        ChangeTheme(theme);
    }

    /// <summary>
    ///     Change the background, foreground, and button color scheme.
    /// </summary>
    /// <param name="newTheme">Theme ID code from swUserBackgroundAppearance_e</param>
    private void ChangeTheme(int newTheme)
    {
        try
        {
            var themeDictionaryLocation = "/sldPartReviewerDisplay;component/Themes/Background_Light.xaml";

            // 1, 2 and 3 select Medium, Dark and MediumLight; any other value, including 0, gives
            // Light.
            switch (newTheme)
            {
                case 1:
                    themeDictionaryLocation = "/sldPartReviewerDisplay;component/Themes/Background_Medium.xaml";
                    break;
                case 2:
                    themeDictionaryLocation = "/sldPartReviewerDisplay;component/Themes/Background_Dark.xaml";
                    break;
                case 3:
                    themeDictionaryLocation = "/sldPartReviewerDisplay;component/Themes/Background_MediumLight.xaml";
                    break;
                default:
                    themeDictionaryLocation = "/sldPartReviewerDisplay;component/Themes/Background_Light.xaml";
                    break;
            }


            var DicTheme = new ResourceDictionaryTheme();
            // Anything thrown while creating or loading the new dictionary happens before the
            // removal below, so the current theme stays in place.
            DicTheme.Source = new Uri(themeDictionaryLocation, UriKind.Relative);
            // Earlier theme dictionaries are removed so that only one theme is ever merged. ToList
            // copies the matches first because the collection changes inside the loop.
            foreach (var md in Resources.MergedDictionaries
                         .OfType<ResourceDictionaryTheme>()
                         .ToList())
                Resources.MergedDictionaries.Remove(md);
            // Index 0 is searched last among merged dictionaries, so any other merged dictionary
            // that defines the same key takes precedence over the theme.
            Resources.MergedDictionaries.Insert(0, DicTheme);
        }
        catch
        {
        }
    }

    /// <summary>
    ///     Fetch the initial theme value from the add-in
    /// </summary>
    private void InitTheme()
    {
        var newTheme = _rvMgr.GetBackgroundTheme();
        ChangeTheme(newTheme);
    }

    /// <summary>
    ///     Scale images to the device's pixel size, which may differ with high-DPI monitors
    /// </summary>
    private void InitPixelXform()
    {
        // A throwaway HwndSource is created only to read the display's DPI transform. M11 is the
        // horizontal scale: at 200% it is 2, so PixelXform is 0.5.
        var source = new HwndSource(new HwndSourceParameters());
        var matrix = source.CompositionTarget.TransformToDevice;
        PixelXform = 1.0 / matrix.M11;
        source.Dispose();
    }

    /// <summary>
    ///     Fetch the initial image size from the add-in
    /// </summary>
    private void InitIconSize()
    {
        var editIconsize = 16;
        var buttonSize = _rvMgr.GetButtonSize();
        // Only 20, 32 and 40 are accepted from the host. Any other value falls back to 20 with
        // 16-pixel edit icons, and that fallback is what reaches ChangeIconSize.
        switch (buttonSize)
        {
            case 20:
                editIconsize = 16;
                break;
            case 32:
                editIconsize = 24;
                break;
            case 40:
                editIconsize = 24;
                break;
            default:
                buttonSize = 20;
                editIconsize = 16;
                break;
        }

        // These sizes are in device-independent units, so multiplying by PixelXform makes the
        // drawn size match the host's pixel size. At 200% with a host size of 32: IconSize 16,
        // ButtonSize (32+4)*0.5 = 18, EditButtonSize (24+4)*0.5 = 14. The int casts drop any
        // fraction.
        IconSize = (int)(buttonSize * PixelXform);
        ButtonSize = (int)((buttonSize + 4) * PixelXform);
        EditButtonSize = (int)((editIconsize + 4) * PixelXform);
        // Receives the unscaled size, so the SpacerSize set there is not multiplied by PixelXform.
        ChangeIconSize(buttonSize);
    }

    /// <summary>
    ///     Change the button, spacer, and icon size
    /// </summary>
    /// <param name="newSize">Button size in pixels (e.g., 20 pixels)</param>
    private void ChangeIconSize(int newSize)
    {
        var MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images20.xaml";
        SpacerSize = 4;
        try
        {
            // Sizes of 40 and above all use the 40-pixel image set with a spacer of 20; unknown
            // sizes use the 20-pixel set.
            switch (newSize)
            {
                case 20:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images20.xaml";
                    SpacerSize = 4;
                    break;
                case 32:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images32.xaml";
                    SpacerSize = 12;
                    break;
                case 40:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images40.xaml";
                    SpacerSize = 20;
                    break;
                case 64:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images40.xaml";
                    SpacerSize = 20;
                    break;
                case 96:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images40.xaml";
                    SpacerSize = 20;
                    break;
                case 128:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images40.xaml";
                    SpacerSize = 20;
                    break;
                default:
                    MenuIconSource = "/sldPartReviewerDisplay;component/IconResources/Images20.xaml";
                    SpacerSize = 4;
                    break;
            }

            // Same replace-then-insert pattern as ChangeTheme, keyed on ResourceDictionaryImages
            // so theme dictionaries are left alone.
            var DicIcon = new ResourceDictionaryImages();
            DicIcon.Source = new Uri(MenuIconSource, UriKind.Relative);
            foreach (var md in Resources.MergedDictionaries
                         .OfType<ResourceDictionaryImages>()
                         .ToList())
                Resources.MergedDictionaries.Remove(md);
            Resources.MergedDictionaries.Insert(0, DicIcon);
        }
        catch
        {
        }
    }

    /// <summary>
    ///     When the task pane becomes inactive (like if you click over into another window) then pause the animation.
    /// </summary>
    /// <param name="sender">Unused</param>
    private void _rvMgr_TaskPaneEvent(object sender)
    {
        // Pausing only matters while playing, because UpdateButtons then has every stepping
        // control disabled; passing false as the last argument turns them back on.
        if (IsPlaying)
        {
            _rvMgr.Pause();
            IsPlaying = false;
            string featureName;
            bool start, end, frozen, isParentFeature;
            _rvMgr.GetFeatureComment(out featureName, out start, out frozen, out isParentFeature);
            if (frozen || isParentFeature) start = true;
            end = _rvMgr.IsLastFeature(featureName);
            UpdateButtons(start, end, false);
        }
    }

    /// <summary>
    ///     When a new document is activated, load (or clear) comments and update button states.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="newDocument">True if document was just opened, false if already open</param>
    /// <param name="destroyed">True if document is getting closed</param>
    private void _rvMgr_DocumentChangedEvent(object sender, bool newDocument, bool destroyed)
    {
        IsNewDoc = newDocument;
        if (destroyed)
        {
            // Edit mode is left first so the pane returns to CommentView before the form is
            // disabled for the closing document.
            if (IsEditing) CancelEdit();
            SetFormState(false);
        }
        else
        {
            LoadComment(newDocument);
        }
    }

    /// <summary>
    ///     As features are rolled back or suppressed, check if a comment should be displayed and set button states.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="Activated">True if the current feature just got activated/selected/stepped to</param>
    /// <param name="swFeat">Feature object from SolidWorks that was just rolled to</param>
    private void _rvMgr_RollbackEvent(object sender, bool Activated, Feature swFeat)
    {
        // A rollback that is not an activation is treated like a new document: the empty comment
        // is shown and Play, Edit and HideBody are disabled.
        IsNewDoc = !Activated;
        LoadComment(!Activated, swFeat);
    }

    /// <summary>
    ///     Jump to the start of part (first feature)
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void FirstFeature_Click(object sender, RoutedEventArgs e)
    {
        if (!_FirstFeatureEnabled) return;
        // Navigation is refused while a host command is running.
        if (_rvMgr.AnyCommandRunningInSW()) return;
        // The move runs between DetachEvents and AttachEvents; keep any added step inside that
        // pair.
        _rvMgr.DetachEvents();
        _rvMgr.JumpToStart(true);
        _rvMgr.AttachEvents();
    }

    /// <summary>
    ///     Go back one feature; if starting from the end of a comment-filtered list of features, jump to the end of the part
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void StepBack_Click(object sender, RoutedEventArgs e)
    {
        if (!_StepBackEnabled) return;
        if (_rvMgr.AnyCommandRunningInSW()) return;
        string featureName = null;
        bool start, frozen, isParentFeature;

        _rvMgr.GetFeatureComment(out featureName, out start, out frozen, out isParentFeature);
        _rvMgr.DetachEvents();
        // At the first feature, with the commented-only filter off, stepping back wraps to the end
        // of the part. & evaluates both sides, and both are plain bools.
        if (start & !_rvMgr.ShowCommentedFeaturesOnly)
            _rvMgr.JumpToEnd();
        else
            _rvMgr.StepBack(ShowSketch.IsChecked.Value);

        _rvMgr.AttachEvents();
    }

    /// <summary>
    ///     Run the animation
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void Play_Click(object sender, RoutedEventArgs e)
    {
        if (!_PlayEnabled) return;
        var playValue = 0;
        var start = false;
        var end = false;
        // If textBox1 holds non-numeric text the click does nothing, not even pause.
        if (int.TryParse(textBox1.Text, out playValue))
        {
            if (!IsPlaying)
            {
                _rvMgr.DetachEvents();
                _rvMgr.Play(playValue, checkBox1.IsChecked.Value, ShowSketch.IsChecked.Value);
                _rvMgr.AttachEvents();
                IsPlaying = true;
            }
            else
            {
                _rvMgr.Pause();
                IsPlaying = false;
                GetCommentParams(IsNewDoc, ref start, ref end);
            }

            // Called after IsPlaying changes, so the playing branch applies after starting and the
            // normal branch, with the paused feature's start and end, after pausing.
            UpdateButtons(start, end, false);
        }
    }

    /// <summary>
    ///     Run the next feature; if at the end of a comment-filtered list of features, restart at the beginning of the part.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void StepForward_Click(object sender, RoutedEventArgs e)
    {
        if (!_StepForwardEnabled) return;
        if (_rvMgr.AnyCommandRunningInSW()) return;
        string featureName;
        bool start, frozen, isParentFeature;

        _rvMgr.GetFeatureComment(out featureName, out start, out frozen, out isParentFeature);
        var lastFeature = _rvMgr.IsLastFeature(featureName);
        _rvMgr.DetachEvents();
        // At the last feature, with the commented-only filter off, stepping forward wraps to the
        // start.
        if (lastFeature & !_rvMgr.ShowCommentedFeaturesOnly)
            _rvMgr.JumpToStart(true);
        else
            _rvMgr.StepForward(ShowSketch.IsChecked.Value);

        _rvMgr.AttachEvents();
    }

    /// <summary>
    ///     Jump to the end of the part, last feature.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void LastFeature_Click(object sender, RoutedEventArgs e)
    {
        if (!_LastFeatureEnabled) return;
        if (_rvMgr.AnyCommandRunningInSW()) return;
        _rvMgr.DetachEvents();
        _rvMgr.JumpToEnd();
        _rvMgr.AttachEvents();
    }

    /// <summary>
    ///     Load a comment for the review manager's current comment feature
    /// </summary>
    /// <param name="newDocument">Check if the part was just opened or not yet in use (if not, clear any existing comment and button state)</param>
    private void LoadComment(bool newDocument)
    {
        LoadComment(newDocument, null);
    }

    /// <summary>
    ///     Load a comment for a specific feature
    /// </summary>
    /// <param name="newDocument">Check if the part was just opened or not yet in use (if not, clear any existing comment and button state)</param>
    /// <param name="TopLevelFeature">The feature where a comment might live, if not the same as revMgr.CommentFeature object</param>
    private void LoadComment(bool newDocument, Feature TopLevelFeature)
    {
        // Add-in events can arrive on a thread other than the one that owns featureComments. The
        // work runs here only when that thread has dispatcher access; otherwise the call is
        // re-entered on the UI thread through Dispatcher.Invoke, which blocks until it finishes.
        if (featureComments.Dispatcher.CheckAccess())
        {
            var start = false;
            var end = false;

            // For anything but a part, the panel shows a blank document and is disabled, and the
            // button logic below is skipped.
            if (!_rvMgr.IsPartDoc())
            {
                featureComments.Document = new FlowDocument();
                SetDocumentStyle();
                SetFormState(false);
                return;
            }

            SetFormState(true);
            string featureName;
            bool frozen, isComponent, isParentFeature;
            var comment = _rvMgr.GetFeatureComment(out featureName, out isComponent, out frozen, out isParentFeature,
                null);
            // end comes from the feature found by the first lookup, before the fallback below can
            // replace featureName.
            end = _rvMgr.IsLastFeature(featureName);
            // The feature passed in is tried only when the current comment feature has no comment.
            // The second call then overwrites all four out values.
            if (comment == null && TopLevelFeature != null)
                comment = _rvMgr.GetFeatureComment(out featureName, out isComponent, out frozen, out isParentFeature,
                    TopLevelFeature);

            if (isParentFeature) start = true;
            if (comment != null && !newDocument)
            {
                _resString.GetResourceString(ResourceStrings.NoComment);
                // A frozen feature shows the FrozenComment message instead of its stored text, and
                // First is disabled.
                if (frozen)
                {
                    start = true;
                    var msg = _resString.GetResourceString(ResourceStrings.FrozenComment);
                    var frozenMsg = new FlowDocument();
                    var noCommentMsg = new Paragraph(new Run(msg));
                    noCommentMsg.FontStyle = FontStyles.Normal;
                    noCommentMsg.FontWeight = FontWeights.Bold;
                    frozenMsg.Blocks.Add(noCommentMsg);
                    tb_FeatName.Text = featureName;
                    featureComments.Document = frozenMsg;
                }

                else
                {
                    if (isComponent) start = true;
                    var docWithComment = new FlowDocument();
                    tb_FeatName.Text = featureName;
                    docWithComment.Blocks.Add(new Paragraph(new Run(comment.Text)));
                    featureComments.Document = docWithComment;
                }
            }
            else if (!newDocument)
            {
                if (isComponent)
                {
                    featureComments.Document = new FlowDocument();
                    start = true;
                }

                var msg = _resString.GetResourceString(ResourceStrings.NoComment);
                if (frozen)
                {
                    start = true;
                    msg = _resString.GetResourceString(ResourceStrings.FrozenComment);
                    var frozenMsg = new FlowDocument();
                    var noCommentMsg = new Paragraph(new Run(msg));
                    noCommentMsg.FontStyle = FontStyles.Normal;
                    noCommentMsg.FontWeight = FontWeights.Bold;
                    frozenMsg.Blocks.Add(noCommentMsg);
                    featureComments.Document = frozenMsg;
                }
                else
                {
                    var docWithoutComment = new FlowDocument();
                    tb_FeatName.Text = featureName;
                    var para = new Paragraph();
                    para.Inlines.Add(msg);
                    docWithoutComment.Blocks.Add(para);
                    featureComments.Document = docWithoutComment;
                }
            }
            else
            {
                // On a new document the author block replaces any comment and the feature name is
                // cleared.
                CreateEmptyComment(false);
                tb_FeatName.Text = "";
                if (isComponent || frozen) start = true;
                if (isParentFeature) end = true;
            }

            // Style is held on the FlowDocument instance, so it must be reapplied after every
            // Document replacement above.
            SetDocumentStyle();
            // Reaching the end ends playback, so the buttons below take the normal branch.
            if (_rvMgr.IsRolledToEnd()) IsPlaying = false;
            // Kept for ShowEditDisplay. It is null when no comment was found, which opens the
            // editor empty.
            displayComment = comment;
            // Frozen features and new documents both get the reduced button set.
            UpdateButtons(start, end, frozen || newDocument);
        }
        else
        {
            LoadCommentHandler d = LoadComment;
            featureComments.Dispatcher.Invoke(d, newDocument, TopLevelFeature);
        }
    }

    private void GetCommentParams(bool newDocument, ref bool start, ref bool end)
    {
        // Off the UI thread nothing is read, and start and end keep the caller's values.
        if (featureComments.Dispatcher.CheckAccess())
        {
            start = false;
            end = false;
            string featureName;
            bool frozen, isComponent, isParentFeature;
            _rvMgr.GetFeatureComment(out featureName, out isComponent, out frozen, out isParentFeature);
            end = _rvMgr.IsLastFeature(featureName);
            if (isComponent || isParentFeature || frozen)
                start = true;
            if (newDocument && isParentFeature)
                end = true;
        }
    }

    /// <summary>
    ///     Force a specific document and background style
    /// </summary>
    private void SetDocumentStyle()
    {
        // Fixed white and dark gray whatever the host theme is.
        featureComments.Document.Background = Brushes.White;
        featureComments.Document.Foreground = Brushes.DarkGray;
        featureComments.Document.FontFamily = new FontFamily("Segoe UI");
        featureComments.Document.TextAlignment = TextAlignment.Left;
        featureComments.Document.FontSize = featureComments.FontSize;
        tb_FeatName.Background = Brushes.White;
        tb_FeatName.Foreground = Brushes.DarkGray;
    }

    /// <summary>
    ///     Open web links when clicked
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Hyperlink clicked by the user and resulting URI navigation event arguments</param>
    private void hlink_RequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
    {
        // Process.Start with a URI string opens it through the shell's default handler.
        System.Diagnostics.Process.Start(e.Uri.AbsoluteUri);
    }

    /// <summary>
    ///     Clear out display value of comment
    /// </summary>
    private void CreateEmptyComment(bool disable)
    {
        var emptyDoc = new FlowDocument();
        _resString.GetResourceString(ResourceStrings.StartComment);
        try
        {
            // If IsPartDoc throws, the catch leaves the document empty and the method carries on.
            if (!_rvMgr.IsPartDoc())
            {
                var paraStarter =
                    new Paragraph(new Run(_resString.GetResourceString(ResourceStrings.NotPartFile)));
                paraStarter.FontWeight = FontWeights.Bold;
                emptyDoc.Blocks.Add(paraStarter);
            }
        }
        catch (Exception)
        {
        }

        if (disable)
        {
            var newBrush = new SolidColorBrush();
            newBrush.Color = System.Windows.Media.Color.FromRgb(229, 231, 239);
            emptyDoc.Background = Brushes.LightGray;
            tb_FeatName.Background = newBrush;
        }
        else if (_rvMgr.GetAuthor() != "")
        {
            // The author block appears only when the form is not being disabled and the author is
            // non-empty.
            var paraAuthor = new Paragraph(new Run(_resString.GetResourceString(ResourceStrings.AuthoredBy)));
            paraAuthor.FontStyle = FontStyles.Normal;
            paraAuthor.FontWeight = FontWeights.Bold;
            emptyDoc.Blocks.Add(paraAuthor);
            var paraName = new Paragraph(new Run(_rvMgr.GetAuthor()));
            emptyDoc.Blocks.Add(paraName);
        }

        // The new document does not inherit fonts, so family and size are set again.
        featureComments.Document = emptyDoc;
        featureComments.Document.FontFamily = new FontFamily("Segoe UI");
        featureComments.Document.FontSize = featureComments.FontSize;
    }

    private void _rvMgr_CommandOpenedClosedEvent(object sender, int commandId, bool opened)
    {
        // While a host command is open the panel stays disabled, with the comment cleared.
        SetFormState(!opened);
    }

    /// <summary>
    ///     Enable or disable UI elements based on whether the active part is ready to run comment review functions.
    /// </summary>
    /// <param name="enable">True to enable the review controls, false to disable them and clear the comment</param>
    private void SetFormState(bool enable)
    {
        // Disabling clears the comment before the controls are turned off.
        if (!enable)
        {
            CreateEmptyComment(true);
        }

        if (enable)
        {
            FirstFeature.IsEnabled = true;
            _FirstFeatureEnabled = true;
            LastFeature.IsEnabled = true;
            _LastFeatureEnabled = true;
            StepForward.IsEnabled = true;
            _StepForwardEnabled = true;
            StepBack.IsEnabled = true;
            _StepBackEnabled = true;
            _PlayEnabled = true;
            ShowSketch2.IsEnabled = true;
            _ShowSketch2Enabled = true;
            ShowComments.IsEnabled = true;
            _ShowCommentsEnabled = true;
            EditFeature.IsEnabled = true;
            _EditFeatureEnabled = true;
            HideBody.IsEnabled = true;
            _HideBodyEnabled = true;
            _featureVisible = _rvMgr.GetFeatureVisibility();
        }
        else
        {
            FirstFeature.IsEnabled = false;
            _FirstFeatureEnabled = false;
            LastFeature.IsEnabled = false;
            _LastFeatureEnabled = false;
            StepForward.IsEnabled = false;
            _StepForwardEnabled = false;
            StepBack.IsEnabled = false;
            _StepBackEnabled = false;
            _PlayEnabled = false;
            ShowSketch2.IsEnabled = false;
            _ShowSketch2Enabled = false;
            ShowComments.IsEnabled = false;
            _ShowCommentsEnabled = false;
            EditFeature.IsEnabled = false;
            _EditFeatureEnabled = false;
            HideBody.IsEnabled = false;
            _HideBodyEnabled = false;
        }

        InvalidateVisual();
    }

    private void UpdateButtons(bool start, bool end, bool newDoc)
    {
        try
        {
            // While playing, every control except Play is disabled, so the running animation
            // cannot be stepped or edited.
            if (IsPlaying)
            {
                _PlayEnabled = true;
                _FirstFeatureEnabled = false;
                FirstFeature.IsEnabled = false;
                LastFeature.IsEnabled = false;
                _LastFeatureEnabled = false;
                StepForward.IsEnabled = false;
                _StepForwardEnabled = false;
                StepBack.IsEnabled = false;
                _StepBackEnabled = false;
                ShowSketch2.IsEnabled = false;
                _ShowSketch2Enabled = false;
                ShowComments.IsEnabled = false;
                _ShowCommentsEnabled = false;
                EditFeature.IsEnabled = false;
                _EditFeatureEnabled = false;
                HideBody.IsEnabled = false;
                _HideBodyEnabled = false;
            }
            else
            {
                _PlayEnabled = true;
                StepForward.IsEnabled = true;
                _StepForwardEnabled = true;
                StepBack.IsEnabled = true;
                _StepBackEnabled = true;
                _FirstFeatureEnabled = true;
                FirstFeature.IsEnabled = true;
                LastFeature.IsEnabled = true;
                _LastFeatureEnabled = true;
                ShowSketch2.IsEnabled = true;
                _ShowSketch2Enabled = true;
                ShowComments.IsEnabled = true;
                _ShowCommentsEnabled = true;
                EditFeature.IsEnabled = true;
                _EditFeatureEnabled = true;
                HideBody.IsEnabled = true;
                _HideBodyEnabled = true;
                _featureVisible = _rvMgr.GetFeatureVisibility();
                if (_featureVisible)
                    HideBody.ToolTip = _resString.GetResourceString(ResourceStrings.HideToolTip);
                else
                    HideBody.ToolTip = _resString.GetResourceString(ResourceStrings.ShowToolTip);
                // For a new or frozen document, start and end are ignored: Play, Edit and HideBody
                // are disabled and navigation stays on.
                if (newDoc)
                {
                    _PlayEnabled = false;
                    EditFeature.IsEnabled = false;
                    _EditFeatureEnabled = false;
                    HideBody.IsEnabled = false;
                    _HideBodyEnabled = false;
                }
                else
                {
                    if (start)
                    {
                        _FirstFeatureEnabled = false;
                        FirstFeature.IsEnabled = false;
                    }

                    if (end)
                    {
                        _PlayEnabled = false;
                        LastFeature.IsEnabled = false;
                        _LastFeatureEnabled = false;
                    }

                    // Start and end together leave nowhere to move, so all navigation and Play are
                    // turned off.
                    if (start && end)
                    {
                        _FirstFeatureEnabled = false;
                        FirstFeature.IsEnabled = false;
                        LastFeature.IsEnabled = false;
                        _LastFeatureEnabled = false;
                        StepForward.IsEnabled = false;
                        _StepForwardEnabled = false;
                        StepBack.IsEnabled = false;
                        _StepBackEnabled = false;
                        _PlayEnabled = false;
                    }
                }

                // This block must stay last so that editing overrides every start, end and
                // new-document rule above. Only the Play flag keeps the value set earlier.
                if (IsEditing)
                {
                    StepForward.IsEnabled = false;
                    _StepForwardEnabled = false;
                    StepBack.IsEnabled = false;
                    _StepBackEnabled = false;
                    _FirstFeatureEnabled = false;
                    FirstFeature.IsEnabled = false;
                    LastFeature.IsEnabled = false;
                    _LastFeatureEnabled = false;
                    ShowSketch2.IsEnabled = false;
                    _ShowSketch2Enabled = false;
                    ShowComments.IsEnabled = false;
                    _ShowCommentsEnabled = false;
                    EditFeature.IsEnabled = false;
                    _EditFeatureEnabled = false;
                    HideBody.IsEnabled = false;
                    _HideBodyEnabled = false;
                }
            }

            InvalidateVisual();
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    ///     Call the review manager to pause animation
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void Pause_Click(object sender, RoutedEventArgs e)
    {
        _rvMgr.Pause();
    }

    private void textBox1_TextChanged(object sender, TextChangedEventArgs e)
    {
    }

    private void ShowSketch2_Checked(object sender, RoutedEventArgs e)
    {
        SetCheckedState();
        var start = false;
        var end = false;
        // Button state is recomputed with the last document flag once the manager has the new
        // sketch setting.
        GetCommentParams(IsNewDoc, ref start, ref end);
        UpdateButtons(start, end, IsNewDoc);
    }

    private void ShowSketch2_Unchecked(object sender, RoutedEventArgs e)
    {
        SetCheckedState();
        var start = false;
        var end = false;
        GetCommentParams(IsNewDoc, ref start, ref end);
        UpdateButtons(start, end, IsNewDoc);
    }

    private void ShowComments_Checked(object sender, RoutedEventArgs e)
    {
        SetCheckedState();
    }

    private void ShowComments_Unchecked(object sender, RoutedEventArgs e)
    {
        SetCheckedState();
    }

    // set the checked state variables based on UI checkbox
    private void SetCheckedState()
    {
        // Both toggles are copied every time, whichever one changed. IsChecked.Value throws if a
        // toggle is left indeterminate.
        _rvMgr.ShowSketches = ShowSketch2.IsChecked.Value;
        _rvMgr.ShowCommentedFeaturesOnly = ShowComments.IsChecked.Value;
    }

    /// <summary>
    ///     Switch the task pane from comment view to comment edit page if allowed.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void EditFeature_Click(object sender, RoutedEventArgs e)
    {
        if (_EditFeatureEnabled)
        {
            if (_rvMgr.AnyCommandRunningInSW()) return;

            // IsEditing must be set before ShowEditDisplay, because its UpdateButtons call reads
            // the flag to disable navigation, Edit and HideBody while editing.
            IsEditing = true;
            ShowEditDisplay();
        }
    }

    /// <summary>
    ///     Show the edit comment page for the task pane
    /// </summary>
    private void ShowEditDisplay()
    {
        if (displayComment != null)
            tb_FeatureCommentsEdit.Text = displayComment.Text;
        else
            tb_FeatureCommentsEdit.Text = "";
        // tb_FeatName keeps the name shown before editing. Save and Delete pass that name to the
        // manager, and Save also passes the edited one.
        tbox_FeatName.Text = tb_FeatName.Text;
        UpdateButtons(false, false, false);
        VisualStateManager.GoToState(this, "CommentEdit", false);
    }

    /// <summary>
    ///     Exit comment edit mode, throwing away any changes made
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void btnCancel_Click(object sender, RoutedEventArgs e)
    {
        CancelEdit();
    }

    /// <summary>
    ///     Exit comment edit mode, throwing away any changes made
    /// </summary>
    private void CancelEdit()
    {
        // Cleared before LoadComment so that its UpdateButtons call turns the controls back on.
        IsEditing = false;
        VisualStateManager.GoToState(this, "CommentView", false);
        LoadComment(false);
    }

    /// <summary>
    ///     Add the time and user name to a comment
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void btnTimeStamp_Click(object sender, RoutedEventArgs e)
    {
        try
        {
            // Two-digit month and day, four-digit year, and a 12-hour clock with an AM/PM
            // designator. "/" and ":" are replaced by the current culture's separators.
            var dateFormat = "MM/dd/yyyy hh:mm tt";
            var userName = Environment.UserName;
            var AddedText = "\r\n" + DateTime.Now.ToString(dateFormat) + "  " + userName + ":  ";
            // Replaces any selection with the stamp, which starts on a new line.
            tb_FeatureCommentsEdit.SelectedText = AddedText;
            // Advances the caret by the stamp's length and clears the selection.
            tb_FeatureCommentsEdit.CaretIndex += tb_FeatureCommentsEdit.SelectedText.Length;
            tb_FeatureCommentsEdit.SelectionLength = 0;
            Keyboard.Focus(tb_FeatureCommentsEdit);
        }
        catch
        {
        }
    }

    /// <summary>
    ///     Update or insert a comment in the part file.
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void btnSave_Click(object sender, RoutedEventArgs e)
    {
        // Stored before leaving edit mode, then reloaded so the view shows what the manager now
        // holds.
        _rvMgr.SetComment(tb_FeatName.Text, tbox_FeatName.Text, tb_FeatureCommentsEdit.Text);
        IsEditing = false;
        VisualStateManager.GoToState(this, "CommentView", false);
        LoadComment(false);
    }

    /// <summary>
    ///     Remove a comment from a feature
    /// </summary>
    /// <param name="sender">Unused</param>
    /// <param name="e">Unused</param>
    private void btnDelete_Click(object sender, RoutedEventArgs e)
    {
        _rvMgr.DeleteComment(tb_FeatName.Text);
        IsEditing = false;
        VisualStateManager.GoToState(this, "CommentView", false);
        LoadComment(false);
    }

    /// <summary>
    ///     When the user clicks the eye icon to show or hide a 3D body or component
    /// </summary>
    /// <param name="sender">Toggle button that was clicked</param>
    /// <param name="e">Unused</param>
    private void HideBody_Click(object sender, RoutedEventArgs e)
    {
        if (_HideBodyEnabled)
        {
            // Visibility is flipped from the value the manager reports, while the icon follows the
            // toggle's own IsChecked.
            _rvMgr.SetFeatureVisibility(!_rvMgr.GetFeatureVisibility());
            var newButton = (PartReviewToggleButton)sender;
            if (newButton.IsChecked.GetValueOrDefault())
                newButton.ImageSource = newButton.ImageSourcePressed;
            else
                newButton.ImageSource = newButton.ImageSourceNotPressed;
        }
    }

    private void StepBack_DragEnter(object sender, System.Windows.DragEventArgs e)
    {
    }
}
