/*
 * Enums that give names to the integer ids stored on surface fields, actions, grids, notes, users
 * and modules. Many names in one enum share a value, so a cast from an id matches every alias of
 * that value at once. A switch may use only one alias per value, because two case labels with the
 * same constant do not compile. Converting an aliased value to text gives just one of its names,
 * and that may not be the name written in the code, so store and compare these values as numbers.
 */
namespace framework_business
{
    /// <summary>
    /// The code's vocabularies. Every FieldType name carries the id of the field type it means
    /// (the surfacefieldtype rows); the src files use several names for one type. Where two such
    /// names meet in one switch, they are different types here.
    /// </summary>
    public class pNums
    {
        /// <summary>
        /// Every alias on a line means the same stored id. For example, casting 20 matches
        /// CheckList, Checkbox and rcRadio alike, so HasValue's CheckList case also covers a field
        /// declared as Checkbox.
        /// </summary>
        public enum FieldType
        {
            /// <summary>
            /// Id 1 is what IsTab tests, so any field of type 1 is treated as a tab, whichever of
            /// these names was used to create it.
            /// </summary>
            TabContainer = 1, Tab = 1, TabPanel = 1, Grouping = 1, FieldGroup = 1,
            /// <summary>
            /// IsGroup treats this id (2) as a group, together with SurfaceFieldType.ClosedSection
            /// (29).
            /// </summary>
            FieldPanel = 2,
            Text = 3, Textbox = 3, TextBox = 3, TextField = 3, rcTextBox = 3, fieldTypeText = 3,
            Number = 4, Integer = 4, Numeric = 4, NumbersOnly = 4, rcNumber = 4, fieldTypeNumber = 4,
            Decimal = 5, DecimalBox = 5, Currency = 5, rcDecimal = 5, fieldTypeMoney = 5,
            Lookup = 6, Dropdown = 6, DropDownList = 6, DropDown_Single_SF = 6, PickList = 6, Picklist = 6,
                Choice_Many_List = 6, rcPicker = 6, fieldTypeLookup = 6,
            Date = 7, DateTime = 7, Datefield = 7, Dateime = 7, DateDTF = 7, TelerikDate = 7,
                MultiEntryDate = 7, rcDate = 7, fieldTypeDate = 7,
            Boolean = 8, Bool = 8, CheckBox = 8, YesNo = 8, rcCheckBox = 8, fieldTypeBoolean = 8,
            TextArea = 9, RichTextBox = 9, Html_editor = 9, rcEditor = 9, fieldTypeMemo = 9,
            Heading = 10,
            /// <summary>
            /// Id 11 is the child-grid type that FormField and ViewFieldOrGrid build into a nested
            /// repeater over another surface's fields.
            /// </summary>
            Repeater = 11, ChildSurfaceGrid = 11, Child = 11, SurfaceRelated = 11, rcChildGrid = 11,
            SubHeading = 12,
            Label = 13, rcLabel = 13,
            Button = 14, rcButton = 14,
            MultiSelect = 15, MultiSelectLookup = 15, ListBox = 15, ListBox_Multi_SF = 15,
                Choice_Many_Checkbox_List = 15, rcPickerMulti = 15, fieldTypeLookupMulti = 15,
            Content = 16,
            Radio = 17, RadioButton = 17, YesNoRadio = 17, Choice_Single_Radio_Button_List = 17,
            File = 18, Document = 18,
            Image = 19,
            CheckList = 20, CheckBoxList = 20, Checkbox = 20, surface_multichoice = 20, RankedLookup = 20,
                rcRadio = 20,
            /// <summary>
            /// Id 21 is shared with SurfaceFieldType.Notes, surfaceFieldType.notes and
            /// eSurfaceControlType.Note; the grid and form give it a notes button.
            /// </summary>
            MandatoryProtectedField = 21, MultiButtonNotes = 21,
            HyperLink = 22,
            UIControl = 23,
            Composite = 24,
            Calculation = 25, TextboxEncrypted = 25, Readonly_textbox = 25, TextReadOnly = 25,
                ControlField = 25, rcSearchTextBox = 25,
            DateRange = 26, Surface_address = 26,
            Video = 27,
            /// <summary>
            /// Id 28 is the related-record type. FormField keeps its label without an input, and
            /// ViewField gives it separate label, value and image controls.
            /// </summary>
            SurfaceRelatedMultiple = 28, rcField = 28,
            Upload = 30, rcImage = 30,
            ThreeSplitLookup = 31, DropdownCascade = 31, rcLookup = 31,
            rcEMail = 32,
            AlphaNumeric = 33,
            Percentage = 34,
            PhoneNumber = 35,
            PhoneMobile = 36,
            FormattedDiagnosis = 37,
            MultiTextField = 38, DynLinkList = 38,
            TextList = 39,
            UrlList = 40,
            TependableList = 41,
            RadioButtonList = 42,
            MultiEntryBoolean = 43,
            RadEditor = 44,
            Module = 45, rcSimulator = 45,
            Json = 46,
            Record = 47,
            Tree = 48,
            Grid = 49,
            DataSourceGrid = 50,
            ParentSurfaceGrid = 51,
            ChildSurfaceList = 52,
            ParentHierarchy = 53,
            ParentChildHierarchy = 54,
            HTMLText = 55,
            Alert = 56,
            Linked_app = 57,
            At = 58,
            Map = 59,
            log_divider = 60,
            Tick = 61,
            Cross = 62,
            Back_To_Start_Screen = 63,
            Save_and_New = 64,
            Save_and_Back = 65,
            Check_for_response = 66,
            Print_Button = 67,
            Forgot_Password_Link = 68,
            Navigate_Referral = 69,
        }

        /// <summary>
        /// Fields and html share 1 with FieldType.Tab; ClosedSection (29) has no FieldType name and
        /// is reachable only through this enum.
        /// </summary>
        public enum SurfaceFieldType
        {
            Fields = 1,
            html = 1,
            Section = 2,
            Attachment = 18,
            Notes = 21,
            ClosedSection = 29
        }

        /// <summary>
        /// rcSum, SurfaceActionType.AggregationSum and SurfaceField_ActionType.Summative all carry
        /// 6.
        /// </summary>
        public enum ActionType
        {
            rcDivide = 1,
            rcSum = 6
        }

        public enum SurfaceActionType
        {
            AggregationSum = 6
        }

        public enum SurfaceField_ActionType
        {
            Branch = 1,
            Summative = 6,
            Code = 7
        }

        public enum SurfaceFieldActionType
        {
            GenerateStudyRegisterNumber = 7
        }

        /// <summary>
        /// None is 0, the default of the enum, so an unset edit type reads as None. Batch, Edit and
        /// GridEdit are all 3.
        /// </summary>
        public enum SurfaceGridEditType
        {
            None = 0,
            UserControl = 1,
            child = 1,
            GridRow = 2,
            GridEdit = 3,
            Batch = 3,
            Edit = 3
        }

        public enum DateType
        {
            YearOnly = 3
        }

        public enum AttachmentType
        {
            Image = 1,
            File = 2
        }

        /// <summary>
        /// Both names are 10, which is also oModule.modules.surface and AppModule.Surface.
        /// </summary>
        public enum Module
        {
            SurfaceApp = 10,
            Surfaces = 10
        }

        /// <summary>
        /// All three note kinds share 4, so they cannot be told apart by value.
        /// </summary>
        public enum NoteType
        {
            Notes = 4,
            SurfaceNew = 4,
            SurfaceEdit = 4
        }

        // Session["PatientType"]: 1 adult, 2 baby; the code only casts it.
        public enum PatientType
        {
        }

        public enum UserRole
        {
            Subject = 1
        }

        // Admin is the user who administers their own record: the one type whose records are linked to
        // them (UserRole.Subject) and who is kept on the form and steps through the wizard.
        public enum UserType
        {
            /// <summary>
            /// These ids are compared with the int values held on user records.
            /// </summary>
            Admin = 1,
            SuperUser = 2
        }

        public enum SurfacePageResults
        {
            /// <summary>
            /// The name carries its own value, 50.
            /// </summary>
            R50 = 50
        }
    }
}
