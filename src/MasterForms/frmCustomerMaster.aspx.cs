/*
 * Manages customer records on one page: it lists customers in a sortable, pageable grid, adds a
 * new customer, loads one into a popup for editing, updates it, and deletes the checked rows.
 * Every database call goes to the stored procedure sp_tbCustMaster through the shared dbobj, with
 * @flag choosing the operation (1 insert, 2 list, 3 fetch one, 4 update, 5 delete) and ten
 * parameters added at fixed positions. After a write, the code reads @ResultId, @OutParaID and
 * @OutParaTable back by index, writes an audit record on success and rebinds the grid. The sort
 * column and direction and the customer being edited are kept in ViewState between postbacks.
 */
using System;
using System.Data;

using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Data.SqlClient;


public partial class MasterForms_frmCustomerMaster : System.Web.UI.Page
{

    AccessDB dbobj = new AccessDB();

    protected void Page_Load(object sender, EventArgs e)
    {

        // The three checks send the user to the login page when the session is empty or lacks
        // UserId or UserRole. Response.Redirect(url) ends the response, so no later check or
        // binding runs.
        if (Session.Count == 0)
        {
            Response.Redirect("~/frmLogin.aspx");
        }


        if (Session["UserId"] == null)
        {
            Response.Redirect("~/frmLogin.aspx");
        }

        if (Session["UserRole"] == null)
        {
            Response.Redirect("~/frmLogin.aspx");
        }


        if (!Page.IsPostBack)
        {
            // Must be set on first load, because the sortOrder getter and every rebind call
            // ToString() on this entry.
            ViewState["sortOrder"] = "";
            BindUserList("", "");
            // Cleared here and filled by the grid's View command, which is the only source
            // fnUpdateUserdetails has for the customer id.
            this.ViewState["CustID"] = "";
        }
    }

    /// <summary>
    /// Reading this property flips the stored direction and returns the new value: "" or "asc"
    /// becomes "desc", and "desc" becomes "asc", so the first sort is descending. Only the Sorting
    /// handler reads it; the other rebinds read ViewState directly so the direction stays the same.
    /// </summary>
    public string sortOrder
    {
        get
        {

            if (ViewState["sortOrder"].ToString() == "desc")
            {
               ViewState["sortOrder"] = "asc";
             }
             else
             {
                ViewState["sortOrder"] = "desc";
             }
            return ViewState["sortOrder"].ToString();
        }
        set { ViewState["sortOrder"] = value; }
    }

    private void BindUserList(string sortExp, string sortDir)
    {
        // Clearing first means an empty or missing result leaves the grid empty instead of showing
        // the previous rows.
        gdvUserList.DataSource = null;
        gdvUserList.DataBind();

        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(10);

        // Flag 2 lists customers; the other inputs are blanks, and the output slots get
        // placeholder values with size 150.
        dbobj.dbManager.AddParameters(0, "@flag", 2, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@CustID", 0, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@CustNm", "", "Input", 0);
        dbobj.dbManager.AddParameters(3, "@CustAddress", "", "Input", 0);
        dbobj.dbManager.AddParameters(4, "@CustPhone", "", "Input", 0);
        dbobj.dbManager.AddParameters(5, "@CustEmail", "", "Input", 0);
        dbobj.dbManager.AddParameters(6, "@CustContactPerson", "", "Input", 0);
        dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);
        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbCustMaster");
        if (ds.Tables.Count > 0)
        {
            if (ds.Tables[0].Rows.Count > 0)
            {
                DataView dv = ds.Tables[0].DefaultView;
                // With no sort expression the rows stay in the order the procedure returned;
                // otherwise sortExp "CustNm" and sortDir "desc" give the sort string "CustNm
                // desc".
                if (sortExp != string.Empty)
                {
                    dv.Sort = string.Format("{0} {1}", sortExp, sortDir);
                }
                gdvUserList.DataSource = dv;
                gdvUserList.DataBind();
                lblMsg.Visible = false;
            }
            else
            {
                // The message label is shown when no rows or no table come back, and hidden only
                // after a successful bind.
                lblMsg.Visible = true;
            }
        }
        else
        {
            lblMsg.Visible = true;
        }

    }

    string stroperation="";
    int newcustid;

    private void fnSaveUserdetails()
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(10);

        // Flag 1 inserts; @CustID stays 0 and the trimmed form values supply the data, with the
        // email taken from txtUserName.
        dbobj.dbManager.AddParameters(0, "@flag", 1, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@CustID", 0, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@CustNm", (txtName.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(3, "@CustAddress", (txtAddress.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(4, "@CustPhone", (txtPhoneNo.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(5, "@CustEmail", (txtUserName.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(6, "@CustContactPerson", (txtCustContactPerson.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);

        dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbCustMaster");

        string msg = string.Empty;
        string sMsg = string.Empty;

        // Here @ResultId 1 means saved and 2 means the customer already exists; any other value
        // shows no message and does not rebind.
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[7].Value) == 1)
        {

            if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
            {
                newcustid = Convert.ToInt32(dbobj.dbManager.Parameters[8].Value.ToString().Trim());
            }
            if (dbobj.dbManager.Parameters[9].Value.ToString().Trim() != "")
            {
                stroperation = dbobj.dbManager.Parameters[9].Value.ToString().Trim();
            }

            clsFunction objFunction = new clsFunction();
            DateTime dtt = System.DateTime.Now;
            // The audit time is local time formatted as month/day/two-digit year with a 24-hour
            // clock.
            string auditDateTime = dtt.ToString("MM/dd/yy HH:mm");
            objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), auditDateTime, Convert.ToInt32(clsFunction.eActionCategory.CustomerMaster), newcustid, stroperation, Convert.ToInt32(clsFunction.eActionComment.AddNewCustomer), "Received");

            // Reads the stored sort values directly so the rebind keeps the current direction
            // instead of flipping it through sortOrder.
            BindUserList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
            msg = "New Record Saved Successfully. ";
            sMsg = "<script language=\"javascript\">alert('" + msg + "'); </script>";
            ScriptManager.RegisterStartupScript(Page, typeof(Page), "UserMessage", sMsg, false);



        }

        else if (Convert.ToUInt32(dbobj.dbManager.Parameters[7].Value) == 2)
        {
            BindUserList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
            msg = "Record Already Exists. ";
            sMsg = "<script language=\"javascript\">alert('" + msg + "'); </script>";
            ScriptManager.RegisterStartupScript(Page, typeof(Page), "UserMessage", sMsg, false);
           
        }
    }

    protected void btnSaveUser_Click(object sender, EventArgs e)
    {
        fnSaveUserdetails();
    }

    protected void gdvUserList_RowCommand(object sender, GridViewCommandEventArgs e)
    {

        // Other grid commands are ignored. The customer id from CommandArgument is kept in
        // ViewState as a string, and the popup is shown after the fields are filled.
        if (e.CommandName.Trim() == "View")
        {
            int CustID = Convert.ToInt32(e.CommandArgument);
            this.ViewState["CustID"] = Convert.ToString(CustID);
            GetUserDetails(CustID);
            mdlPopupUpdateUser.Show();
        }

    }


    /// <summary>
    /// Flag 3 fetches one customer and may return several rows. The loop overwrites the edit boxes
    /// on each pass, so the last row's values stay. If any row's Status is one of the five listed
    /// values, all five boxes are disabled: for rows with Status "" and "Tested" the boxes are
    /// read-only. With a table but no rows, the boxes are enabled and keep their earlier text. With
    /// no table, both text and enabled state stay unchanged.
    /// </summary>
    private void GetUserDetails(int CustID)
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(10);

        dbobj.dbManager.AddParameters(0, "@flag", 3, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@CustID", CustID, "Input", 0);
        dbobj.dbManager.AddParameters(2, "@CustNm", "", "Input", 0);
        dbobj.dbManager.AddParameters(3, "@CustAddress", "", "Input", 0);
        dbobj.dbManager.AddParameters(4, "@CustPhone", "", "Input", 0);
        dbobj.dbManager.AddParameters(5, "@CustEmail", "", "Input", 0);
        dbobj.dbManager.AddParameters(6, "@CustContactPerson", "", "Input", 0);
        dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);

        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.StoredProcedure, "sp_tbCustMaster");

        bool jobInProgress = false;

        if (ds.Tables.Count > 0)
        {

            if (ds.Tables[0].Rows.Count > 0)
            {
                for (int i = 0; i < ds.Tables[0].Rows.Count; i++)
                {
                    if (Convert.ToString(ds.Tables[0].Rows[i]["Status"]) != "")
                    {
                        if (Convert.ToString(ds.Tables[0].Rows[i]["Status"]) == "Assigned" || Convert.ToString(ds.Tables[0].Rows[i]["Status"]) == "ReAssigned" || Convert.ToString(ds.Tables[0].Rows[i]["Status"]) == "Tested" || Convert.ToString(ds.Tables[0].Rows[i]["Status"]) == "Released" || Convert.ToString(ds.Tables[0].Rows[i]["Status"]) == "ReleasedAndPrinted")
                        {
                            if (jobInProgress == false)
                            {
                                jobInProgress = true;
                            }
                        }
                    }

                    txtUpdateName.Text = Convert.ToString(ds.Tables[0].Rows[i]["CustNm"]).Trim();
                    txtUpdateAddress.Text = Convert.ToString(ds.Tables[0].Rows[i]["CustAddress"]).Trim();
                    txtUpdatePhoneNo.Text = Convert.ToString(ds.Tables[0].Rows[i]["CustPhone"]).Trim();
                    txtUpdateUserName.Text = Convert.ToString(ds.Tables[0].Rows[i]["CustEmail"]).Trim();
                    txtUpdateCustContactPerson.Text = Convert.ToString(ds.Tables[0].Rows[i]["CustContactPerson"]).Trim();
                }
            }

            if (jobInProgress == false)
            {
                txtUpdateName.Enabled = true;
                txtUpdateAddress.Enabled = true;
                txtUpdatePhoneNo.Enabled = true;
                txtUpdateUserName.Enabled = true;
                txtUpdateCustContactPerson.Enabled = true;
            }
            else
            {
                txtUpdateName.Enabled = false;
                txtUpdateAddress.Enabled = false;
                txtUpdatePhoneNo.Enabled = false;
                txtUpdateUserName.Enabled = false;
                txtUpdateCustContactPerson.Enabled = false;
            }
        }
    }

    private void fnUpdateUserdetails()
    {

        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(8);


        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(10);

        // Flag 4 updates the customer whose id the View command stored in ViewState, using the
        // values from the popup's edit boxes.
        dbobj.dbManager.AddParameters(0, "@flag", 4, "Input", 0);
        dbobj.dbManager.AddParameters(1, "@CustID", Convert.ToInt32(this.ViewState["CustID"]), "Input", 0);
        dbobj.dbManager.AddParameters(2, "@CustNm", (txtUpdateName.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(3, "@CustAddress", (txtUpdateAddress.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(4, "@CustPhone", (txtUpdatePhoneNo.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(5, "@CustEmail", (txtUpdateUserName.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(6, "@CustContactPerson", (txtUpdateCustContactPerson.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
        dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
        dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);

        dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbCustMaster");

        string msg = string.Empty;
        string sMsg = string.Empty;

        // Only @ResultId 1 is handled: it triggers the audit, rebind and message. Any other value
        // leaves the stored id in place and shows nothing.
        if (Convert.ToUInt32(dbobj.dbManager.Parameters[7].Value) == 1)
        {

            if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
            {
                newcustid = Convert.ToInt32(dbobj.dbManager.Parameters[8].Value.ToString().Trim());
            }
            if (dbobj.dbManager.Parameters[9].Value.ToString().Trim() != "")
            {
                stroperation = dbobj.dbManager.Parameters[9].Value.ToString().Trim();
            }

            clsFunction objFunction = new clsFunction();
            DateTime dtt = System.DateTime.Now;
            string auditDateTime = dtt.ToString("MM/dd/yy HH:mm");
            objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), auditDateTime, Convert.ToInt32(clsFunction.eActionCategory.UpdateCustomerMaster), newcustid, stroperation, Convert.ToInt32(clsFunction.eActionComment.UpdateCustomer), "Received");

            BindUserList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
            hdnpwd.Value = string.Empty;
            // Clearing the id after success means a later update click has no stored customer
            // until View is used again.
            this.ViewState["CustID"] = "";

            msg = "Record Updated Successfully. ";
            sMsg = "<script language=\"javascript\">alert('" + msg + "'); </script>";
            ScriptManager.RegisterStartupScript(Page, typeof(Page), "UserMessage", sMsg, false);
        }
    }



    protected void btnUpdate_Click(object sender, EventArgs e)
    {
        fnUpdateUserdetails();
    }



    /// <summary>
    /// Checks only the rows on the current grid page. For each checked row, the customer id comes
    /// from the grid's DataKeys, and a delete with flag 5 is run.
    /// </summary>
    protected void btnDeleteUser_Click(object sender, EventArgs e)
    {
        string strmsg = "";
        string strerr = "";

        foreach (GridViewRow gvRow in gdvUserList.Rows)
        {
            CheckBox chkRow = (CheckBox)gvRow.FindControl("Chk");
            if (chkRow.Checked)
            {

                int CustID = Convert.ToInt32(gdvUserList.DataKeys[gvRow.RowIndex].Value.ToString());

                try
                {

                    dbobj.dbManager.Open();
                    dbobj.dbManager.CreateParameters(10);

                    dbobj.dbManager.AddParameters(0, "@flag", 5, "Input", 0);
                    dbobj.dbManager.AddParameters(1, "@CustID", CustID, "Input", 0);
                    dbobj.dbManager.AddParameters(2, "@CustNm", "", "Input", 0);
                    dbobj.dbManager.AddParameters(3, "@CustAddress", "", "Input", 0);
                    dbobj.dbManager.AddParameters(4, "@CustPhone", "", "Input", 0);
                    dbobj.dbManager.AddParameters(5, "@CustEmail", "", "Input", 0);
                    dbobj.dbManager.AddParameters(6, "@CustContactPerson", "", "Input", 0);
                    dbobj.dbManager.AddParameters(7, "@ResultId", 0, "Output", 0);
                    dbobj.dbManager.AddParameters(8, "@OutParaID", "inoutparam", "Output", 150);
                    dbobj.dbManager.AddParameters(9, "@OutParaTable", "inoutparam", "Output", 150);

                    dbobj.dbManager.ExecuteNonQuery(CommandType.StoredProcedure, "sp_tbCustMaster");



                    // For deletes, success is @ResultId "0", compared as a string, unlike the
                    // insert and update paths where 1 means success. Any other value adds the
                    // row's name to the in-use list.
                    if (dbobj.dbManager.Parameters[7].Value.ToString().Trim() == "0")
                    {

                        if (dbobj.dbManager.Parameters[8].Value.ToString().Trim() != "")
                        {
                            newcustid = Convert.ToInt32(dbobj.dbManager.Parameters[8].Value.ToString().Trim());
                        }
                        if (dbobj.dbManager.Parameters[9].Value.ToString().Trim() != "")
                        {
                            stroperation = dbobj.dbManager.Parameters[9].Value.ToString().Trim();
                        }

                        clsFunction objFunction = new clsFunction();
                        DateTime dtt = System.DateTime.Now;
                        string auditDateTime = dtt.ToString("MM/dd/yy HH:mm");
                        objFunction.Insert_AuditData(Convert.ToInt32(Session["UserId"]), auditDateTime, Convert.ToInt32(clsFunction.eActionCategory.DeleteCustomerMaster), newcustid, stroperation, Convert.ToInt32(clsFunction.eActionComment.DeleteCustomer), "Received");
                    }

                    else
                    {
                        // The names shown in the link buttons are joined with commas: "A", then
                        // "A,B".
                        if (strmsg == "")
                        {
                            strmsg = ((LinkButton)gvRow.FindControl("lnkName")).Text;
                        }
                        else
                        {
                            strmsg = strmsg + "," + ((LinkButton)gvRow.FindControl("lnkName")).Text;
                        }
                    }
                }
                catch (Exception)
                {
                    strerr = (strerr == "" ? "" : strerr + ",") + ((LinkButton)gvRow.FindControl("lnkName")).Text;
                }
            }

        }
        string msg = string.Empty;
        string sMsg = string.Empty;
        // Builds the message from both lists. With strmsg "A" and no errors, it reads "Cannot
        // Delete A Because It is in used". With only an error on "B", it reads "Error Deleting B.
        // " and the success text is dropped. With both, the error part comes first, followed by
        // the in-use part.
        if (strmsg == "")
        {
            msg = "Record Deleted Successfully. ";
        }
        else
        {
            msg = "Cannot Delete " + strmsg + " Because It is in used";
        }
        if (strerr != "")
        {
            msg = "Error Deleting " + strerr + ". " + (strmsg == "" ? "" : msg);
        }

        // The text includes customer names from the grid, so it is encoded for a JavaScript string
        // before being placed inside the quotes.
        sMsg = "<script language=\"javascript\">alert('" + System.Web.HttpUtility.JavaScriptStringEncode(msg) + "'); </script>";
        ScriptManager.RegisterStartupScript(Page, typeof(Page), "UserMessage", sMsg, false);

        // Rebinds after all deletions so removed customers disappear, keeping the current sort
        // direction.
        BindUserList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());


    }


    protected void btnAddUser_Click(object sender, EventArgs e)
    {

    }
    protected void gdvUserList_Sorting(object sender, GridViewSortEventArgs e)
    {
        // The expression is stored for later rebinds. Reading sortOrder then flips the direction
        // whichever column was clicked: clicking "CustNm" twice gives "desc" then "asc", and
        // clicking a different column continues the alternation.
        ViewState["sortExp"] = e.SortExpression;
        BindUserList(e.SortExpression, sortOrder);
    }
    protected void gdvUserList_PageIndexChanging(object sender, GridViewPageEventArgs e)
    {
        // The new page index must be set before rebinding, and the stored sort is reused so paging
        // keeps the current order.
        gdvUserList.PageIndex = e.NewPageIndex;
        BindUserList(Convert.ToString(ViewState["sortExp"]), ViewState["sortOrder"].ToString());
    }
    protected void gdvUserList_RowCreated(object sender, GridViewRowEventArgs e)
    {
        // Only data rows in the normal or alternate state are handled. Each row checkbox in cell 1
        // calls the client function ChildClick with the header ChkAll checkbox's client id.
        if (e.Row.RowType == DataControlRowType.DataRow)
        {
            if ((e.Row.RowState == DataControlRowState.Normal || e.Row.RowState == DataControlRowState.Alternate))
            {
                CheckBox chkRow = (CheckBox)e.Row.Cells[1].FindControl("Chk");
                CheckBox chkAllhead = (CheckBox)gdvUserList.HeaderRow.FindControl("ChkAll");
                chkRow.Attributes["onclick"] = string.Format("javascript:ChildClick(this,'{0}');", chkAllhead.ClientID);
            }
        }
    }
}
