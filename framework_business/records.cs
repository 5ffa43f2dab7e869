/*
 * Data records that carry one stored row or one passed value each, with public auto-properties and
 * no behaviour. String properties start as empty strings and DateTime properties as 1 January
 * 1900, so a new instance holds no null text and no DateTime.MinValue. Every class is marked
 * Serializable, so .NET serialization, such as the binary formatter behind ViewState and
 * out-of-process session state, can store whole instances.
 */
using System;

namespace framework_business
{
    #region Modules, notes, attachments, content

    /// <summary>
    /// Serializable makes every public and private field part of the serialized form, so renaming
    /// or retyping a property changes what older serialized copies can be read back as.
    /// </summary>
    [Serializable]
    public class oModule
    {
        public enum modules
        {
            /// <summary>
            /// Same value, 10, as pNums.Module.SurfaceApp and AppModule.Surface.
            /// </summary>
            surface = 10
        }

        public int recId { get; set; }
        /// <summary>
        /// Defaults of empty rather than null let callers concatenate or compare these strings
        /// without null checks.
        /// </summary>
        public string module { get; set; } = "";
        public string control { get; set; } = "";
        public string objectName { get; set; } = "";
        public bool isActive { get; set; }
        public bool isPicklist { get; set; }
    }

    [Serializable]
    public class oNote
    {
        public int recId { get; set; }
        public int moduleId { get; set; }
        public int typeId { get; set; }
        public int entityId { get; set; }
        public int userIdSaved { get; set; }
        public string title { get; set; } = "";
        public string caption { get; set; } = "";
        public string fieldName { get; set; } = "";
        public string customValue { get; set; } = "";
        /// <summary>
        /// A new note's date is 1 January 1900, not DateTime.MinValue, so code that tests for an
        /// unset date must compare against that value.
        /// </summary>
        public DateTime dateSaved { get; set; } = new DateTime(1900, 1, 1);
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oNoteType
    {
        public int recId { get; set; }
        public string customItem { get; set; } = "";
    }

    [Serializable]
    public class oAttachment
    {
        public int recId { get; set; }
        public int moduleId { get; set; }
        public int entityId { get; set; }
        public int typeId { get; set; }
        public string fieldName { get; set; } = "";
        public string folderName { get; set; } = "";
        public string fileName { get; set; } = "";
        public string display { get; set; } = "";
        public string sourcePath { get; set; } = "";
        public bool isActive { get; set; }
        public int userIdSaved { get; set; }
        public int userIdUpdated { get; set; }
        /// <summary>
        /// Both dates start at 1 January 1900 until set, so an unsaved attachment shows that date,
        /// not the current time.
        /// </summary>
        public DateTime dateSaved { get; set; } = new DateTime(1900, 1, 1);
        public DateTime dateUpdated { get; set; } = new DateTime(1900, 1, 1);
    }

    [Serializable]
    public class oContent
    {
        public int recId { get; set; }
        public string title { get; set; } = "";
        public string contentHTML { get; set; } = "";
        public bool isActive { get; set; }
    }

    [Serializable]
    public class oCanvas
    {
        public int recId { get; set; }
        public string name { get; set; } = "";
        public string display { get; set; } = "";
        public int surfaceId { get; set; }
        public string control { get; set; } = "";
    }

    [Serializable]
    public class oComposite
    {
        public int recId { get; set; }
        public string composite { get; set; } = "";
        public int canvasId { get; set; }
    }

    [Serializable]
    public class oImageMap
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
        public bool isActive { get; set; }
    }

    #endregion

    #region Medical

    [Serializable]
    public class oMedicalScheme
    {
        public int recId { get; set; }
        public string code { get; set; } = "";
        public string name { get; set; } = "";
    }

    [Serializable]
    public class oMedicalPatientVisitLog
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
        /// <summary>
        /// Sign-in and sign-out both start at 1 January 1900, so a visit without a sign-out still
        /// holds that value rather than null.
        /// </summary>
        public DateTime signInDate { get; set; } = new DateTime(1900, 1, 1);
        public DateTime signOutDate { get; set; } = new DateTime(1900, 1, 1);
    }

    [Serializable]
    public class oMedicalPatientDiagnosis
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    [Serializable]
    public class oMedicalPatientProcedureBooking
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    [Serializable]
    public class oMedicalPatientComplaints
    {
        public int recId { get; set; }
        public int surfaceItemId { get; set; }
    }

    #endregion

    #region Users and setup

    [Serializable]
    public class oUser
    {
        public int recId { get; set; }
        public string name { get; set; } = "";
        /// <summary>
        /// Held as plain ints, so any number fits; nothing here restricts them to the values the
        /// enums name.
        /// </summary>
        public int userType { get; set; }
        public int mimicUserType { get; set; }
    }

    [Serializable]
    public class ovUserShared
    {
        public int recId { get; set; }
        public string name { get; set; } = "";
        public string userDisplay { get; set; } = "";
        public string email { get; set; } = "";
    }

    /// <summary>The installation's settings row; code ("STUD-1", "GLOB-1", "SHOU-1") switches customer behaviour.</summary>
    [Serializable]
    public class oSetup
    {
        public int recId { get; set; }
        /// <summary>
        /// Compared as an exact, case-sensitive string; surfaceHandler.Parts, for example, checks
        /// for "STUD-1".
        /// </summary>
        public string code { get; set; } = "";
    }

    #endregion

    #region Values that are not stored

    [Serializable]
    public class oAge
    {
        /// <summary>
        /// Only whole years are kept.
        /// </summary>
        public int years { get; set; }
    }

    /// <summary>A stored-procedure argument: the parameter's name and its value.</summary>
    [Serializable]
    public class oDynamicParam
    {
        public string paramDisplayName { get; set; } = "";
        /// <summary>
        /// Typed as object so any value can be passed; it has no default and stays null until set.
        /// </summary>
        public object paramObject { get; set; }
    }

    #endregion
}
