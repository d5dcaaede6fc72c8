using System;
using System.Data;

public partial class frmLogin : System.Web.UI.Page
{
    AccessDB dbobj = new AccessDB();

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(2);

        dbobj.dbManager.AddParameters(0, "@UserName", (txtUserName.Text).Trim(), "Input", 0);
        dbobj.dbManager.AddParameters(1, "@Password", txtPassword.Text, "Input", 0);

        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.Text, "SELECT UserID, UserRole FROM tbUserMaster WHERE UserName = @UserName AND Password = @Password");

        if (ds.Tables[0].Rows.Count > 0)
        {
            Session["UserId"] = ds.Tables[0].Rows[0]["UserID"];
            Session["UserRole"] = ds.Tables[0].Rows[0]["UserRole"];
            Response.Redirect("~/MasterForms/frmCustomerMaster.aspx");
        }
        else
        {
            lblMsg.Text = "Invalid User Name or Password. ";
        }
    }
}
