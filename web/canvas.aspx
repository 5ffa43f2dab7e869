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
        <div id="modChildApp" class="modal fade" tabindex="-1" role="dialog">
            <div class="modal-dialog modal-lg" role="document">
                <div class="modal-content">
                    <asp:UpdatePanel ID="upChildApp" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <div class="modal-header">
                                <button type="button" class="close" data-dismiss="modal">&times;</button>
                                <h4 class="modal-title"><asp:Label ID="lblChildAppTitle" runat="server" /></h4>
                            </div>
                            <div class="modal-body"><asp:PlaceHolder ID="plcChildApp" runat="server" /></div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
            </div>
        </div>
        <div id="modChildAppSub" class="modal fade" tabindex="-1" role="dialog">
            <div class="modal-dialog modal-lg" role="document">
                <div class="modal-content">
                    <asp:UpdatePanel ID="upChildAppSub" runat="server" UpdateMode="Conditional">
                        <ContentTemplate>
                            <div class="modal-header">
                                <button type="button" class="close" data-dismiss="modal">&times;</button>
                                <h4 class="modal-title"><asp:Label ID="lblChildAppTitleSub" runat="server" /></h4>
                            </div>
                            <div class="modal-body"><asp:PlaceHolder ID="plcChildAppSub" runat="server" /></div>
                        </ContentTemplate>
                    </asp:UpdatePanel>
                </div>
            </div>
        </div>
        <%-- After the child modals: a parent that reopens its child while loading (after the designer's
             redirect) finds the modal loaded, so the child's own first load runs before it is filled. --%>
        <div class="container-fluid">
            <p class="text-right"><a href="/home">Home</a></p>
            <h1><asp:Label ID="lblCanvas" runat="server" /></h1>
            <asp:PlaceHolder ID="plcSurface" runat="server" />
            <asp:Panel ID="pnlToolbar" runat="server" CssClass="btn-group" Visible="false">
                <asp:Button ID="btnSaveControl" runat="server" CssClass="btn btn-primary" Text="Save" OnClick="btnSaveControl_Click" />
                <asp:Button ID="btnDraftControl" runat="server" CssClass="btn btn-default" Text="Save as draft" CausesValidation="false" OnClick="btnDraftControl_Click" />
            </asp:Panel>
        </div>
        <div id="image-preview" class="modal fade" tabindex="-1" role="dialog">
            <div class="modal-dialog" role="document">
                <div class="modal-content">
                    <div class="modal-header">
                        <button type="button" class="close" data-dismiss="modal">&times;</button>
                        <h4 class="modal-title"></h4>
                    </div>
                    <div class="modal-body"><img class="img-responsive" alt="" /><p class="image-caption"></p></div>
                </div>
            </div>
        </div>
    </form>
</body>
</html>
