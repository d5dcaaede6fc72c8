// Stand-in for AjaxControlToolkit's ModalPopupExtender (the package is not served): the popup panel
// is rendered hidden unless Show() was called, or its target button was clicked, in this request.
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        bool shown;

        public string TargetControlID { get; set; }

        public string PopupControlID { get; set; }

        public void Show()
        {
            shown = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Here a target click counts only after a postback, while the toolkit's extender opens
            // the popup in the browser without one.
            bool clicked = Page.Request.Form[NamingContainer.FindControl(TargetControlID).UniqueID] != null;
            ((WebControl)NamingContainer.FindControl(PopupControlID)).Style["display"] = shown || clicked ? "block" : "none";
        }
    }
}
