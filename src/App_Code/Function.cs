/*
 * Looks up tested units by barcode and exports their reports. A barcode is normalized, then split
 * into a product code from the cached product table and a serial. The newest OK result is then
 * searched for on up to five bench databases. Results gathered in GlobalParam.glo_result become
 * one-page PDFs in Common and Russia folders under the session path, which are then zipped.
 * read_product_info and read_item_data must run first. Failures store a message and return 0.
 */
using System;
using System.Data;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

public class Function
{
    public void read_product_info()
    {
        GlobalParam.glo_product = DataBase.query(null, "select * from product");
    }

    public void read_item_data()
    {
        GlobalParam.glo_item = DataBase.query(null, "select * from item");
    }

    /// <summary>
    /// Stores the message for display and returns 0, so callers can return it directly.
    /// </summary>
    int fail(string message)
    {
        GlobalParam.glo_info = message;
        GlobalParam.info_valid = 1;
        return 0;
    }

    public int analy_barcode_format(ref String barcode)
    {
        // Trimming and upper-casing happen before the check and are written back through ref, so "
        // ab12 " becomes "AB12".
        barcode = barcode.Trim().ToUpper();
        if (!Regex.IsMatch(barcode, "^[A-Z0-9]+$"))
        {
            return fail("The barcode " + barcode + " may hold only letters and digits.");
        }
        return 1;
    }

    public int select_product_array(String barcode, ref int p_inx, ref String sn)
    {
        for (int i = 0; i < GlobalParam.glo_product.Rows.Count; i++)
        {
            string code = GlobalParam.glo_product.Rows[i]["code"].ToString();
            // The first row in table order whose code prefixes the barcode and leaves at least one
            // character wins: code AB with barcode AB123 gives sn 123, while a bare code matches
            // nothing.
            if (barcode.Length > code.Length && barcode.StartsWith(code))
            {
                p_inx = i;
                sn = barcode.Substring(code.Length);
                return 1;
            }
        }
        return 0;
    }

    public int retrieve_test_result(String barcode, int p_inx, String sn, ref int bench, ref String result_id, ref String product_id, ref String test_time, ref String station, ref String oper, ref String final_result)
    {
        // Benches are tried through glo_Con[0] to glo_Con[4]. The first one holding an OK row
        // wins, its newest row is taken, and bench is reported one-based.
        for (int i = 0; i < 5; i++)
        {
            DataTable table = DataBase.query(GlobalParam.glo_Con[i], "select * from result where product_id = @p0 and sn = @p1 and final_result = 'OK' order by test_time desc", GlobalParam.glo_product.Rows[p_inx]["product_id"].ToString(), sn);
            if (table.Rows.Count > 0)
            {
                DataRow row = table.Rows[0];
                bench = i + 1;
                result_id = row["result_id"].ToString();
                product_id = row["product_id"].ToString();
                test_time = row["test_time"].ToString();
                station = row["station"].ToString();
                oper = row["oper"].ToString();
                final_result = row["final_result"].ToString();
                return 1;
            }
        }
        return 0;
    }

    public int export_common_report()
    {
        return export_report(true, false);
    }

    public int export_russia_report()
    {
        return export_report(false, true);
    }

    public int export_double_report(int flag)
    {
        return export_report(true, true);
    }

    int export_report(bool common, bool russia)
    {
        // An empty folder path tells write_report to skip that variant.
        GlobalParam.glo_Source_Zip_filename = common ? GlobalParam.glo_User_Virtual_Path + "\\Common" : "";
        GlobalParam.glo_Source_Zip_russiafilename = russia ? GlobalParam.glo_User_Virtual_Path + "\\Russia" : "";
        try
        {
            for (int i = 0; i < GlobalParam.glo_result_count; i++)
            {
                test_result result = GlobalParam.glo_result[i];
                string items = "";
                // Item rows come from the same bench database the result was read from, hence
                // bench - 1.
                foreach (DataRow value in DataBase.query(GlobalParam.glo_Con[result.bench - 1], "select * from result_item where result_id = @p0", result.result_id).Rows)
                {
                    items += "\n" + GlobalParam.glo_item.Select("item_id = '" + value["item_id"] + "'")[0]["item_name"] + ": " + value["item_value"];
                }
                write_report(GlobalParam.glo_Source_Zip_filename, "Common.txt", result, items);
                write_report(GlobalParam.glo_Source_Zip_russiafilename, "Russia.txt", result, items);
            }
        }
        catch (Exception ex)
        {
            return fail("Export failed: " + ex.Message);
        }
        return 1;
    }

    void write_report(string folder, string template, test_result result, string items)
    {
        if (folder == "")
        {
            return;
        }
        // The template is a format string whose {0} to {8} receive barcode, product name, sn,
        // bench, test time, station, operator, final result and the item lines.
        string text = String.Format(File.ReadAllText(GlobalParam.glo_Report_Template_Path + "\\" + template), result.barcode, GlobalParam.glo_product.Rows[result.p_inx]["product_name"], result.sn, result.bench, result.test_time, result.station, result.oper, result.final_result, items);
        Directory.CreateDirectory(folder);
        write_pdf(folder + "\\" + result.barcode + ".pdf", text);
    }

    void write_pdf(string file, string text)
    {
        // Text starts at 50,800 with 15pt leading, and the ' operator moves down before each line,
        // so the first line sits at 785.
        string content = "BT /F1 11 Tf 50 800 Td 15 TL";
        foreach (string line in text.Split('\n'))
        {
            // Backslashes are escaped before parentheses so the escapes just added are not
            // doubled.
            content += " (" + line.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") '";
        }
        content += " ET";
        string[] objects = { "<< /Type /Catalog /Pages 2 0 R >>", "<< /Type /Pages /Kids [3 0 R] /Count 1 >>", "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 4 0 R >> >> /Contents 5 0 R >>", "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>", "<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream" };
        string pdf = "%PDF-1.4\n";
        string xref = "xref\n0 6\n0000000000 65535 f \n";
        for (int i = 0; i < objects.Length; i++)
        {
            // With ASCII text, lengths equal byte offsets, so object 1 sits at 0000000009 after
            // the 9-character header.
            xref += pdf.Length.ToString("D10") + " 00000 n \n";
            pdf += i + 1 + " 0 obj\n" + objects[i] + "\nendobj\n";
        }
        // startxref points at the xref table just after the last object; Size 6 counts five
        // objects plus free entry 0.
        File.WriteAllText(file, pdf + xref + "trailer\n<< /Size 6 /Root 1 0 R >>\nstartxref\n" + pdf.Length + "\n%%EOF\n", Encoding.ASCII);
    }

    public void WinrarZipFile(String source, String russia_source, String zipfile)
    {
        try
        {
            File.Delete(zipfile);
            using (ZipArchive zip = ZipFile.Open(zipfile, ZipArchiveMode.Create))
            {
                foreach (string folder in new string[] { source, russia_source })
                {
                    // An empty path adds nothing; each file is stored under its folder's name,
                    // such as Common/ABC123.pdf.
                    foreach (string file in folder == "" ? new string[0] : Directory.GetFiles(folder))
                    {
                        zip.CreateEntryFromFile(file, Path.GetFileName(folder) + "/" + Path.GetFileName(file));
                    }
                }
            }
        }
        catch (Exception ex)
        {
            fail("Zip failed: " + ex.Message);
        }
    }
}
