/*
 * Small enums grouped in holder classes, each naming only the values the code uses. Their numbers
 * line up with pNums: for example, SurfaceFieldType.ChildGrid, States.FieldType.ParentChild and
 * surfaceFieldType.RelationalObject are all 11, the same as pNums.FieldType.Repeater.
 */
namespace framework_business
{
    // The other vocabularies the variant files use. Field types take the ids of pNums.FieldType.

    public class Enums
    {
        public enum SurfaceFieldType
        {
            Number = 4,
            SurfaceDropDown = 6,
            DatePicker = 7,
            CheckBox = 8,
            ChildGrid = 11
        }

        public enum SurfaceGridOptionsEditType
        {
            Inline = 3
        }

        public enum DateType
        {
            MonthYear = 3
        }

        public enum UserType
        {
            Internal = 1
        }

        public enum ControlAction
        {
            /// <summary>
            /// FormField compares a field's actionType with this value (3) to decide whether to
            /// wrap the field in a divToggleView&lt;field&gt; div.
            /// </summary>
            Hide = 3
        }
    }

    public class States
    {
        public enum FieldType
        {
            Date = 7,
            ParentChild = 11
        }

        public enum GridEditType
        {
            SingleRow = 2
        }
    }

    public class utilities
    {
        public enum userType
        {
            general = 1
        }
    }

    public enum AppModule
    {
        Surface = 10,
        Note = 11
    }

    public enum surfaceFieldType
    {
        RelationalObject = 11,
        notes = 21,
        pagelink = 24
    }

    public enum eSurfaceControlType
    {
        Checkbox = 8,
        Note = 21
    }
}
