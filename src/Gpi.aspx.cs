/*
 * Builds a filtered document search results page. On first load it reads query-string values and
 * turns each supplied one into a condition on the document table, joined into a single WHERE
 * clause in a local string. GetChildren_Column recursively expands a channel id into its
 * descendant ids, so a column filter also matches documents in sub-channels. The finished query
 * and a page size go to the database helper. The rows it returns become numbered table rows
 * followed by a pager row, and the same rows are also rendered as XML into a label. With no
 * filter, nothing is queried.
 */
#region Using Directives

using System;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.XPath;
using System.Web;
using System.Collections.Generic;
using TalviNo;
#endregion

public partial class Search_Gpi : System.Web.UI.Page
{
    #region Application Code
    /// <summary>
    /// The database helper and connection string are shared by Page_Load and the recursive
    /// GetChildren_Column.
    /// </summary>
    private Database db = new Database();
    private string cnnStr = ConfigurationManager.ConnectionStrings["Connection"].ConnectionString;
    /// <summary>
    /// GetChildren_Column overwrites this field, so Page_Load assigns its final query only after
    /// the channel expansion has run.
    /// </summary>
    private string sql = "";
    private DataTable dt = new DataTable();
    #endregion

    #region Event Handling
    protected void Page_Load(object sender, EventArgs e)
    {
        // Everything below runs only on the first request, not on postbacks.
        if (!IsPostBack)
        {
            // Styles every cell of the existing first row, which acts as the header; result rows
            // added later do not get this style.
            foreach (TableCell headerCell in ResultTable.Rows[0].Cells)
            {
                headerCell.Attributes.Add("style", "background-image:url(images/20100729wj_xxgk_19.jpg);color:black");
            }
            string title;
            string pubTime;
            List list;
            string keyword = "";
            string title2 = "";
            string askcode = "";
            string fjsql = "";
            int year = 0;
            int columnId = 0;
            int deptId = 0;
            string columnName = "", docType = "";
            // The year, deptId and keyword parameters are read only when year is present. A
            // missing deptId converts to 0, while non-numeric text makes Convert.ToInt32 throw
            // FormatException.
            if (Request["year"] != null)
            {
                year = Convert.ToInt32(Request["year"]);
                deptId = Convert.ToInt32(Request["deptId"]);
                keyword = Request["keyword"] ?? "";
                // Every filter follows the same pattern: the first condition starts with where and
                // later ones with and. Single quotes are doubled so the text stays inside the SQL
                // literal; for example, O'Neil becomes like '%O''Neil%'.
                if (keyword != "")
                {
                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where d.title like '%" + keyword.Replace("'", "''") + "%'";
                    }
                    else
                    {
                        fjsql = fjsql + " and d.title like '%" + keyword.Replace("'", "''") + "%'";
                    }
                }
                // Zero or negative values add no condition. Year and deptId are integers, so they
                // go into the SQL unquoted.
                if (year > 0)
                {
                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where year(d.pubTime) = " + year;
                    }
                    else
                    {
                        fjsql = fjsql + " and year(d.pubTime) = " + year;
                    }
                }
                if (deptId > 0)
                {
                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where d.deptId = " + deptId;
                    }
                    else
                    {
                        fjsql = fjsql + " and d.deptId = " + deptId;
                    }
                }
            }
            // Title and askCode filter independently of year. When keyword and title are both
            // given, two like conditions on d.title are combined with and.
            if (Request["title"] != null || Request["askCode"] != null)
            {
                if (Request["title"] != null)
                {
                    title2 = Request["title"].ToString();
                }
                if (Request["askCode"] != null)
                {
                    askcode = Request["askCode"].ToString();
                }
                if (title2 != "")
                {
                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where d.title like '%" + title2.Replace("'", "''") + "%'";
                    }
                    else
                    {
                        fjsql = fjsql + " and d.title like '%" + title2.Replace("'", "''") + "%'";
                    }
                }
                if (askcode != "")
                {
                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where d.field6 like '%" + askcode.Replace("'", "''") + "%'";
                    }
                    else
                    {
                        fjsql = fjsql + " and d.field6 like '%" + askcode.Replace("'", "''") + "%'";
                    }
                }
            }

            // Column 1 adds no channel condition. Any other id is expanded to itself plus all its
            // descendants. For example, if channel 5 has children 7 and 8 and 7 has child 9,
            // GetChildren_Column(5) returns 7,9,8, and the filter becomes chanId in (7,9,8,5).
            if (Request["columnId"] != null)
            {
                string childrenColumn = "";
                columnId = Convert.ToInt32(Request["columnId"]);
                if (columnId != 1)
                {
                    childrenColumn = this.GetChildren_Column(columnId);
                    if (childrenColumn == "")
                    {
                        childrenColumn = columnId.ToString();
                    }
                    else
                    {
                        childrenColumn = childrenColumn + "," + columnId.ToString();
                    }

                    if (fjsql == "")
                    {
                        fjsql = fjsql + " where d.chanId in (" + childrenColumn + ")";
                    }
                    else
                    {
                        fjsql = fjsql + " and d.chanId in (" + childrenColumn + ")";
                    }
                }
            }
            // The subquery makes every channel with exactly this name match.
            if (Request["columnName"] != null)
            {
                columnName = Request["columnName"].ToString();                
                if (fjsql == "")
                {
                    fjsql = fjsql + " where d.chanId in (select id from Channel where name = '" + columnName.Replace("'","''") + "')";
                }
                else
                {
                    fjsql = fjsql + " and d.chanId in (select id from Channel where name = '" + columnName.Replace("'", "''") + "')";
                }
            }
            if (Request["docType"] != null)
            {
                docType = Request["docType"].ToString();                
                if (fjsql == "")
                {
                    fjsql = fjsql + " where d.ServerObject = '" + docType.Replace("'", "''") + "'";
                }
                else
                {
                    fjsql = fjsql + " and d.ServerObject = '" + docType.Replace("'", "''") + "'";
                }
            }
            // With no filter the page stops here, leaving only the header row. This also
            // guarantees the filter starts with where, so the appended "and d.StatusId = 9" forms
            // valid SQL.
            if (fjsql == "")
            {
                return;
            }
            int showNumber = 15;
            int titleLength = 30;

            // The date column is d.times when its year is after 1950, otherwise pubtime. The code
            // column comes from the left-joined Template01 row and is empty when there is none.
            // Only StatusId 9 documents are returned, newest first.
            sql = "select " + "d.id, d.title,d.template, case when Year(d.times)>1950 then d.times else d.pubtime end as pubtime, isNull(t.field5, '') code, d.keywords, d.deptId, d.chanName, d.Field6 from document d left join Template01 t on d.id = t.id" + fjsql + " and d.StatusId = 9 order by pubTime desc";
            // Fifteen rows per page are requested; the result is read back through Dt, Page and
            // TurnPageContent.
            TurnPageInfo turnPage = db.SqlTurnPage(cnnStr, sql, showNumber);            
            dt = turnPage.Dt;                
            TableRow tr;
            TableCell tc;

            if (dt.Rows.Count > 0)
            {
                // Numbering continues across pages; on page 3 with 15 rows per page, the first row
                // is numbered 31.
                int No = (turnPage.Page - 1) * showNumber;
                foreach(DataRow dr in dt.Rows)
                {                     
                    No++;                       
                    title = dr["title"].ToString();                                        
                    pubTime = dr["pubTime"].ToString();
                    // If the value does not parse as a date, the raw text is shown unchanged.
                    try
                    {
                        pubTime = Convert.ToDateTime(pubTime).ToString("yyyy-MM-dd");
                    }
                    catch
                    { }
                    // Titles over 30 characters keep their first 29 characters plus two dots, so a
                    // 40-character title is shown as 31 characters.
                    if (title.Length > titleLength)
                    {
                        title = title.Substring(0, titleLength - 1) + "..";
                    }
                    
                    
                    tr = new TableRow();
                    tr.Height = Unit.Pixel(15);
                    tr.HorizontalAlign = HorizontalAlign.Center;

                    tc = new TableCell();
                    tc.Attributes.Add("style", "background-color:#ffffff;color:#d30000");
                    tc.Text = No.ToString();
                    tr.Cells.Add(tc);
                    tc.Dispose();

                    tc = new TableCell();
                    tc.HorizontalAlign = HorizontalAlign.Left;
                    tc.Attributes.Add("style", "background-color:#ffffff;color:#d30000");
                    // The lower-cased template name picks the detail page: template01 links to
                    // t.aspx, template05 to t2.aspx, and anything else to t3.aspx. The anchor id
                    // is the document id, and the mouse events pass the anchor itself to the
                    // script functions.
                    if (dr["template"].ToString().ToLower() == "template01")
                    {
                        tc.Text = "<a href=\"t.aspx?i=" + dr["id"] + "\" id=\"" + dr["id"] + "\" target=\"_blank\" onmouseover=\"showRecordInfo_gpi(this);\" onmouseout=\"removeRecordInfo_gpi(this);\">" + title + "</a>";
                    }
                    else if (dr["template"].ToString().ToLower() == "template05")
                    {
                        tc.Text = "<a href=\"t2.aspx?i=" + dr["id"] + "\" id=\"" + dr["id"] + "\" target=\"_blank\" onmouseover=\"showRecordInfo_gpi(this);\" onmouseout=\"removeRecordInfo_gpi(this);\">" + title + "</a>";
                    }
                    else
                    {
                        tc.Text = "<a href=\"t3.aspx?i=" + dr["id"] + "\" id=\"" + dr["id"] + "\" target=\"_blank\" onmouseover=\"showRecordInfo_gpi(this);\" onmouseout=\"removeRecordInfo_gpi(this);\">" + title + "</a>";
                    }                        
                    tr.Cells.Add(tc);
                    tc.Dispose();

                    tc = new TableCell();
                    tc.Attributes.Add("style", "background-color:#ffffff;color:#d30000");
                    tc.Text = pubTime;
                    tr.Cells.Add(tc);
                    tc.Dispose();

                    tc = new TableCell();
                    tc.Attributes.Add("style", "background-color:#ffffff;color:#d30000");
                    tc.Text = dr["code"].ToString();
                    tr.Cells.Add(tc);
                    tc.Dispose();

                    ResultTable.Rows.Add(tr);
                    tr.Dispose();

                }

                //当前页
                tr = new TableRow();
                // The last row spans all four columns and carries the pager text.
                tr.Height = Unit.Pixel(15);
                tr.HorizontalAlign = HorizontalAlign.Center;

                tc = new TableCell();
                tc.ColumnSpan = 4;
                tc.Attributes.Add("style", "background-color:#ffffff;color:#d30000");
                tc.Text = turnPage.TurnPageContent;
                tr.Cells.Add(tc);
                tc.Dispose();

                ResultTable.Rows.Add(tr);
                tr.Dispose();

                list = new List();
                // The same page of rows is also converted to XML text for the label.
                xmlLabel.Text = list.GenerationXML(dt);
            }                        
        }        
    }
    #endregion
    #region Development Code
    #region Private Functions
    /// <summary>
    /// Returns a comma-separated list of all descendant channel ids in depth-first order, each
    /// child followed by its own descendants. It returns an empty string when the channel has no
    /// children, and it issues one query per channel visited.
    /// </summary>
    private string GetChildren_Column(int columnId)
    {
        string childrenColumn = "";

        try
        {
            sql = "select id from Channel where fatherId = " + Convert.ToString(columnId);

            // This local table shadows the page-level dt field, so the results table is not
            // affected.
            DataTable dt = db.SqlExecuteDataTable(cnnStr, sql);

            string grandchildrenColumn = "";

            foreach (DataRow dr in dt.Rows)
            {
                // The first id is added without a leading comma.
                childrenColumn = childrenColumn + ((childrenColumn == "") ? dr["id"] : ("," + dr["id"]));

                grandchildrenColumn = this.GetChildren_Column(Convert.ToInt32(dr["id"]));

                if (grandchildrenColumn != "")
                    childrenColumn = childrenColumn + "," + grandchildrenColumn;

            }

            dt.Clear();
            dt.Dispose();
        }
        catch (Exception ex)
        {
            // Any failure is rethrown as a plain Exception that carries only the original message.
            throw new Exception(ex.Message);
        }

        return childrenColumn;
    }
    #endregion
    #endregion
}
