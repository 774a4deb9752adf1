/*
 * On load, fills the inherited lang field from the base page's GetLanguage lookup for this page.
 */
namespace Article.Admin {
    using System;
    using System.Web;
    using System.Data.SqlClient;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    
    public class Top : Article.Admin.BasePage {
        
        public void Page_Load(object sender, System.EventArgs E) {
            // The lookup is keyed by this page's file name, so a renamed .aspx needs this string
            // changed.
            this.lang = base.GetLanguage("admin_top.aspx");
        }
    }
}
