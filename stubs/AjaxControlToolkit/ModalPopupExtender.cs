// Stand-in for AjaxControlToolkit, which NuGet does not serve here: only the members that the
// specimen page uses. ModalPopupExtender shows and hides its popup panel with a line of client
// script; RoundedCornersExtender draws nothing.
using System;
using System.Web.UI;

namespace AjaxControlToolkit
{
    public class ModalPopupExtender : Control
    {
        private bool show;

        public string TargetControlID { get; set; }
        public string PopupControlID { get; set; }
        public string CancelControlID { get; set; }

        /// <summary>
        /// Opens the popup when this response reaches the browser, after a full or a partial postback.
        /// </summary>
        public void Show()
        {
            show = true;
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Registered on the page, so it runs after partial postbacks as well.
            string script = string.Format(
                "(function(){{var p=document.getElementById('{0}');" +
                "document.getElementById('{1}').onclick=function(){{p.style.display='';return false;}};" +
                "document.getElementById('{2}').onclick=function(){{p.style.display='none';return false;}};{3}}})();",
                ClientIdOf(PopupControlID), ClientIdOf(TargetControlID), ClientIdOf(CancelControlID),
                show ? "p.style.display='';" : "");
            ScriptManager.RegisterStartupScript(Page, typeof(ModalPopupExtender), ClientID, script, true);
        }

        private string ClientIdOf(string id)
        {
            return NamingContainer.FindControl(id).ClientID;
        }
    }

    public class RoundedCornersExtender : Control
    {
        public string TargetControlID { get; set; }
    }
}
