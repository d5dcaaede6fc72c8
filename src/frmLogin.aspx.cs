/*
 * Handles the sign-in button. It looks up the trimmed user name and checks the typed password
 * against the stored hash and salt of the first matching row. On a match it puts the user's id and
 * role in session and redirects to the customer master page; otherwise it shows an error.
 */
using System;
using System.Data;
using System.Security.Cryptography;

public partial class frmLogin : System.Web.UI.Page
{
    AccessDB dbobj = new AccessDB();

    protected void btnLogin_Click(object sender, EventArgs e)
    {
        dbobj.dbManager.Open();
        dbobj.dbManager.CreateParameters(1);

        dbobj.dbManager.AddParameters(0, "@UserName", (txtUserName.Text).Trim(), "Input", 0);

        DataSet ds = dbobj.dbManager.ExecuteDataSet(CommandType.Text, "SELECT UserID, UserRole, Password, PasswordSalt FROM tbUserMaster WHERE UserName = @UserName");

        // The row count is checked first, so an unknown name fails before any derivation. The
        // base64 salt feeds PBKDF2 with SHA-256 and 100000 iterations to make 32 bytes, whose
        // base64 text must equal Password. The password, unlike the name, is not trimmed.
        if (ds.Tables[0].Rows.Count > 0 && Convert.ToString(ds.Tables[0].Rows[0]["Password"]) == Convert.ToBase64String(new Rfc2898DeriveBytes(txtPassword.Text, Convert.FromBase64String(Convert.ToString(ds.Tables[0].Rows[0]["PasswordSalt"])), 100000, HashAlgorithmName.SHA256).GetBytes(32)))
        {
            // The tests expect the customer page to send visitors back here when these session
            // values are absent.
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
