<%@ Page Language="C#" Inherits="Search_Gpi" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>政府信息公开目录检索</title><script src="gpi.js"></script></head>
<body>
<form method="get" action="Gpi.aspx">
标题 <input name="title" /> 索引号 <input name="askCode" /> <input type="submit" value="检索" />
</form>
<asp:Table ID="ResultTable" runat="server" Width="100%">
<asp:TableRow><asp:TableCell>序号</asp:TableCell><asp:TableCell>标题</asp:TableCell><asp:TableCell>发布日期</asp:TableCell><asp:TableCell>文号</asp:TableCell></asp:TableRow>
</asp:Table>
<asp:Label ID="xmlLabel" runat="server" style="display:none" />
</body>
</html>
