/*
 * Renders the detail view of one document chosen by the request parameter i and fills public
 * string fields for the page to output. GetInfo runs a query joining document with template01,
 * keeps at most five keywords, and resolves the publisher by climbing the department tree in
 * getDepartment. It gets the channel path from a database function and then builds HTML links for
 * the document's attachments. getDepartment can empty keys, so it has to run after the keyword
 * step, which it does.
 */
using System;using System.IO;
using System.Data;
using System.Web;
using System.Web.Caching;
using System.Web.Compilation;
using System.Web.Hosting;
using System.Web.Instrumentation;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Xml.Serialization;

[System.Runtime.CompilerServices.CompilerGlobalScopeAttribute()]
public class T : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    
    /// <summary>
    /// Every display field starts as an empty string, so a missing or unknown id leaves them empty
    /// rather than null.
    /// </summary>
    public string IndexNo = "";

    public string CateGory = "";

    public string keys = "";

    public string publisher = "";

    public string pubtime = "";

    public string FileNo = "";

    public string Content = "";

    public string CodeId = "";

    public string title = "";

    public string departName = "";

    public string ChannelFullName = "";

    public string Accessories = "";

    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }
    
    protected ASP.global_asax ApplicationInstance {
        get {
            return ((ASP.global_asax)(this.Context.ApplicationInstance));
        }
    }

    protected void Page_Load(object sender, System.EventArgs e) {

        string strCodeId = "";
        // A missing i becomes an empty string. GetInfo still runs both queries, finds no rows and
        // leaves the defaults in place.
        if (Request["i"] != null) {
            strCodeId = Request["i"].Trim();
        }
        // CodeId is set before GetInfo, so it holds the trimmed parameter even when no document
        // matches.
        CodeId = strCodeId;
        GetInfo(strCodeId);
    }

    private void GetInfo(string id) {
        // Single quotes in id are doubled before it goes into the quoted literal. pubtime takes
        // times when its year is after 1950 and pubtime otherwise, so a year of exactly 1950 falls
        // back to pubtime.
        string strSql = "select d.chanid,d.deptid,[dbo].[getFullCateGory](d.chanid) CateGory,d.ChanName,d.title,t.field4 ,t.field5 as fileNo,d.keywords,d.publisher,d.field6 as indexNo,case when Year(d.times)>1950 then d.times else d.pubtime end as pubtime,t.Field6 as content "
                        + "from document d inner join template01 t on t.id=d.id where d.id='" + id.Replace("'", "''") + "'";
        DataTable dt = new DataTable();
        DataBase db = new DataBase();
        db.GetTable(strSql, ref dt);
        if (dt != null && dt.Rows.Count > 0) {
            IndexNo = dt.Rows[0]["indexNo"].ToString();
            CateGory = dt.Rows[0]["CateGory"].ToString();
            keys = dt.Rows[0]["keywords"].ToString();
            publisher = dt.Rows[0]["publisher"].ToString();
            // Convert.ToDateTime throws on an empty or unparsable value, so a row with a null
            // pubtime stops the page.
            pubtime = Convert.ToDateTime(dt.Rows[0]["pubtime"].ToString()).ToString("yyyy-MM-dd");
            Content = dt.Rows[0]["content"].ToString();
            // Keeps at most the first five comma-separated keywords, trimmed and rejoined; the
            // loop breaks once i reaches 5, so "a, b,c,d,e,f" becomes "a,b,c,d,e". A blank first
            // entry is replaced by the next one, so ",a" becomes "a".
            string[] sArrayKey = keys.Split(',');
            keys = "";
            for (int i = 0; i < sArrayKey.Length; i++) {
                if (i > 4) {
                    break;
                }
                if (keys.Trim().Length == 0) {
                    keys = sArrayKey[i].Trim();
                }
                else {
                    keys = keys + "," + sArrayKey[i].Trim();
                }
            }
            FileNo = dt.Rows[0]["fileNo"].ToString();
            title = dt.Rows[0]["title"].ToString();


            // The publisher read from the query is overwritten with the top-level department name.
            // ChanName is passed because getDepartment may empty keys, which is why this call
            // follows the keyword loop.
            departName = getDepartment(dt.Rows[0]["deptid"].ToString(),dt.Rows[0]["ChanName"].ToString().Trim());
            publisher = departName;
            ChannelFullName = getFullChannelName(dt.Rows[0]["chanid"].ToString().Trim());
        }

        // The null check below handles the case where the second GetTable call leaves dt null.
        dt = null;
        // Accessories keeps this placeholder when no attachment rows are found. The loop also
        // compares against it to tell whether a link is the first one and so needs no leading
        // <br/>.
        Accessories = "无";

        new DataBase().GetTable("select filename,showname,relpath from documentaccessory where fatherid='" + id.Trim().Replace("'", "''") + "' and edittype=0", ref dt);
        if (dt != null && dt.Rows.Count > 0)
        {
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                // The href is the trimmed relpath followed directly by the trimmed filename, with
                // no separator added, and then attribute-encoded. The link text is showname when
                // it is non-blank and filename otherwise, and is HTML-encoded.
                string strPath = HttpUtility.HtmlAttributeEncode(dt.Rows[i]["relpath"].ToString().Trim() + dt.Rows[i]["filename"].ToString().Trim());
                if (dt.Rows[i]["showname"].ToString().Trim() == "")
                {
                    if (Accessories == "无")
                    {
                        Accessories = "<a href=\"" + strPath + "\" target='_blank'>" + HttpUtility.HtmlEncode(dt.Rows[i]["filename"].ToString()) + "</a>";
                    }
                    else
                    {
                        Accessories = Accessories + "<br/><a href=\"" + strPath + "\" target='_blank'>" + HttpUtility.HtmlEncode(dt.Rows[i]["filename"].ToString()) + "</a>";
                    }
                }
                else
                {
                    if (Accessories == "无")
                    {
                        Accessories = "<a href=\"" + strPath + "\" target='_blank'>" + HttpUtility.HtmlEncode(dt.Rows[i]["showname"].ToString()) + "</a>";
                    }
                    else
                    {
                        Accessories = Accessories + "<br/><a href=\"" + strPath + "\" target='_blank'>" + HttpUtility.HtmlEncode(dt.Rows[i]["showname"].ToString()) + "</a>";
                    }
                }
            }
        }
    }

    /// <summary>
    /// Climbs the department tree recursively through fatherId until it reaches a row with depth 1,
    /// and returns that row's Name. If no row exists at some level, the result is an empty string.
    /// </summary>
    private string getDepartment(string id,string channelName) {
        string departName = "";
        string departid = "";
        string strSql = "select id,fatherId,Name,depth from department where id=" + id;
        DataTable dt = new DataTable();
        DataBase db = new DataBase();
        db.GetTable(strSql, ref dt);
        if (dt != null && dt.Rows.Count > 0) {
            if (dt.Rows[0]["depth"].ToString().Trim() == "1") {
                departName = dt.Rows[0]["Name"].ToString();
                departid = dt.Rows[0]["id"].ToString();
            }
            else {
                departName = getDepartment(dt.Rows[0]["fatherid"].ToString().Trim(),channelName);
            }
        }
        // departid is set only in the call that reached depth 1, so this test can only match
        // there. When that department's id is 6 and channelName is one of the listed names, the
        // page field keys is emptied.
        if (departid.Trim() == "6")
        {
            if (channelName.Trim() == "命令" || channelName.Trim() == "决定" || channelName.Trim() == "公告" ||
                channelName.Trim() == "通告" || channelName.Trim() == "通知" || channelName.Trim() == "通报" ||
                channelName.Trim() == "议案" || channelName.Trim() == "报告" || channelName.Trim() == "请示" ||
                channelName.Trim() == "批复" || channelName.Trim() == "意见" || channelName.Trim() == "函" || channelName.Trim() == "会议纪要")
            {
                keys = "";
            }
        }
        return departName;
    }

    /// <summary>
    /// Returns the trimmed first cell from dbo.getFullChannelName(channelId), or an empty string
    /// when no row comes back.
    /// </summary>
    private string getFullChannelName(string channelId) {
        string strSql = "select dbo.getFullChannelName(" + channelId + ")";
        DataTable dt = new DataTable();
        DataBase db = new DataBase();
        db.GetTable(strSql, ref dt);
        if (dt != null && dt.Rows.Count > 0) {
            return dt.Rows[0][0].ToString().Trim();
        }
        return "";
    }
}
