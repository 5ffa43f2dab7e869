/*
 * Supplies the surface control's data through properties that read ViewState first and otherwise
 * query the database through xData, filtered by the current surface's recId or by ParentSurfaceId.
 * A getter's database result is not stored back into ViewState, so each read while a slot is empty
 * runs the query again, and only the setters fill the slots. MainSurface and SuburbTable have only
 * getters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using framework_business;
using framework_library;
using Telerik.Web.UI;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using Microsoft.CSharp.RuntimeBinder;

public partial class controls_surface_surface : ISurfaceBase
{
    private bool mailSent = false;
    #region Properties

    public Dictionary<string, decimal> SurfaceGridTotals
    {
        get
        {
            // When nothing is stored, a new empty dictionary is returned each time, so entries
            // added to it are lost unless the caller assigns it back through the setter.
            if (ViewState["totalsDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)ViewState["totalsDictionary"];
        }
        set { ViewState["totalsDictionary"] = value; }
    }

    public Dictionary<string, decimal> SurfaceGridAverages
    {
        get
        {
            if (ViewState["averagesDictionary"] == null)
                return new Dictionary<string, decimal>();
            else
                return (Dictionary<string, decimal>)ViewState["averagesDictionary"];
        }
        set { ViewState["averagesDictionary"] = value; }
    }

    public oSurfaceGridOptions MainGridOptions
    {
        get
        {
            if (ViewState["mainGridOptions"]==null)
            {
                oSurfaceGridOptions ogi=new oSurfaceGridOptions();
                // The loop keeps the last matching row, so if several option rows share this
                // surfaceId the last one returned wins. With no match, a default-constructed
                // options object is returned.
                foreach (oSurfaceGridOptions ogiTemp in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceGridOptions), "surfaceId", SurfaceApp.recId.ToString(), "", "pal_", false))
                {
                    ogi=ogiTemp;
                }
                
                return ogi;
            }
            else
                return (oSurfaceGridOptions)ViewState["mainGridOptions"];

        }
        set { ViewState["mainGridOptions"]=value; }
    }

    public ArrayList MainSurface
    {
        get
        {
            if (ViewState["mainSurface"] == null)
                return xData.GetTypedByCriteriaSpecific("recId", typeof(oSurface), "recId", SurfaceApp.recId.ToString(), "", "pal_", false);
            else
                return (ArrayList)ViewState["mainSurface"];

        }

    }

    public DataTable MainFieldTable
    {
        get
        {
            // Criteria values pair with the comma-separated field names by position, so surface 12
            // gives "12,1".
            if (ViewState["mainFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive", SurfaceApp.recId.ToString() + ",1", "surfaceId", "pal_", false);
            else
                return (DataTable)ViewState["mainFieldTable"];
        }
        set { ViewState["mainFieldTable"]=value; }
    }

    public DataTable ChildFieldTable
    {
        get
        {
            // Unlike MainFieldTable, this filters on ParentSurfaceId and orders by sequence rather
            // than by surfaceId.
            if (ViewState["childFieldTable"] == null)
                return xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceField), "surfaceId,isActive",ParentSurfaceId.ToString() + ",1", "sequence", "pal_", false);
            else
                return (DataTable)ViewState["childFieldTable"];
        }
        set { ViewState["childFieldTable"] = value; }
    }

    public DataTable SuburbTable
    {
        get
        {
            if (ViewState["suburbTable"] == null)
            {
                DataTable dtblSuburbs = new DataTable();
                // Each pass replaces the table, so only the lookups of the last active Suburbs
                // category are returned. With no such category, the result is an empty table with
                // no columns.
                foreach (oSurfaceLookupCategory category in xData.GetTypedByCriteriaSpecific("recId", typeof(oSurfaceLookupCategory), "lookupCategory,isActive", "Suburbs,1", "", "pal_", false))
                {
                    dtblSuburbs = xData.GetTypedByCriteriaSpecificTable("recId", typeof(oSurfaceLookup), "categoryId,isActive", category.recId.ToString() + ",1", "", "pal_", false);
                }
                return dtblSuburbs;
            }
            else
                return (DataTable)ViewState["suburbTable"];
        }
    }

    #endregion
}
