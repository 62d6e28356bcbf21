<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="frmSpecimenMaster.aspx.cs" Inherits="MasterForms_frmSpecimenMaster" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="cc1" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Specimen Master</title>
    <style type="text/css">
        .popup { position: fixed; top: 80px; left: 30%; background: #fff; border: 1px solid #888; padding: 10px; }
    </style>
    <script type="text/javascript">
        function gridBoxes(box) {
            while (box.tagName != 'TABLE') box = box.parentNode;
            return box.getElementsByTagName('input');
        }
        // The header box ticks or clears every row box.
        function CheckAll(header) {
            var boxes = gridBoxes(header);
            for (var i = 0; i < boxes.length; i++) boxes[i].checked = header.checked;
        }
        // A row box keeps the header box ticked only while every row box is.
        function ChildClick(child, headerId) {
            var header = document.getElementById(headerId), boxes = gridBoxes(child), all = true;
            for (var i = 0; i < boxes.length; i++) if (boxes[i] != header && !boxes[i].checked) all = false;
            header.checked = all;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
    <asp:ScriptManager ID="ScriptManager1" runat="server" />
    <asp:UpdatePanel ID="upSpecimenMaster" runat="server">
        <ContentTemplate>
            <h3><asp:Label ID="lblSpecimenList" runat="server" Text="Specimen List" /></h3>
            <asp:Label ID="lblMsg" runat="server" Text="No records found." Visible="false" />
            <asp:GridView ID="gdvSpecimens" runat="server" AutoGenerateColumns="false" DataKeyNames="SpecimenId"
                AllowPaging="true" AllowSorting="true" OnPageIndexChanging="gdvSpecimens_PageIndexChanging"
                OnRowCommand="gdvSpecimens_RowCommand" OnSorting="gdvSpecimens_Sorting" OnRowCreated="gdvSpecimens_RowCreated">
                <Columns>
                    <asp:TemplateField HeaderText="Specimen" SortExpression="SpecimenNm">
                        <ItemTemplate>
                            <asp:LinkButton ID="lnkbtnSpecimenName" runat="server" CommandName="View"
                                CommandArgument='<%# Eval("SpecimenId") %>' Text='<%# Eval("SpecimenNm") %>' />
                        </ItemTemplate>
                    </asp:TemplateField>
                    <asp:TemplateField>
                        <HeaderTemplate><asp:CheckBox ID="ChkAll" runat="server" onclick="CheckAll(this);" /></HeaderTemplate>
                        <ItemTemplate><asp:CheckBox ID="Chk" runat="server" /></ItemTemplate>
                    </asp:TemplateField>
                    <asp:BoundField DataField="SpecimenDesc" HeaderText="Description" SortExpression="SpecimenDesc" />
                    <asp:BoundField DataField="TestTypeNm" HeaderText="Test Type" SortExpression="TestTypeNm" />
                    <asp:BoundField DataField="InputType" HeaderText="Input Type" SortExpression="InputType" />
                </Columns>
            </asp:GridView>
            <asp:Button ID="btnAddSpecimen" runat="server" Text="New" />
            <asp:Button ID="btnDeleteSpecimen" runat="server" Text="Delete" OnClick="btnDeleteSpecimen_Click" />
            <asp:Button ID="btnShowPopup" runat="server" style="display:none" />
            <cc1:ModalPopupExtender ID="mdlPopupNewSpecimen" runat="server" TargetControlID="btnAddSpecimen"
                PopupControlID="pnlNewSpecimen" CancelControlID="btnCancel" />
            <cc1:ModalPopupExtender ID="mdlPopupUpdateSpecimen" runat="server" TargetControlID="btnShowPopup"
                PopupControlID="pnlUpdateSpecimen" CancelControlID="btnUpdateCancel" />
        </ContentTemplate>
    </asp:UpdatePanel>

    <asp:Panel ID="pnlNewSpecimen" runat="server" CssClass="popup" style="display:none">
        <asp:Panel ID="pnlSpecimen" runat="server">
            <asp:UpdatePanel ID="upSpecimenInfo" runat="server">
                <ContentTemplate>
                    <table>
                        <tr><td colspan="2"><asp:Label ID="lblEnterSpecimen" runat="server" Text="New Specimen" /></td></tr>
                        <tr><td><asp:Label ID="lblEnterSpecimenName" runat="server" Text="Specimen Name" /><asp:Label ID="lblcSpecimen" runat="server" Text="*" /></td>
                            <td><asp:TextBox ID="txtSpecimenNm" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="lblEnterDescription" runat="server" Text="Description" /></td>
                            <td><asp:TextBox ID="txtSpecimenDesc" runat="server" TextMode="MultiLine" /></td></tr>
                        <tr><td><asp:Label ID="Label11" runat="server" Text="Test Type" /></td>
                            <td><asp:DropDownList ID="ddlAddTestType" runat="server" /><asp:TextBox ID="txtaddTestType" runat="server" Visible="false" /></td></tr>
                        <tr><td><asp:Label ID="Label1" runat="server" Text="Input Type" /></td>
                            <td><asp:DropDownList ID="ddladdinputtype" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddladdinputtype_SelectedIndexChanged" /></td></tr>
                        <tr><td></td><td id="tdinputtype" runat="server"></td></tr>
                    </table>
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Button ID="btnSaveSpecimen" runat="server" Text="Save" OnClick="btnSaveSpecimen_Click" />
            <asp:Button ID="btnCancel" runat="server" Text="Cancel" />
        </asp:Panel>
    </asp:Panel>

    <asp:Panel ID="pnlUpdateSpecimen" runat="server" CssClass="popup" style="display:none">
        <asp:Panel ID="pnlUSpecimen" runat="server">
            <asp:UpdatePanel ID="upUpdateSpecimen" runat="server" UpdateMode="Conditional">
                <ContentTemplate>
                    <table>
                        <tr><td colspan="2"><asp:Label ID="lblUpdateSpecimen" runat="server" Text="Edit Specimen" /></td></tr>
                        <tr><td><asp:Label ID="lblUpdateSpecimenName" runat="server" Text="Specimen Name" /><asp:Label ID="lblcuSpecimen" runat="server" Text="*" /></td>
                            <td><asp:TextBox ID="txtUpdateSpecimenNm" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="lblUpdateDesc" runat="server" Text="Description" /></td>
                            <td><asp:TextBox ID="txtUpdateSpecimenDesc" runat="server" TextMode="MultiLine" /></td></tr>
                        <tr><td><asp:Label ID="Label3" runat="server" Text="Test Type" /></td>
                            <td><asp:DropDownList ID="ddlEditTestType" runat="server" /><asp:TextBox ID="TextBox1" runat="server" Visible="false" /></td></tr>
                        <tr><td><asp:Label ID="Label2" runat="server" Text="Input Type" /></td>
                            <td><asp:DropDownList ID="ddlupdateInputType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlupdateInputType_SelectedIndexChanged" /></td></tr>
                        <tr><td></td><td id="tdupdateInputType" runat="server"></td></tr>
                    </table>
                </ContentTemplate>
            </asp:UpdatePanel>
            <asp:Button ID="btnUpdateSpecimen" runat="server" Text="Update" OnClick="btnUpdateSpecimen_Click" />
            <asp:Button ID="btnUpdateCancel" runat="server" Text="Cancel" />
        </asp:Panel>
    </asp:Panel>
    <cc1:RoundedCornersExtender ID="RoundedCornersExtender1" runat="server" TargetControlID="pnlSpecimen" />
    <cc1:RoundedCornersExtender ID="RoundedCornersExtender2" runat="server" TargetControlID="pnlUSpecimen" />
    </form>
</body>
</html>
