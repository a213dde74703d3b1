/*
 * Checks credentials with forms authentication; a match marks the session and redirects to
 * Reports.aspx, otherwise an error message shows.
 */
using System;
using System.Web.Security;

public partial class Login : System.Web.UI.Page
{
    protected void login_Click(object sender, EventArgs e)
    {
        if (FormsAuthentication.Authenticate(user.Text, password.Text))
        {
            Session["AuthenticateUser"] = "Yes";
            Response.Redirect("Reports.aspx");
        }
        message.Text = "Wrong user name or password.";
    }
}
