/*
 * Shared state for the pages: process-wide connections, paths and cached tables; per-thread
 * messages, export folders and results; and a per-session output path.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;

public struct test_result
{
    public int p_inx, bench;
    public string sn, result_id, product_id, test_time, station, oper, final_result, barcode;
}

public class GlobalParam
{
    public static string glo_message_Title, glo_Report_Template_Path, glo_7zsource_path;
    [ThreadStatic] public static string glo_info, glo_Source_Zip_filename, glo_Source_Zip_russiafilename;
    [ThreadStatic] public static int info_valid, glo_result_count;
    /// <summary>
    /// ThreadStatic fields skip initializers on other threads, so glo_result creates its 500-slot
    /// array lazily; glo_result_count says how many are filled.
    /// </summary>
    [ThreadStatic] static test_result[] result;
    public static SqlConnection[] glo_Con = new SqlConnection[10];
    public static test_result[] glo_result { get { return result ?? (result = new test_result[500]); } }
    public static string glo_User_Virtual_Path { get { return (string)HttpContext.Current.Session["path"]; } set { HttpContext.Current.Session["path"] = value; } }
    public static DataTable glo_product, glo_item;
}
