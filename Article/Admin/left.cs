/*
 * Each page load builds a constants object, then assigns the user.
 */
using System.Web;
using System.Web.Security;
using System.Web.UI;
using Talradex.Consts;

namespace Article.Admin
{
    public class Left : BasePage
    {
        public void Page_Load()
        {
            // MapPath("") yields the current request's physical folder.
            myConst = new MyConst(MapPath(""));
            this.user = NewUser();
        }
    }
}
