/*
 * Plain data holders for surfaces, their fields, items, per-field values, grid settings and the
 * action, type and lookup tables, plus a parcel that bundles a surface and an item for handing
 * between controls. They carry no behaviour: each is a set of auto-properties whose defaults are
 * 0, false, empty strings or 1 January 1900, so a fresh instance is fully populated except for the
 * parcel's two object references. Every class is [Serializable], so the parcel's nested records
 * can be serialized along with it.
 */
using System;

namespace framework_business
{
    // Record classes: one table each (the name without its leading 'o', lower-cased), one
    // column per property. They are [Serializable] because the controls keep them in ViewState
    // and Session.

    #region Surface

    [Serializable]
    public class oSurface
    {
        public int recId { get; set; }
        /// <summary>
        /// Strings start empty rather than null, here and in every record below, so a fresh
        /// instance can be read, compared or concatenated without a null check.
        /// </summary>
        public string name { get; set; } = "";
        public string surface { get; set; } = "";
        public bool isActive { get; set; }
        public int columnCount { get; set; }
        public bool isComparable { get; set; }
        public bool isDefaultToForm { get; set; }
        public bool isPublished { get; set; }
        public bool linkUser { get; set; }
        public bool isWizzard { get; set; }
        public bool isModal { get; set; }
        public bool isDisableRequired { get; set; }
        public int surfaceActionId { get; set; }
    }

    [Serializable]
    public class oSurfaceField
    {
        public int recId { get; set; }
        /// <summary>
        /// surfaceId and parentId are plain ints with no reference to the records they name, so an
        /// unset link reads 0, and nothing here checks that it points anywhere.
        /// </summary>
        public int surfaceId { get; set; }
        public string surfaceFieldName { get; set; } = "";
        public string surfaceFieldDisplay { get; set; } = "";
        public int surfaceFieldTypeId { get; set; }
        public int surfaceDateTypeId { get; set; }
        public int sequence { get; set; }
        public int parentId { get; set; }
        public bool isActive { get; set; }
        public bool isGrid { get; set; }
        public bool isFilter { get; set; }
        public bool isComparable { get; set; }
        public bool required { get; set; }
        public bool isAutoPostback { get; set; }
        public bool isHidden { get; set; }
        public bool isHiddenFromWizzard { get; set; }
        public bool isHiddenFromForm { get; set; }
        public bool isHiddenFromView { get; set; }
        public bool isReadOnly { get; set; }
        public bool isUnique { get; set; }
        public bool isControlled { get; set; }
        public bool defaultToCurrent { get; set; }
        public bool alternateView { get; set; }
        public bool enableBulkUpdate { get; set; }
        public int length { get; set; }
        public string placeholder { get; set; } = "";
        public string controlText { get; set; } = "";
        public int lookupCategory { get; set; }
        public string relationalObject { get; set; } = "";
        public string relationalSurface { get; set; } = "";
        public string relationalFields { get; set; } = "";
        public string relationalValues { get; set; } = "";
        public int contentId { get; set; }
        public string controlledValue { get; set; } = "";
        public int actionType { get; set; }
        public int action { get; set; }
        public int actionSource { get; set; }
        public string actionValue { get; set; } = "";
        public int accessLevel { get; set; }
    }

    [Serializable]
    public class oSurfaceFieldData
    {
        /// <summary>
        /// Holds one value in several typed slots at once: text, int, decimal, date, bool and a
        /// lookup id. Nothing here marks which slot is in use, so every untouched slot still reads
        /// its default of empty, 0, 0m, false or 1 January 1900.
        /// </summary>
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int surfaceItemId { get; set; }
        public int surfaceFieldID { get; set; }
        public string surfaceFieldValueChar { get; set; } = "";
        public int surfaceFieldValueNum { get; set; }
        public decimal surfaceFieldValueDecimal { get; set; }
        /// <summary>
        /// Dates start at 1 January 1900 rather than DateTime.MinValue, so an unset date reads as
        /// that fixed value; dateCreated and dateUpdated on oSurfaceItem follow the same rule.
        /// </summary>
        public DateTime surfaceFieldValueDate { get; set; } = new DateTime(1900, 1, 1);
        public bool surfaceFieldValueBool { get; set; }
        public int surfaceFieldLookupID { get; set; }
    }

    [Serializable]
    public class oSurfaceItem
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int createdBy { get; set; }
        public int updatedBy { get; set; }
        public DateTime dateCreated { get; set; } = new DateTime(1900, 1, 1);
        public DateTime dateUpdated { get; set; } = new DateTime(1900, 1, 1);
        public bool isActive { get; set; }
        public bool isDeleted { get; set; }
        public bool isWizardCompleted { get; set; }
        public int lastTabCompleted { get; set; }
        public int userLink { get; set; }
    }

    [Serializable]
    public class oSurfaceGridOptions
    {
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public bool allowEdit { get; set; }
        public bool allowView { get; set; }
        public bool allowRemove { get; set; }
        public bool allowClone { get; set; }
        public bool allowFilter { get; set; }
        public bool showWizardStatus { get; set; }
        public bool showAggregate { get; set; }
        public bool isTabbed { get; set; }
        public int editAccessType { get; set; }
        public int viewAccessType { get; set; }
        public int removeAccessType { get; set; }
        public int cloneAccessType { get; set; }
        public int addAccessType { get; set; }
        public int surfaceGridEditTypeId { get; set; }
        /// <summary>
        /// pagingCount defaults to 0 and defaultSort to an empty string when the options are built
        /// without values.
        /// </summary>
        public int pagingCount { get; set; }
        public string defaultSort { get; set; } = "";
    }

    [Serializable]
    public class oSurfaceGridAggregate
    {
        /// <summary>
        /// Pairs a surface with one field by id; the record holds only those two links and its own
        /// recId.
        /// </summary>
        public int recId { get; set; }
        public int surfaceId { get; set; }
        public int surfaceFieldId { get; set; }
    }

    #endregion

    #region Actions, types and lookups

    [Serializable]
    public class oSurfaceAction
    {
        public int recId { get; set; }
        /// <summary>
        /// actionType is an int here while oSurfaceActionType.actionType is a string, so the two
        /// properties of the same name hold different kinds of value.
        /// </summary>
        public int actionType { get; set; }
        public string action { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceActionType
    {
        public int recId { get; set; }
        public string actionType { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceFieldType
    {
        public int recId { get; set; }
        public string surfaceFieldType { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceLookup
    {
        public int recId { get; set; }
        /// <summary>
        /// categoryId is an int like oSurfaceField.lookupCategory; both are plain numbers with no
        /// typed link to oSurfaceLookupCategory.
        /// </summary>
        public int categoryId { get; set; }
        public string display { get; set; } = "";
        public string customCode { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceLookupCategory
    {
        public int recId { get; set; }
        public string lookupCategory { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oSurfaceItemCode
    {
        public int recId { get; set; }
        public int userId { get; set; }
        public string status { get; set; } = "";
        public int lastUsed { get; set; }
    }

    #endregion

    /// <summary>What the grid hands to the form or view control through Session["SurfaceControlParcel"].</summary>
    [Serializable]
    public class oSurfaceControlParcel
    {
        /// <summary>
        /// SurfaceApp and SurfaceAppItem have no initializer, so unlike the strings elsewhere they
        /// are null until assigned. Both types are [Serializable], which serializing the parcel
        /// needs because every object it holds must be serializable too.
        /// </summary>
        public oSurface SurfaceApp { get; set; }
        public oSurfaceItem SurfaceAppItem { get; set; }
        public int ParentSurfaceId { get; set; }
        public int ParentSurfaceItemId { get; set; }
        public int ChildParentSurfaceId { get; set; }
        public int ChildParentSurfaceItemId { get; set; }
        /// <summary>
        /// IsChildSurface, IsSubChildSurface and IsClone are independent bools defaulting to false;
        /// nothing in this class keeps them consistent with the parent and child ids above.
        /// </summary>
        public bool IsChildSurface { get; set; }
        public bool IsSubChildSurface { get; set; }
        public bool IsClone { get; set; }
    }
}
