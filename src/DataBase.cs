using System.Configuration;
using System.Data;
using System.Data.SqlClient;

public class DataBase {

    /// <summary>
    /// Runs sql on the connection string "Connection" and fills dt, making a new table first
    /// when dt is null.
    /// </summary>
    public void GetTable(string sql, ref DataTable dt) {
        if (dt == null) {
            dt = new DataTable();
        }
        using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Connection"].ConnectionString)) {
            new SqlDataAdapter(sql, conn).Fill(dt);
        }
    }
}
