<%@ Page Language="C#" Inherits="_Default" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><meta charset="utf-8" /><title>政府信息公开目录</title><script src="gpi.js"></script></head>
<body>
<form id="form1" runat="server">
<!-- #include file="ChannelList.inc" -->
</form>
</body>
</html>
