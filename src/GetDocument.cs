/*
 * Writes a JSON object whose Results array holds the ten newest documents with status 9, each with
 * ID, TITLE, Template and PUB as strings. Page_Load runs one DataBase.GetTable query, joins the
 * rows into JSON text by string concatenation and writes that text directly to the response. ToDBC
 * is a separate static helper that maps characters of a string by their numeric values.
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
public class GetDocument : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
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
        string ss = "{\"Results\":[";

        // When year(times) is under 1950 the pub column takes pubtime instead of times. Top 10
        // with order by id desc returns the ten highest ids.
        string str = "select top 10 id,title,template,case when year(times)<1950 then pubtime else times end as pub "
            + "from document where statusid=9 order by id desc";
        DataTable dt = new DataTable();
        DataBase db = new DataBase();
        db.GetTable(str, ref dt);
        // With no rows the loop is skipped, and the response is exactly {"Results":[]}.
        if (dt != null && dt.Rows.Count > 0) {
            for (int i = 0; i < dt.Rows.Count; i++) {
                // Only the first element is written without a leading comma, which keeps the array
                // valid JSON. Apart from that comma, both branches emit the same fields.
                if (i == 0) {
                    // Only title goes through JavaScriptStringEncode; id and template are inserted
                    // unencoded, and template is lowercased. PUB is parsed by Convert.ToDateTime
                    // and reformatted, so an empty or unparsable pub throws and nothing is
                    // written.
                    ss = ss + "{\"ID\":\"" + dt.Rows[i]["id"].ToString() + "\",\"TITLE\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i]["title"].ToString()) + "\"," +
                    "\"Template\":\"" + dt.Rows[i]["template"].ToString().ToLower() + "\",\"PUB\":\"" + Convert.ToDateTime(dt.Rows[i]["pub"].ToString()).ToString("yyyy-MM-dd") + "\"}";

                }
                else {
                    ss = ss + ",{\"ID\":\"" + dt.Rows[i]["id"].ToString() + "\",\"TITLE\":\"" + HttpUtility.JavaScriptStringEncode(dt.Rows[i]["title"].ToString()) + "\"," +
                    "\"Template\":\"" + dt.Rows[i]["template"].ToString().ToLower() + "\",\"PUB\":\"" + Convert.ToDateTime(dt.Rows[i]["pub"].ToString()).ToString("yyyy-MM-dd") + "\"}";
                }
            }
        }
        ss = ss + "]}";
        Response.Write(ss);
    }


    /// <summary>
    /// Returns a new string in which char 12288 becomes 32. Every char strictly between 65280 and
    /// 65375 is shifted down by 65248, so 65281 becomes 33 and 65374 becomes 126. All other chars
    /// are kept, and a null input throws at ToCharArray.
    /// </summary>
    protected static string ToDBC(string input) {
        char[] c = input.ToCharArray();
        for (int i = 0; i < c.Length; i++) {
            if (c[i] == 12288) {

                c[i] = (char)32;
                continue;
            }
            if (c[i] > 65280 && c[i] < 65375)
                c[i] = (char)(c[i] - 65248);
        }
        return new string(c);
    }
}
