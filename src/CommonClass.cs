using System.Web;

public class CommonClass {

    /// <summary>
    /// type 1 encodes str as HTML entities; type 2 turns the entities that stored text holds back
    /// into characters.
    /// </summary>
    public static string ReplaceSpecialChar(string str, int type) {
        if (type == 1) {
            return HttpUtility.HtmlEncode(str);
        }
        if (type == 2) {
            return HttpUtility.HtmlDecode(str);
        }
        return str;
    }
}
