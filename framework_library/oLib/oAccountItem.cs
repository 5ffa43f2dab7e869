using System;
using System.Collections.Generic;

namespace framework_library.oLib
{
    /// <summary>The record a debtor enquiry opens (Session["account"]): whose it is and its field values.</summary>
    [Serializable]
    public class oAccountItem
    {
        public int surfaceId { get; set; }
        public int surfaceItemId { get; set; }
        public int userId { get; set; }
        public Dictionary<string, string> fields { get; set; } = new Dictionary<string, string>();
    }
}
