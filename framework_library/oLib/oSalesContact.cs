using System;
using System.Collections.Generic;

namespace framework_library.oLib
{
    /// <summary>The record the sales page opens (Session["sales"]) with its field values.</summary>
    [Serializable]
    public class oSalesContact
    {
        public int surfaceId { get; set; }
        public int surfaceItemId { get; set; }
        public Dictionary<string, string> fields { get; set; } = new Dictionary<string, string>();
    }
}
