/*
 * Renders the detail page of one approval item chosen by the request parameter i, loading a
 * template05 row joined to its document row with status 9 into MainTable. GetInfo copies header
 * values into public strings and maps the coded Field2 to Field7 to fixed labels on Label
 * controls. It copies Field8 to Field15 unchanged into labels and table cells. It then turns the
 * pipe- and hash-delimited Field16 and Field17 into HTML table rows for specail and license.
 * Department and channel names come from getDepartment, which climbs the department tree, and
 * getFullChannelName; each runs its own query.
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
public class T2 : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.WebControls.Label Textbox1;
    
    protected System.Web.UI.WebControls.Label charge;
    
    protected System.Web.UI.WebControls.Label network;
    
    protected System.Web.UI.WebControls.Label apptype;
    
    protected System.Web.UI.WebControls.Label charactertype;
    
    protected System.Web.UI.WebControls.Label timelimittype;
    
    protected System.Web.UI.WebControls.Label fashiontype;
    
    protected System.Web.UI.WebControls.Label LegalLimit;
    
    protected System.Web.UI.WebControls.Label PromiseLimit;
    
    protected System.Web.UI.WebControls.Label Prejudication;
    
    protected System.Web.UI.HtmlControls.HtmlTableCell txtobject;
    
    protected System.Web.UI.HtmlControls.HtmlTableCell approvemainobject;
    
    protected System.Web.UI.HtmlControls.HtmlTableCell workSite;
    
    protected System.Web.UI.HtmlControls.HtmlTableCell TP05_Field14;
    
    protected System.Web.UI.HtmlControls.HtmlTableCell TP05_Field16;
    
    protected System.Web.UI.WebControls.Label specail;
    
    protected System.Web.UI.WebControls.Label license;
    
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    
    /// <summary>
    /// Public so the page can read the joined row; it is passed by ref to GetTable for filling.
    /// </summary>
    public System.Data.DataTable MainTable = new System.Data.DataTable();

    public string departName = "";

    public string ChannelFullName = "";

    public string IndexNo = "";

    public string CateGory = "";

    public string publisher = "";

    public string pubtime = "";

    public string FileNo = "";

    public string keys = "";

    public string title = "";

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
        // A missing i becomes an empty string, and the query then matches no row.
        if (Request["i"] != null) {
            strCodeId = Request["i"].Trim();
        }
        GetInfo(strCodeId);
    }

    private void GetInfo(string Id) {
        // Template05.* supplies Field1 to Field17, which are used below, and FileNo is selected as
        // an empty literal. pubtime takes times when its year is above 1950 and pubtime otherwise.
        string strSql = "select Template05.*,d.chanid,d.deptid,d.CateGory,d.title,d.keywords,d.publisher,d.field6 as indexNo,case when Year(d.times)>1950 then d.times else d.pubtime end as pubtime,'' as FileNo "
             + "from template05 inner join document d on d.id=template05.id where d.id='" + Id.Replace("'", "''") + "' and d.statusid=9";
        DataBase db = new DataBase();
        db.GetTable(strSql, ref MainTable);
        // Everything after this check reads row 0. With no matching row, every field and control
        // keeps the value it already had.
        if (MainTable != null && MainTable.Rows.Count > 0) {
            departName = getDepartment(MainTable.Rows[0]["deptid"].ToString());

            ChannelFullName = getFullChannelName(MainTable.Rows[0]["chanid"].ToString().Trim());
            IndexNo = MainTable.Rows[0]["indexNo"].ToString();
            CateGory = MainTable.Rows[0]["CateGory"].ToString();
            // The publisher from the query is replaced by the name of the top-level department.
            publisher = departName;
            // Convert.ToDateTime throws on an empty or unparsable pubtime, which stops the page.
            pubtime = Convert.ToDateTime(MainTable.Rows[0]["pubtime"].ToString()).ToString("yyyy-MM-dd");

            // Keeps only the first five comma-separated keywords, trimmed and rejoined with
            // commas; the loop breaks when i reaches 5.
            keys = MainTable.Rows[0]["keywords"].ToString();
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

            Textbox1.Text=MainTable.Rows[0]["Field1"].ToString();
            // For Field2 and Field3, exactly "0" after trimming gives the first label. Any other
            // value, including empty, gives the second.
            charge.Text = MainTable.Rows[0]["Field2"].ToString().Trim() == "0" ? "否" : "是";  //是否收费
            network.Text = MainTable.Rows[0]["Field3"].ToString().Trim() == "0" ? "否" : "是";
            // Only the exact, case-sensitive code GscApproveProject selects the first label; every
            // other value selects the second.
            apptype.Text = MainTable.Rows[0]["Field4"].ToString().Trim() == "GscApproveProject" ? "审批事项名称" : "目录名称";
            // Field5 has two recognised codes, compared case-sensitively, and anything else falls
            // through to the last label.
            if (MainTable.Rows[0]["Field5"].ToString().Trim() == "GovApprove")
            {
                charactertype.Text = "行政许可";
            }
            else if (MainTable.Rows[0]["Field5"].ToString().Trim() == "pubApprove")
            {
                charactertype.Text = "公共服务";
            }
            else
            {
                charactertype.Text = "其它";
            }
            // Only the exact codes instants for Field6 and locale for Field7 select the first
            // label. Every other value, including empty, selects the alternative.
            timelimittype.Text = MainTable.Rows[0]["Field6"].ToString().Trim() == "instants" ? "即办件" : "承诺件";
            fashiontype.Text = MainTable.Rows[0]["Field7"].ToString().Trim() == "locale" ? "现场办结" : "单位办结";
            LegalLimit.Text=MainTable.Rows[0]["Field8"].ToString().Trim();
            PromiseLimit.Text=MainTable.Rows[0]["Field9"].ToString().Trim();                                //办理时限
            Prejudication.Text = MainTable.Rows[0]["Field10"].ToString().Trim();
            // InnerHtml sets content without encoding, so Field11 to Field15 render any markup
            // they contain.
            txtobject.InnerHtml=MainTable.Rows[0]["Field11"].ToString().Trim();                                    //服务对象
            approvemainobject.InnerHtml = MainTable.Rows[0]["Field12"].ToString().Trim();
            workSite.InnerHtml=MainTable.Rows[0]["Field13"].ToString().Trim();                                                //办理地点
            TP05_Field14.InnerHtml=MainTable.Rows[0]["Field14"].ToString().Trim();
            // TP05_Field16 is filled from Field15. Field16 itself feeds the materials table below.
            TP05_Field16.InnerHtml=MainTable.Rows[0]["Field15"].ToString().Trim();
            //附带申请材料
            string strsshtml = "";
            // strsshtml collects the rows for specail from Field16 and sshtml collects the rows
            // for license from Field17. Both stay empty when no record qualifies.
            string sshtml = "";
            // The text goes through CommonClass.ReplaceSpecialChar with mode 2 before it is split
            // into records on |.
            string strText=CommonClass.ReplaceSpecialChar(MainTable.Rows[0]["Field16"].ToString().Trim(),2);
            string[] strAry1 = strText.Split('|');
            if (strAry1.Length > 0)
            {
                // n counts non-blank records, and it advances before the five-part check. A
                // non-blank record that does not split into exactly five parts is not shown but
                // still uses a number, so records A, B (three parts) and C produce rows numbered 1
                // and 3.
                int n = 0;
                for (int i = 0; i < strAry1.Length; i++)
                {
                    if (strAry1[i].Trim().Length > 0)
                    {
                        n++;
                        string strNo = "";
                        string strCby = "";
                        // The parts are used as follows: part 0 is the number column, part 2 is a
                        // form code, part 3 is shown as text, and part 4 is a feed code.
                        string[] str = strAry1[i].ToString().Split('#');

                        if (str.Length == 5)
                        {
                            strNo = str[0].ToString();
                            strCby = str[2].ToString();
                            string strFeed = str[4].ToString();
                            // Codes 1, 2 and 3 map to labels; any other code is kept and displayed
                            // as it is.
                            if (strCby == "1")
                            {
                                strCby = "电子";
                            }
                            else if (strCby == "2")
                            {
                                strCby = "纸质";
                            }
                            else if (strCby == "3")
                            {
                                strCby = "电子和纸质";
                            }

                            // Only "1" maps to the first label; every other value, including
                            // empty, gets the second.
                            if (strFeed == "1")
                            {
                                strFeed = "表格";
                            }
                            else
                            {
                                strFeed = "示范文本";
                            }
                            strsshtml = strsshtml + "<tr>";
                            // Text taken from the record is HTML-encoded, while n and the fixed
                            // strFeed labels are inserted as they are.
                            strsshtml = strsshtml + "<td align=\"center\" bgcolor=\"#FFFFFF\" style=\"height: 25px; width: 38px;\">" + n + "</td>";
                            strsshtml = strsshtml + "<td align=\"center\" bgcolor=\"#FFFFFF\" style=\"height: 25px\">" + HttpUtility.HtmlEncode(strNo) + "</td>";
                            strsshtml = strsshtml + "<td width=\"120\" bgcolor=\"#FFFFFF\" align=\"center\" style=\"height: 25px\">" + HttpUtility.HtmlEncode(strCby) + "</td>";
                            strsshtml = strsshtml + "<td width=\"120\" bgcolor=\"#FFFFFF\" align=\"center\" style=\"height: 25px\">" + HttpUtility.HtmlEncode(str[3]) + "</td>";
                            strsshtml = strsshtml + "<td width=\"120\" bgcolor=\"#FFFFFF\" align=\"center\" style=\"height: 25px\">" + strFeed + "</td> ";
                            strsshtml = strsshtml + "</tr>";
                        }
                    }
                }
            }

            //许可决定文书名称

            string strText1 = CommonClass.ReplaceSpecialChar(MainTable.Rows[0]["Field17"].ToString().Trim(), 2);
            // Field17 records are also split on #, and their parts fill the columns in the order
            // 0, 3, 1, 2.
            string[] strAry2 = strText1.Split('|');
            if (strAry2.Length > 0)
            {
                int n = 0;
                for (int i = 0; i < strAry2.Length; i++)
                {
                    // These records get no part-count check. A non-blank record with fewer than
                    // four # parts throws IndexOutOfRangeException at the first missing index and
                    // stops the page.
                    if (strAry2[i].ToString().Trim().Length > 0)
                    {
                        // n numbers these rows separately, starting again from 1.
                        n++;
                        sshtml = sshtml + "<tr>";
                        sshtml = sshtml + "<td height=\"25\" bgcolor=\"#FFFFFF\" align=\"center\" style=\"width: 57px\">" + n + "</td>";
                        sshtml = sshtml + "<td align=\"center\" bgcolor=\"#FFFFFF\">" + HttpUtility.HtmlEncode(strAry2[i].ToString().Split('#')[0]) + "</td>";
                        sshtml = sshtml + "<td align=\"center\" bgcolor=\"#FFFFFF\">" + HttpUtility.HtmlEncode(strAry2[i].ToString().Split('#')[3]) + "</td>";
                        sshtml = sshtml + "<td width=\"80\" align=\"center\" bgcolor=\"#FFFFFF\">" + HttpUtility.HtmlEncode(strAry2[i].ToString().Split('#')[1]) + "</td>";
                        sshtml = sshtml + "<td width=\"80\" align=\"center\" bgcolor=\"#FFFFFF\">" + HttpUtility.HtmlEncode(strAry2[i].ToString().Split('#')[2]) + "</td>";
                        sshtml = sshtml + "</tr>";
                    }
                }
            }

            // Label.Text is rendered without encoding, so the built strings appear as table rows.
            specail.Text=strsshtml;
            license.Text=sshtml;
        }
    }

    /// <summary>
    /// Walks up through fatherId recursively until it reaches a row with depth 1 and returns that
    /// row's Name. A missing row at any level returns an empty string.
    /// </summary>
    private string getDepartment(string id) {
        string departName = "";
        string strSql = "select fatherId,Name,depth from department where id=" + id;
        DataTable dt = new DataTable();
        DataBase db = new DataBase();
        db.GetTable(strSql, ref dt);
        if (dt != null && dt.Rows.Count > 0) {
            if (dt.Rows[0]["depth"].ToString().Trim() == "1") {
                departName = dt.Rows[0]["Name"].ToString();
            }
            else {
                departName = getDepartment(dt.Rows[0]["fatherid"].ToString().Trim());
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
