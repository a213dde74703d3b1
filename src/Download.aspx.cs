/*
 * Sends the current session's Report.zip as a download and ends the response.
 */
using System;

public partial class Download : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        Response.AddHeader("Content-Disposition", "attachment; filename=Report.zip");
        Response.TransmitFile(GlobalParam.glo_User_Virtual_Path + "\\" + "Report.zip");
        Response.End();
    }
}
