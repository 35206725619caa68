/*
 * Builds a paged listing. GetList reads the page, channel and department numbers from the query
 * string and takes a two-table DataSet from List.getList1. It exposes the rows, the paging table,
 * XML built by List.GenerationXML and the full channel name as public fields for the page to
 * render.
 */
using System;using System.IO;
using System.Collections.Generic;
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
public class _index : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    
    protected System.Web.UI.HtmlControls.HtmlHead Head1;

    public System.Data.DataTable dt_List = new System.Data.DataTable();

    public System.Data.DataTable dt_page = new System.Data.DataTable();

    public System.Data.DataTable MainTable = new System.Data.DataTable();

    public string XML = "";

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
        GetList();
    }

    private void GetList() {
        // Page 1, channel 1 and department 6 are used when a parameter is absent. A non-numeric or
        // overflowing value is swallowed by the empty catch and keeps the default, so gpiid=x
        // leaves channel 1.
        int pageIndex = 1;
        if (Request["p"] != null) {
            try {
                pageIndex = System.Convert.ToInt32(Request["p"].ToString().Trim());
            }
            catch { }
        }
        int channelId = 1;
        if (Request["gpiid"] != null) {
            try {
                channelId = System.Convert.ToInt32(Request["gpiid"].Trim());
            }
            catch { }
        }
        int departid = 6;
        // dept is read through HttpContext.Current.Request, which during this request is the same
        // object as Request.
        if (System.Web.HttpContext.Current.Request["dept"] != null) {
            try {
                departid = System.Convert.ToInt32(System.Web.HttpContext.Current.Request["dept"].ToString().Trim());
            }
            catch { }
        }
        List list = new List();
        System.Data.DataSet ds= list.getList1(pageIndex, channelId, departid);
        // The tables are copied only when exactly two come back. Otherwise dt_List and dt_page
        // stay as the empty tables from their initializers, and GenerationXML works on an empty
        // table.
        if (ds != null && ds.Tables.Count == 2) {
            dt_List = ds.Tables[0];
            dt_page = ds.Tables[1];
        }
        XML = list.GenerationXML(dt_List);
        DataBase db = new DataBase();
        // channelId is an int, so only digits enter the SQL text, and the function's result
        // becomes the first cell of MainTable.
        string strSql = "SELECT [InfoSendSystem].[dbo].[getFullChannelname] (" + channelId + ")";
        db.GetTable(strSql, ref MainTable);
    }
}
