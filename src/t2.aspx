<%@ Page Language="C#" Inherits="T2" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: MainTable.Rows.Count > 0 ? MainTable.Rows[0]["title"] : "" %></title></head>
<body>
<form id="form1" runat="server">
<table border="1">
<tr><th>索引号</th><td><%: IndexNo %></td><th>分类</th><td><%: CateGory %></td></tr>
<tr><th>发布机构</th><td><%: publisher %></td><th>发布日期</th><td><%: pubtime %></td></tr>
<tr><th>名称</th><td colspan="3"><%: MainTable.Rows.Count > 0 ? MainTable.Rows[0]["title"] : "" %></td></tr>
<tr><th>文号</th><td><%: FileNo %></td><th>主题词</th><td><%: keys %></td></tr>
<tr><th>部门</th><td><%: departName %></td><th>栏目</th><td><%: ChannelFullName %></td></tr>
<tr><th>事项名称</th><td><asp:Label ID="Textbox1" runat="server" /></td><th>类型</th><td><asp:Label ID="apptype" runat="server" /></td></tr>
<tr><th>是否收费</th><td><asp:Label ID="charge" runat="server" /></td><th>网上办理</th><td><asp:Label ID="network" runat="server" /></td></tr>
<tr><th>事项性质</th><td><asp:Label ID="charactertype" runat="server" /></td><th>时限类型</th><td><asp:Label ID="timelimittype" runat="server" /></td></tr>
<tr><th>办结方式</th><td><asp:Label ID="fashiontype" runat="server" /></td><th>前置审批</th><td><asp:Label ID="Prejudication" runat="server" /></td></tr>
<tr><th>法定时限</th><td><asp:Label ID="LegalLimit" runat="server" /></td><th>承诺时限</th><td><asp:Label ID="PromiseLimit" runat="server" /></td></tr>
<tr><th>服务对象</th><td id="txtobject" runat="server"></td><th>审批主体</th><td id="approvemainobject" runat="server"></td></tr>
<tr><th>办理地点</th><td id="workSite" runat="server"></td><th>设定依据</th><td id="TP05_Field14" runat="server"></td></tr>
<tr><th>收费标准</th><td id="TP05_Field16" runat="server" colspan="3"></td></tr>
</table>
<h4>申请材料</h4>
<table border="1">
<tr><th>序号</th><th>材料名称</th><th>材料形式</th><th>份数或说明</th><th>材料类型</th></tr>
<asp:Label ID="specail" runat="server" />
</table>
<h4>许可决定文书</h4>
<table border="1">
<tr><th>序号</th><th>文书名称</th><th>有效期</th><th>文号</th><th>发证机关</th></tr>
<asp:Label ID="license" runat="server" />
</table>
</form>
</body>
</html>
