using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Security;
using System.Text;

public class List {

    /// <summary>
    /// The rows as &lt;records&gt; with one &lt;record&gt; a row, each column an attribute, for the
    /// pages' hover script.
    /// </summary>
    public string GenerationXML(DataTable dt) {
        StringBuilder xml = new StringBuilder("<records>");
        foreach (DataRow dr in dt.Rows) {
            xml.Append("<record");
            foreach (DataColumn dc in dt.Columns) {
                xml.Append(" " + dc.ColumnName + "=\"" + SecurityElement.Escape(dr[dc].ToString()) + "\"");
            }
            xml.Append("></record>");
        }
        return xml.Append("</records>").ToString();
    }

    /// <summary>
    /// Tables[0]: page pageIndex (20 rows a page) of the published documents of department
    /// departid in channel channelId (1, the root, means every channel); Tables[1]: RecordCount,
    /// PageCount, PageIndex.
    /// </summary>
    public DataSet getList(int pageIndex, int channelId, int departid) {
        return GetPage(pageIndex, channelId, departid, "");
    }

    /// <summary>
    /// As getList, with the documents of the departments whose fatherId is departid.
    /// </summary>
    public DataSet getList1(int pageIndex, int channelId, int departid) {
        return GetPage(pageIndex, channelId, departid, " or d.deptId in (select id from department where fatherId = @departid)");
    }

    private DataSet GetPage(int pageIndex, int channelId, int departid, string childDepartments) {
        string where = " from document d where d.StatusId = 9 and (@channelId = 1 or d.chanId = @channelId) and (d.deptId = @departid" + childDepartments + ")";
        string sql = "select id, title, template, pubtime, keywords, chanName, Field6 from (select l.*, row_number() over (order by pubtime desc, id desc) as rowNo from ("
            + "select d.id, d.title, d.template, case when Year(d.times)>1950 then d.times else d.pubtime end as pubtime, d.keywords, d.chanName, d.Field6" + where
            + ") l) p where rowNo > (@pageIndex - 1) * 20 and rowNo <= @pageIndex * 20 order by rowNo;"
            + "select count(*) as RecordCount, (count(*) + 19) / 20 as PageCount, @pageIndex as PageIndex" + where;
        DataSet ds = new DataSet();
        using (SqlConnection conn = new SqlConnection(ConfigurationManager.ConnectionStrings["Connection"].ConnectionString)) {
            SqlDataAdapter da = new SqlDataAdapter(sql, conn);
            da.SelectCommand.Parameters.AddWithValue("@pageIndex", pageIndex);
            da.SelectCommand.Parameters.AddWithValue("@channelId", channelId);
            da.SelectCommand.Parameters.AddWithValue("@departid", departid);
            da.Fill(ds);
        }
        return ds;
    }
}
