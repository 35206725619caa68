public partial class Search_Gpi {

    protected global::System.Web.UI.WebControls.Table ResultTable;

    protected global::System.Web.UI.WebControls.Label xmlLabel;
}
