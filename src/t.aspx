<%@ Page Language="C#" Inherits="T" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: title %></title></head>
<body>
<form id="form1" runat="server">
<table border="1">
<tr><th>索引号</th><td><%: IndexNo %></td><th>分类</th><td><%: CateGory %></td></tr>
<tr><th>发布机构</th><td><%: publisher %></td><th>发布日期</th><td><%: pubtime %></td></tr>
<tr><th>名称</th><td colspan="3"><%: title %></td></tr>
<tr><th>文号</th><td><%: FileNo %></td><th>主题词</th><td><%: keys %></td></tr>
<tr><th>部门</th><td><%: departName %></td><th>栏目</th><td><%: ChannelFullName %></td></tr>
</table>
<div><%= Content %></div>
<div>附件：<%= Accessories %></div>
</form>
</body>
</html>
