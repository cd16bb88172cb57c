// Stand-in for the CAD host: the interop interfaces and event delegates that the add-in names,
// with only the members it calls. The host itself is not rebuilt; StandIn.cs holds a small
// in-memory host behind these interfaces.
namespace SolidWorks.Interop.sldworks
{
    /// <summary>
    /// Declares the host's types as plain C# interfaces and delegates, without the COM import
    /// attributes of the real interop assembly, so the in-memory classes can implement them
    /// directly and the add-in's casts from ActiveDoc, FirstFeature, GetSpecificFeature2 and
    /// GetFaces land on those classes.
    /// </summary>
    public delegate int DSldWorksEvents_ActiveDocChangeNotifyEventHandler();
    public delegate int DSldWorksEvents_CommandOpenPreNotifyEventHandler(int Command, int UserCommand);
    public delegate int DSldWorksEvents_CommandCloseNotifyEventHandler(int Command, int reason);
    public delegate int DSldWorksEvents_InterfaceBrightnessThemeChangeNotifyEventHandler();
    public delegate int DPartDocEvents_FeatureManagerTreeRebuildNotifyEventHandler();
    public delegate int DPartDocEvents_DestroyNotifyEventHandler();
    public delegate int DPartDocEvents_NewSelectionNotifyEventHandler();
    public delegate int DTaskpaneViewEvents_TaskPaneDeactivateNotifyEventHandler();

    public interface SldWorks
    {
        object ActiveDoc { get; }
        int GetUserPreferenceIntegerValue(int UserPreferenceValue);
        TaskpaneView CreateTaskpaneView2(string Bitmap, string ToolTip);
        event DSldWorksEvents_ActiveDocChangeNotifyEventHandler ActiveDocChangeNotify;
        event DSldWorksEvents_CommandOpenPreNotifyEventHandler CommandOpenPreNotify;
        event DSldWorksEvents_CommandCloseNotifyEventHandler CommandCloseNotify;
        event DSldWorksEvents_InterfaceBrightnessThemeChangeNotifyEventHandler InterfaceBrightnessThemeChangeNotify;
    }

    public interface ModelDoc2
    {
        int GetType();
        object FirstFeature();
        FeatureManager FeatureManager { get; }
        string get_SummaryInfo(int FieldId);
    }

    public interface PartDoc
    {
        event DPartDocEvents_FeatureManagerTreeRebuildNotifyEventHandler FeatureManagerTreeRebuildNotify;
        event DPartDocEvents_DestroyNotifyEventHandler DestroyNotify;
        event DPartDocEvents_NewSelectionNotifyEventHandler NewSelectionNotify;
    }

    public interface FeatureManager
    {
        bool EditRollback(int Position, string FeatureName);
    }

    public interface Feature
    {
        string Name { get; set; }
        string GetTypeName2();
        bool IsRolledBack();
        bool IsFrozen();
        object GetNextFeature();
        object GetSpecificFeature2();
        object GetFaces();
        Comment AddComment(string Text);
    }

    public interface CommentFolder
    {
        object GetComments();
    }

    public interface Comment
    {
        string Text { get; set; }
        Feature FeatureOwner { get; }
        bool Delete();
    }

    public interface Face2
    {
        object GetBody();
    }

    public interface Body2
    {
        bool Visible { get; }
        bool HideBody(bool Hide);
    }

    public interface TaskpaneView
    {
        bool DisplayWindowFromHandlex64(long Handle);
        bool DeleteView();
        event DTaskpaneViewEvents_TaskPaneDeactivateNotifyEventHandler TaskPaneDeactivateNotify;
    }
}

namespace SolidWorks.Interop.swpublished
{
    public interface ISwAddin
    {
        bool ConnectToSW(object ThisSW, int Cookie);
        bool DisconnectFromSW();
    }
}

namespace SolidWorks.Interop.swconst
{
    public enum swDocumentTypes_e
    {
        swDocNONE = 0,
        swDocPART = 1,
        swDocASSEMBLY = 2,
        swDocDRAWING = 3
    }

    public enum swMoveRollbackBarTo_e
    {
        swMoveRollbackBarToEnd = 1,
        swMoveRollbackBarToPreviousPosition = 2,
        swMoveRollbackBarToBeforeFeature = 3,
        swMoveRollbackBarToAfterFeature = 4
    }

    public enum swSummInfoField_e
    {
        swSumInfoAuthor = 2
    }

    public enum swUserPreferenceIntegerValue_e
    {
        swSystemColorsBackground,
        swButtonSize
    }
}
