/*
 * Captures the browser's local date and time when the page renders and reads it back on postback.
 * CreateChildControls emits a hidden input plus a script that fills it with year, zero-based
 * month, day, hour, minute and second, separated by commas. Value parses that posted field and
 * falls back to server time when the field is absent or fails to parse.
 */
using System;
using System.Web.UI;
using System.Text;

namespace WbControls
{
    public class ClientDateControl : Control, INamingContainer
    {
        public DateTime Value
        {
            get
            {
                EnsureChildControls();
                // Looks up the raw ID, which is the same name given to the hidden input.
                string s = Page.Request.Form[this.ID];
                if (s == null)
                {
                    return DateTime.Now;
                }

                String[] sDate = s.Split(',');
                try
                {
                    // The script sends zero-based months, so a posted month of 0 becomes 1
                    // (January).
                    return new DateTime(Int32.Parse(sDate[0]),Int32.Parse(sDate[1])+1,Int32.Parse(sDate[2]),Int32.Parse(sDate[3]),Int32.Parse(sDate[4]),Int32.Parse(sDate[5]));
                }
                catch
                {
                    return DateTime.Now;
                }
            }
        }
        protected override void CreateChildControls()
        {
            string id=this.ID;
            StringBuilder clientScript = new StringBuilder();
            clientScript.Append("<input type='hidden' name='");
            clientScript.Append(id);
            clientScript.Append("' id='");
            clientScript.Append(id);
            clientScript.Append("'>");
            clientScript.Append("\n<script language=javascript>\n d=new Date();");
            clientScript.Append("\ndocument.all.");
            clientScript.Append(id);
            clientScript.Append(".value=d.getFullYear()+\",\"+d.getMonth()+\",\"+d.getDate()+\",\"+ d.getHours() +\",\"+ d.getMinutes() +\",\"+ d.getSeconds();");
            clientScript.Append("\n</script>");
            this.Controls.Add(new LiteralControl(clientScript.ToString()));
        }
    }
}
