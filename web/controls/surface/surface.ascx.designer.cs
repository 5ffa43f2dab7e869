// Fields that surface.ascx (and every per-surface copy built from it) assigns: the controls the
// code in src/ uses by name.

public partial class controls_surface_surface
{
    #region Panels and update panels
    protected global::System.Web.UI.UpdatePanel upSurface;
    protected global::System.Web.UI.WebControls.Panel pnlResult;
    protected global::System.Web.UI.WebControls.Label lblResult;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGrid;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceGridFilter;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceCompare;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceForm;
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceView;
    protected global::System.Web.UI.WebControls.Panel pnlWizzardButtons;
    protected global::System.Web.UI.WebControls.Panel pnlFormButtons;
    protected global::System.Web.UI.WebControls.Panel pnlFormButtonsSingleItem;
    #endregion

    #region Heading and grid
    protected global::System.Web.UI.WebControls.Label lblPanelHeading;
    protected global::System.Web.UI.WebControls.LinkButton btnNew;
    protected global::System.Web.UI.WebControls.LinkButton lnkCompareView;
    protected global::System.Web.UI.WebControls.LinkButton lnkGridView;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divFilterColumns;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbSearchSurface;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceEntries;
    protected global::System.Web.UI.WebControls.Label lblCount;
    protected global::System.Web.UI.WebControls.Button btnPageBack;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txbPageNumber;
    protected global::System.Web.UI.WebControls.Label lblPageCount;
    protected global::System.Web.UI.WebControls.Button btnPageNext;
    #endregion

    #region Form and wizard buttons
    protected global::System.Web.UI.WebControls.Button btnPrevious;
    protected global::System.Web.UI.WebControls.Button btnNext;
    protected global::System.Web.UI.WebControls.Button btnFinish;
    protected global::System.Web.UI.WebControls.Button btnCancelWizzard;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnSaveAndNew;
    protected global::System.Web.UI.WebControls.Button btnSaveBack;
    protected global::System.Web.UI.WebControls.Button btnCancel;
    protected global::System.Web.UI.WebControls.Button btnSaveSingle;
    protected global::System.Web.UI.WebControls.LinkButton lnkSave;
    protected global::System.Web.UI.WebControls.LinkButton lnkRefresh;
    protected global::System.Web.UI.WebControls.LinkButton lnkBack;
    protected global::System.Web.UI.WebControls.LinkButton btnEdit;
    #endregion

    #region Designer toolbar
    protected global::System.Web.UI.WebControls.Panel pnlParentSurfaceOptions;
    protected global::System.Web.UI.WebControls.CheckBox chkToggleLayout;
    protected global::System.Web.UI.WebControls.Button btnNewField;
    protected global::System.Web.UI.WebControls.Label lblPipe1;
    protected global::System.Web.UI.WebControls.Button btnManagePicklists;
    protected global::System.Web.UI.WebControls.Label lblPipe2;
    protected global::System.Web.UI.WebControls.Button btnLookCat;
    protected global::System.Web.UI.WebControls.Button btnGrid;
    #endregion

    #region Field designer modal
    protected global::System.Web.UI.WebControls.Panel pnlSurfaceFieldModal;
    protected global::System.Web.UI.UpdatePanel upSurfaceFields;
    protected global::System.Web.UI.WebControls.Panel pnlResultSurfaceField;
    protected global::System.Web.UI.WebControls.Label lblResultSurfaceField;
    protected global::System.Web.UI.WebControls.DropDownList ddFieldTypes;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtDisplay;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl parentGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddParentFields;
    protected global::System.Web.UI.WebControls.DropDownList ddSequence;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lookupGroup;
    protected global::System.Web.UI.WebControls.Label lblLookupCat;
    protected global::System.Web.UI.WebControls.DropDownList ddLookupCategory;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl moduleLookupGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddModuleLookup;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl lengthGroup;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtLength;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl placeholderGroup;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtPlaceholder;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl surfaceApp;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceApps;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl surfaceAppFields;
    protected global::System.Web.UI.WebControls.DropDownList ddSurfaceAppFields;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl content;
    protected global::System.Web.UI.WebControls.DropDownList ddContent;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl compositeGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddComposite;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl defaultDateCurrent;
    protected global::System.Web.UI.WebControls.CheckBox chkDefaultCurrent;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isControlled;
    protected global::System.Web.UI.WebControls.CheckBox chkIsControlled;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlledValue;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl controlText;
    protected global::System.Web.UI.HtmlControls.HtmlInputText txtControlText;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl isAutoPostback;
    protected global::System.Web.UI.WebControls.CheckBox chkIsAutoPostback;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl validationGroup;
    protected global::System.Web.UI.WebControls.CheckBox chkRequired;
    protected global::System.Web.UI.WebControls.CheckBox chkUnique;
    protected global::System.Web.UI.WebControls.CheckBox chkActiveField;
    protected global::System.Web.UI.WebControls.CheckBox chkGridActive;
    protected global::System.Web.UI.WebControls.CheckBox chkFilter;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenField;
    protected global::System.Web.UI.WebControls.CheckBox chkHiddenWizzard;
    protected global::System.Web.UI.WebControls.CheckBox chkReadOnlyField;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionTypeGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddActionTypes;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddActions;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl actionSourceGroup;
    protected global::System.Web.UI.WebControls.DropDownList ddActionSource;
    protected global::controls_admin_surfaceLookups surfaceLookups1;
    protected global::controls_admin_surfaceGrids surfaceGrids1;
    #endregion

    #region Bulk update, files and notes modals
    protected global::System.Web.UI.UpdatePanel upBulkUpdate;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Label lblBulkUpdateResult;
    protected global::System.Web.UI.WebControls.Panel pnlBulkUpdate;
    protected global::System.Web.UI.UpdatePanel upAddFile;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameFile;
    protected global::System.Web.UI.UpdatePanel upAddNote;
    protected global::System.Web.UI.WebControls.HiddenField hfFieldNameNote;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl divNoteCustom;
    protected global::System.Web.UI.WebControls.Label lblNoteTypeCustom;
    protected global::System.Web.UI.WebControls.DropDownList ddNoteCustom;
    protected global::Telerik.Web.UI.RadEditor radNewNote;
    #endregion
}
