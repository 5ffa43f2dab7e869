<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_canvas" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Canvas</title>
    <link rel="stylesheet" href="/lib/bootstrap/css/bootstrap.min.css" />
    <link rel="stylesheet" href="/css/surface.css" />
    <script src="/lib/jquery/jquery.min.js"></script>
    <script src="/lib/bootstrap/js/bootstrap.min.js"></script>
    <script src="/js/surface.js"></script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <div class="container-fluid">
            <p class="text-right"><a href="/home">Home</a></p>
            <h1><asp:Label ID="lblCanvas" runat="server" /></h1>
            <asp:PlaceHolder ID="plcSurface" runat="server" />
        </div>
    </form>
</body>
</html>
