<%@ Page Language="C#" AutoEventWireup="true" Inherits="pages_home" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Home</title>
    <link rel="stylesheet" href="/lib/bootstrap/css/bootstrap.min.css" />
</head>
<body>
    <form id="form1" runat="server">
        <div class="container">
            <h1>Sign in</h1>
            <p class="text-muted">Stand-in for the sign-in service: pick a user.</p>
            <div class="form-inline">
                <asp:DropDownList ID="ddUser" runat="server" CssClass="form-control" DataTextField="name" DataValueField="recId" />
                <asp:Button ID="btnSignIn" runat="server" Text="Sign in" CssClass="btn btn-primary" OnClick="btnSignIn_Click" />
            </div>
            <asp:Panel ID="pnlCanvases" runat="server" Visible="false">
                <h2>Signed in as <asp:Label ID="lblUser" runat="server" /></h2>
                <ul>
                    <asp:Repeater ID="rptCanvases" runat="server">
                        <ItemTemplate>
                            <li><a href='/pages/<%# Eval("name") %>'><%# Eval("display") %></a></li>
                        </ItemTemplate>
                    </asp:Repeater>
                </ul>
            </asp:Panel>
        </div>
    </form>
</body>
</html>
