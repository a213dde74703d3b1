using System.Data;
using System.Data.SqlClient;

public struct test_result
{
    public int p_inx, bench;
    public string sn, result_id, product_id, test_time, station, oper, final_result, barcode;
}

public class GlobalParam
{
    public static string glo_message_Title, glo_Report_Template_Path, glo_7zsource_path, glo_info, glo_User_Virtual_Path, glo_Source_Zip_filename, glo_Source_Zip_russiafilename;
    public static int info_vaild, glo_result_count;
    public static SqlConnection[] glo_Con = new SqlConnection[10];
    public static test_result[] glo_result = new test_result[500];
    public static DataTable glo_product, glo_item;
}
