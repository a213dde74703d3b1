/*
 * An ASP.NET Web Forms page that, for a session marked "Yes", loads shared database connections
 * and lookup data and then turns a pasted list of barcodes into exported test reports. Each
 * barcode is checked, resolved to a product index and serial number, and matched to a test result
 * held in GlobalParam.glo_result. One of three export routines then runs, chosen by the Common and
 * Russia checkboxes, and the output is zipped into a per-request folder and offered through
 * Download.aspx. Errors pass through GlobalParam.glo_info and info_valid, which MessageBox shows
 * as an alert and then clears.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public partial class Reports : System.Web.UI.Page
{

    Function function = new Function();
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on first load, and also on any postback from a session not marked "Yes", so such a
        // postback still reaches the redirect below.
        if (!Page.IsPostBack || !"Yes".Equals(Session["AuthenticateUser"]))
        {
            if ((Session["AuthenticateUser"] != null) && (Session["AuthenticateUser"].ToString().CompareTo("Yes") == 0))
            {
                //initial the global variables
                GlobalParam.glo_message_Title = "Northwind Meter Test Report Export System";
                // GlobalParam is reached through the type, so these connections and paths are
                // shared by every request rather than held per page.
                GlobalParam.glo_Con[0] = new System.Data.SqlClient.SqlConnection(ConfigurationManager.ConnectionStrings["glo_Con1"].ToString());
                GlobalParam.glo_Con[1] = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["glo_Con2"].ToString());
                GlobalParam.glo_Con[2] = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["glo_Con3"].ToString());
                GlobalParam.glo_Con[3] = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["glo_Con4"].ToString());
                GlobalParam.glo_Con[4] = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["glo_Con5"].ToString());
                GlobalParam.glo_Con[9] = new System.Data.SqlClient.SqlConnection(System.Configuration.ConfigurationManager.ConnectionStrings["glo_Con6"].ToString());


                // Slot 9 is handed to DataBase before the two reads below run.
                DataBase.setCon(GlobalParam.glo_Con[9]);

                function.read_product_info();
                function.read_item_data();

                GlobalParam.glo_Report_Template_Path = MapPath("~");
                GlobalParam.glo_7zsource_path = MapPath("~\\bin\\7z64.dll");
            }
            else
            {
                Response.Redirect("Login.aspx");
            }
        }
    }

    /// <summary>
    /// The alert script also sends the browser back to Reports.aspx. Because the key is always
    /// "message", only the first call in a request registers a script and later calls add nothing.
    /// Clearing glo_info and info_valid keeps the same text from being shown twice.
    /// </summary>
    private void MessageBox(String msg)
    {
        ClientScript.RegisterStartupScript(GetType(), "message",
                             "<script language='javascript' defer>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');window.location='Reports.aspx';</script>");


        GlobalParam.glo_info = "";
        GlobalParam.info_valid = 0;
    }

    protected void submit_Click(object sender, EventArgs e)
    {
        string SourceText;
        string[] List_Barcode;
        int retp, rets;
        String userip;
        int flag_export_file = 0, flag_retmsg = 0;
        SourceText = SNlist.Text.Trim();
        // Each CRLF line break becomes '@' before splitting, so "A1\r\nB2" gives ["A1","B2"]. An
        // empty box still gives one empty entry, and a barcode containing '@' is cut in two.
        SourceText = SourceText.Replace("\r\n", "@");

        List_Barcode = SourceText.Split('@');

        // glo_result has a fixed size and each barcode takes one slot in it.
        if (List_Barcode.Length > GlobalParam.glo_result.Length)
        {
            GlobalParam.glo_info = "The source list contains " + Convert.ToString(List_Barcode.Length) + " rows. At most " + Convert.ToString(GlobalParam.glo_result.Length) + " barcodes can be exported at a time. Please restart this operation with a shorter list.";
            MessageBox(GlobalParam.glo_info);
            return;
        }
        //creat a virtual folder to store the zip files and pdf files for each user
        userip = "virtual_file/v" + Request.UserHostAddress.Replace(":", ".") + Request.GetHashCode().ToString();
        GlobalParam.glo_User_Virtual_Path = MapPath(userip);

        if (!System.IO.Directory.Exists(GlobalParam.glo_User_Virtual_Path))
        {
            System.IO.Directory.CreateDirectory(GlobalParam.glo_User_Virtual_Path);
        }

        GlobalParam.glo_result_count = List_Barcode.Length;

        for (int i = 0; i < GlobalParam.glo_result_count; i++)
        {
            // The barcode is passed by ref, so this call may rewrite it before the lookups below
            // use it. Any result other than 1 stops the whole batch and resets the form.
            retp = function.analy_barcode_format(ref List_Barcode[i]);

            if (retp != 1)
            {
                if (GlobalParam.info_valid == 1)
                {
                    MessageBox(GlobalParam.glo_info);
                }
                init();
                return;
            }

            // A result of 0 stops the batch without calling init, so the pasted list stays in the
            // box for correcting.
            rets = function.select_product_array(List_Barcode[i], ref GlobalParam.glo_result[i].p_inx, ref GlobalParam.glo_result[i].sn);

            if (rets == 0)
            {
                GlobalParam.glo_info = "There are some format error in the " + Convert.ToString(i + 1) + " row of source lists. The wrong barcode is " + List_Barcode[i] + " . Please restart this operation after correct the error.";
                MessageBox(GlobalParam.glo_info);
                return;
            }

            // Fills the remaining fields of slot i. A result of 0 means no OK record was found for
            // that barcode.
            rets = function.retrieve_test_result(List_Barcode[i], GlobalParam.glo_result[i].p_inx, GlobalParam.glo_result[i].sn, ref GlobalParam.glo_result[i].bench, ref GlobalParam.glo_result[i].result_id, ref GlobalParam.glo_result[i].product_id, ref GlobalParam.glo_result[i].test_time, ref GlobalParam.glo_result[i].station, ref GlobalParam.glo_result[i].oper, ref GlobalParam.glo_result[i].final_result);

            if (rets == 0)
            {
                GlobalParam.glo_info = "There is no OK result records for the  " + Convert.ToString(i + 1) + " row (Barcode: " + List_Barcode[i] + " ) . Please restart this operation after correct the error.";
                MessageBox(GlobalParam.glo_info);
                return;
            }
            // The barcode is stored only after both lookups succeed.
            GlobalParam.glo_result[i].barcode = List_Barcode[i];
        }


        // If neither box is checked, no export runs and flag_export_file stays 0, so no zip is
        // built.
        if (Common.Checked && !Russia.Checked)
        {
            if (function.export_common_report() == 1)
            {
                flag_export_file = 1;
            }
            else
            {
                if (GlobalParam.info_valid == 1)
                {
                    MessageBox(GlobalParam.glo_info);
                }
                return;
            }
        }

        if (!Common.Checked && Russia.Checked)
        {
            if (function.export_russia_report() == 1)
            {
                flag_export_file = 1;
            }
            else
            {
                if (GlobalParam.info_valid == 1)
                {
                    MessageBox(GlobalParam.glo_info);
                }
                return;
            }
        }

        if (Common.Checked && Russia.Checked)
        {
            if (function.export_double_report(1) == 1)
            {
                flag_export_file = 1;
            }
            else
            {
                if (GlobalParam.info_valid == 1)
                {
                    MessageBox(GlobalParam.glo_info);
                }
                return;
            }

        }

        // Shows any message the export left behind on success.
        if (GlobalParam.info_valid == 1)
        {
            MessageBox(GlobalParam.glo_info);
            flag_retmsg = 1;
        }

        init();

        if (flag_export_file == 1)
        {
            // Both source files are packed into Report.zip inside this request's folder.
            function.WinrarZipFile(GlobalParam.glo_Source_Zip_filename, GlobalParam.glo_Source_Zip_russiafilename, GlobalParam.glo_User_Virtual_Path + "\\" + "Report.zip");

            if (GlobalParam.info_valid == 1)
            {
                MessageBox(GlobalParam.glo_info);
                return;
            }

            // An alert already registered sends the page back to Reports.aspx, so only the
            // download window is opened here.
            if (flag_retmsg == 1)
            {
                Response.Write("<script>;window.open('Download.aspx','_blank');</script>");
            }
            else
            {
                Response.Write("<script>;window.location='Reports.aspx';window.open('Download.aspx','_blank');</script>");
            }
        }
        init();
    }



    /// <summary>
    /// Restores the form defaults: Common checked, Russia unchecked, and an empty list.
    /// </summary>
    protected void init()
    {
         Common.Checked = true;
         Russia.Checked = false;
         SNlist.Text = "";
    }



    protected void lnkOut_Click(Object obj, EventArgs e)
    {
        // Setting "No" makes the next Page_Load send the user back to Login.aspx.
        Session["AuthenticateUser"] = "No";
        Response.Redirect("Login.aspx");
    }
}
