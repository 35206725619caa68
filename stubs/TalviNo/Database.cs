// Stand-in for the TalviNo library, which no registry serves: only the members that
// src/Gpi.aspx.cs calls, written from that caller.
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.SqlClient;
using System.Web;

namespace TalviNo {

    public class TurnPageInfo {
        public DataTable Dt;
        public int Page;
        public string TurnPageContent;
    }

    public class Database {

        public DataTable SqlExecuteDataTable(string cnnStr, string sql) {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(cnnStr)) {
                new SqlDataAdapter(sql, conn).Fill(dt);
            }
            return dt;
        }

        /// <summary>
        /// Runs sql and keeps the rows of the page that the request's "page" value names (1 when
        /// absent or no number, the last page when past the end), showNumber rows a page.
        /// </summary>
        public TurnPageInfo SqlTurnPage(string cnnStr, string sql, int showNumber) {
            DataTable all = SqlExecuteDataTable(cnnStr, sql);
            int pageCount = Math.Max(1, (all.Rows.Count + showNumber - 1) / showNumber);
            HttpRequest request = HttpContext.Current.Request;
            int page;
            if (!int.TryParse(request.QueryString["page"], out page) || page < 1) {
                page = 1;
            }
            page = Math.Min(page, pageCount);
            TurnPageInfo info = new TurnPageInfo();
            info.Page = page;
            info.Dt = all.Clone();
            for (int i = (page - 1) * showNumber; i < Math.Min(all.Rows.Count, page * showNumber); i++) {
                info.Dt.ImportRow(all.Rows[i]);
            }
            info.TurnPageContent = "共" + all.Rows.Count + "条记录 第" + page + "/" + pageCount + "页 "
                + Link(request, 1, page, "首页") + " " + Link(request, Math.Max(1, page - 1), page, "上一页") + " "
                + Link(request, Math.Min(pageCount, page + 1), page, "下一页") + " " + Link(request, pageCount, page, "尾页");
            return info;
        }

        private static string Link(HttpRequest request, int target, int page, string text) {
            if (target == page) {
                return text;
            }
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
            query["page"] = target.ToString();
            return "<a href=\"" + HttpUtility.HtmlAttributeEncode(request.Path + "?" + query) + "\">" + text + "</a>";
        }
    }
}
