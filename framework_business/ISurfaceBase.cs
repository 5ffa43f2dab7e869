using System;
using System.Web.UI;

namespace framework_business
{
    /// <summary>
    /// The base of the surface controls. A parent sets the public properties on the child it
    /// loads, and every control keeps its state here across postbacks. All of it lives in
    /// ViewState: values set before the control tracks state (the host page and PersistChildApp
    /// set them again on every request) are not saved, values the control changes later are.
    /// </summary>
    public abstract class ISurfaceBase : UserControl
    {
        // The data prefix the designer code passes to xData.
        protected string db = "pal_";

        #region Set by the parent

        public oSurface SurfaceApp
        {
            get { return Get<oSurface>("SurfaceApp"); }
            set { ViewState["SurfaceApp"] = value; }
        }

        public oSurfaceItem SurfaceAppItem
        {
            get { return Get<oSurfaceItem>("SurfaceAppItem"); }
            set { ViewState["SurfaceAppItem"] = value; }
        }

        public int SurfaceAppItemId
        {
            get { return Get<int>("SurfaceAppItemId"); }
            set { ViewState["SurfaceAppItemId"] = value; }
        }

        public int ParentSurfaceId
        {
            get { return Get<int>("ParentSurfaceId"); }
            set { ViewState["ParentSurfaceId"] = value; }
        }

        public int ParentSurfaceItemId
        {
            get { return Get<int>("ParentSurfaceItemId"); }
            set { ViewState["ParentSurfaceItemId"] = value; }
        }

        public bool IsChildSurface
        {
            get { return Get<bool>("IsChildSurface"); }
            set { ViewState["IsChildSurface"] = value; }
        }

        public bool IsSubChildSurface
        {
            get { return Get<bool>("IsSubChildSurface"); }
            set { ViewState["IsSubChildSurface"] = value; }
        }

        public bool IsClone
        {
            get { return Get<bool>("IsClone"); }
            set { ViewState["IsClone"] = value; }
        }

        #endregion

        #region Kept by the control

        public oSurfaceItem ChildAppItem
        {
            get { return Get<oSurfaceItem>("ChildAppItem"); }
            set { ViewState["ChildAppItem"] = value; }
        }

        public bool ChildIsView
        {
            get { return Get<bool>("ChildIsView"); }
            set { ViewState["ChildIsView"] = value; }
        }

        public bool ChildIsNew
        {
            get { return Get<bool>("ChildIsNew"); }
            set { ViewState["ChildIsNew"] = value; }
        }

        public bool ChildIsClone
        {
            get { return Get<bool>("ChildIsClone"); }
            set { ViewState["ChildIsClone"] = value; }
        }

        public string ActiveTabPanel
        {
            get { return Get<string>("ActiveTabPanel"); }
            set { ViewState["ActiveTabPanel"] = value; }
        }

        public int SurfaceAppGridEditTypeId
        {
            get { return Get<int>("SurfaceAppGridEditTypeId"); }
            set { ViewState["SurfaceAppGridEditTypeId"] = value; }
        }

        public int RowLimit
        {
            get { return Get<int>("RowLimit"); }
            set { ViewState["RowLimit"] = value; }
        }

        public int ChildParentSurfaceId
        {
            get { return Get<int>("ChildParentSurfaceId"); }
            set { ViewState["ChildParentSurfaceId"] = value; }
        }

        public int ChildParentSurfaceItemId
        {
            get { return Get<int>("ChildParentSurfaceItemId"); }
            set { ViewState["ChildParentSurfaceItemId"] = value; }
        }

        #endregion

        public oUser User
        {
            get
            {
                return handler.ReturnUser();
            }
            set
            {
                // The getter reads through the handler, not from this session key.
                Session["user"] = value;
            }
        }

        protected ASP.global_asax ApplicationInstance
        {
            get { return (ASP.global_asax)this.Context.ApplicationInstance; }
        }

        // Virtual with empty bodies: the form control overrides neither.
        public virtual void ReloadControl(oSurfaceItem item, bool isView, bool isNew, bool isPersisting = false)
        {
        }

        public virtual void SaveControl(bool finish, bool draft, bool closing)
        {
        }

        // A child sits in the host page's modal, not inside the control that opened it, so the host
        // hands the child's bubbled command (SaveParentSurfaceItem) on through here.
        public bool BubbleFromChild(object source, EventArgs args)
        {
            return OnBubbleEvent(source, args);
        }

        private T Get<T>(string key)
        {
            object value = ViewState[key];
            return value == null ? default(T) : (T)value;
        }
    }
}
