<%@ Control Language="C#" AutoEventWireup="true" Inherits="controls_surface_surface_form" %>
<%-- The form's code looks up its tabs and inputs inside pnlSurfaceForm by the field-based IDs of the
     generated surface markup (li_f<tab>, lbl_f<tab>, <field>, divToggleView<field>, ...). --%>
<asp:UpdatePanel ID="upSurface" runat="server" UpdateMode="Conditional">
    <ContentTemplate>
        <div class="panel panel-default">
            <div class="panel-body">
                <asp:Panel ID="pnlSurfaceForm" runat="server"></asp:Panel>
            </div>
            <div class="panel-footer text-right">
                <asp:Button ID="btnCancelWizzard" runat="server" CssClass="btn btn-default" Text="Cancel" CausesValidation="false" />
                <asp:Button ID="btnPrevious" runat="server" CssClass="btn btn-default" Text="Previous" CausesValidation="false" Visible="false" />
                <asp:Button ID="btnNext" runat="server" CssClass="btn btn-primary" Text="Next" />
                <asp:Button ID="btnFinish" runat="server" CssClass="btn btn-success" Text="Finish" Visible="false" />
            </div>
        </div>
    </ContentTemplate>
</asp:UpdatePanel>
