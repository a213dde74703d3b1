/*
 * Runs SQL into DataTables on a new connection copied from the given one, or from the default
 * stored by setCon when the given one is null.
 */
using System.Data;
using System.Data.SqlClient;

public class DataBase
{
    static SqlConnection con;

    public static void setCon(SqlConnection connection)
    {
        con = connection;
    }

    public static DataTable query(SqlConnection connection, string sql, params string[] values)
    {
        SqlCommand command = new SqlCommand(sql, new SqlConnection((connection ?? con).ConnectionString));
        for (int i = 0; i < values.Length; i++)
        {
            // Values bind by position, so the first value fills @p0 and the second fills @p1.
            command.Parameters.AddWithValue("@p" + i, values[i]);
        }
        DataTable table = new DataTable();
        new SqlDataAdapter(command).Fill(table);
        return table;
    }
}
