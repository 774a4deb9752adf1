/*
 * Lists the Atemplate records in a DataGrid for administrators and lets them delete any template
 * that is not the default. Page_Load checks the user's Class, sets localised column captions from
 * lang on the first load, and binds the grid. BindGrid reloads every row ordered by tSort. The
 * delete handler checks tDefault before it deletes, then clears the "template" cache and rebinds.
 * GetSortName turns a template kind key into its localised label.
 */
using System;
using System.Data;
using System.Collections;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Article.Admin
{
    public class Template : Article.Admin.BasePage
    {
        public Label myLabel;
        public HtmlForm myForm;
        public DataGrid MyDataGrid;
        public Hashtable ClassIndex;

        public void Page_Load(Object sender, EventArgs E)
        {
            lang = GetLanguage("admin_template.aspx");
            // Only users whose Class is 1 get a visible page; for anyone else nothing below runs.
            if (user.Class != 1) Page.Visible = false;
            else
            {
                // Clears a message left from an earlier request, so only the current action's
                // result shows.
                if (myLabel.Text != "") myLabel.Text = "";

                if (!Page.IsPostBack)
                {
                    ((HyperLinkColumn)(MyDataGrid.Columns[0])).Text = lang["modify_text"].ToString();
                    MyDataGrid.Columns[1].HeaderText = lang["header_name"].ToString();
                    MyDataGrid.Columns[2].HeaderText = lang["header_class"].ToString();
                    MyDataGrid.Columns[3].HeaderText = lang["header_file"].ToString();
                    MyDataGrid.Columns[4].HeaderText = lang["header_pic"].ToString();
                    MyDataGrid.Columns[5].HeaderText = lang["header_default"].ToString();
                    ((HyperLinkColumn)(MyDataGrid.Columns[6])).Text = lang["edit_text"].ToString();
                    ((ButtonColumn)(MyDataGrid.Columns[7])).Text = lang["delete_text"].ToString();

                    BindGrid();
                }
            }
        }

        public void MyDataGrid_Delete(Object sender, DataGridCommandEventArgs e)
        {
            string sqlStr;
            // The key of the clicked row, cast to int, picks the template to check and delete.
            int templateID = (int)MyDataGrid.DataKeys[e.Item.ItemIndex];
            sqlStr = "select tDefault from atemplate where templateid=" + templateID;
            myCommand.CommandText = sqlStr;
            myReader = myCommand.ExecuteReader();
            // If no row is found, the handler returns without a message and without rebinding.
            if (myReader.Read())
            {
                // A default template is never deleted: the handler reports this and returns before
                // the DELETE runs.
                if ((bool)myReader["tDefault"])
                {
                    myLabel.Text = lang["cant_edit_default_template"].ToString();
                    myReader.Close();
                    return;
                }
                myReader.Close();
            }
            else
            {
                myReader.Close();
                return;
            }

            sqlStr = "Delete from Atemplate where templateid=" + templateID;
            myCommand.CommandText = sqlStr;
            try
            {
                //将数据库中响应的记录删除 
                myCommand.ExecuteNonQuery();
                myLabel.Text = lang["delete_success"].ToString();
                // Cached template data is dropped only after a successful delete.
                ClearCache("template");
            }
            catch
            {
                // On failure the handler hides myForm and shows the failure text, and the grid is
                // still rebound below.
                myForm.Visible = false;
                myLabel.Text = lang["delete_fail"].ToString();
            }
            BindGrid();
        }

        public void MyDataGrid_ItemDataBound(Object sender, DataGridItemEventArgs e)
        {
            // Only data rows get the hover class swap, so header and footer rows keep their style.
            if ((e.Item.ItemType == ListItemType.Item) || (e.Item.ItemType == ListItemType.AlternatingItem))
            {
                e.Item.Attributes["onmouseover"] = "this.className='tdbg-dark';";
                e.Item.Attributes["onmouseout"] = "this.className='tdbg';";
            }
        }

        public void BindGrid()
        {
            string sqlStr;
            sqlStr = "select * from Atemplate order by tSort";
            // The select text goes on the shared myCommand before myAdapter fills the DataSet.
            myCommand.CommandText = sqlStr;
            DataSet myDataSet = new DataSet();
            myAdapter.Fill(myDataSet, "Admin");
            MyDataGrid.DataSource = myDataSet.Tables["Admin"].DefaultView;
            MyDataGrid.DataBind();
        }

        public string GetSortName(string s)
        {
            Hashtable ClassIndex = new Hashtable();
            ClassIndex["index"] = lang["template_index"];
            ClassIndex["list"] = lang["template_class"];
            ClassIndex["show"] = lang["template_news"];
            // A key other than index, list or show is absent from the Hashtable, so this returns
            // null.
            return (string)ClassIndex[s];
        }
    }
}
