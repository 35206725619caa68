/*
 * Responds to every load of the page by writing a fixed JSON literal straight to the response. The
 * literal is an object whose Person array holds two entries, each with a text field and a numeric
 * field.
 */
#region "Using Directives"
using System;
using System.Web;
using System.Web.SessionState;
using System.Web.Security;
using System.Web.Profile;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.Xml.XPath;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Mail;
#endregion
public partial class Test : System.Web.UI.Page {
    #region "Private user functions"
    #endregion
    #region "Event handling"
    protected void Page_Load(object sender, EventArgs e) {

        string str_out = "{\"Person\":[{\"姓名\":\"张三\",\"年龄\":20},{\"姓名\":\"王麻子\",\"年龄\":24}]}";

        Response.Write(str_out);
    }
    #endregion
}
