<%@ Page Language="C#" AutoEventWireup="true" CodeFile="frmCustomerMaster.aspx.cs" Inherits="MasterForms_frmCustomerMaster" %>
<%@ Register Assembly="AjaxControlToolkit" Namespace="AjaxControlToolkit" TagPrefix="ajaxToolkit" %>
<!DOCTYPE html>
<html>
<head>
    <title>Customer Master</title>
    <script type="text/javascript">
        function RowBoxes(c) {
            return [].slice.call(c.closest('table').querySelectorAll('input[type=checkbox]'), 1);
        }
        function ChildClick(c, headerId) {
            document.getElementById(headerId).checked = RowBoxes(c).every(function (b) { return b.checked; });
        }
        function CheckAll(h) {
            RowBoxes(h).forEach(function (b) { b.checked = h.checked; });
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <h2>Customer Master</h2>
        <asp:Button ID="btnAddUser" runat="server" Text="Add Customer" OnClick="btnAddUser_Click" />
        <asp:Button ID="btnDeleteUser" runat="server" Text="Delete" OnClick="btnDeleteUser_Click" />
        <asp:Label ID="lblMsg" runat="server" Text="No Record Found" Visible="false" />
        <asp:GridView ID="gdvUserList" runat="server" AutoGenerateColumns="false" DataKeyNames="CustID" AllowSorting="true"
            AllowPaging="true" OnRowCommand="gdvUserList_RowCommand" OnSorting="gdvUserList_Sorting"
            OnPageIndexChanging="gdvUserList_PageIndexChanging" OnRowCreated="gdvUserList_RowCreated">
            <Columns>
                <asp:TemplateField>
                    <HeaderTemplate><asp:CheckBox ID="ChkAll" runat="server" onclick="CheckAll(this)" /></HeaderTemplate>
                    <ItemTemplate><asp:CheckBox ID="Chk" runat="server" /></ItemTemplate>
                </asp:TemplateField>
                <asp:TemplateField HeaderText="Name" SortExpression="CustNm">
                    <ItemTemplate>
                        <asp:LinkButton ID="lnkName" runat="server" Text='<%# Eval("CustNm") %>' CommandName="View" CommandArgument='<%# Eval("CustID") %>' />
                    </ItemTemplate>
                </asp:TemplateField>
                <asp:BoundField DataField="CustAddress" HeaderText="Address" SortExpression="CustAddress" />
                <asp:BoundField DataField="CustPhone" HeaderText="Phone No" SortExpression="CustPhone" />
                <asp:BoundField DataField="CustEmail" HeaderText="E-mail" SortExpression="CustEmail" />
                <asp:BoundField DataField="CustContactPerson" HeaderText="Contact Person" SortExpression="CustContactPerson" />
            </Columns>
        </asp:GridView>

        <asp:Panel ID="pnlAddUser" runat="server">
            <h3>Add Customer</h3>
            Name <asp:TextBox ID="txtName" runat="server" /><br />
            Address <asp:TextBox ID="txtAddress" runat="server" /><br />
            Phone No <asp:TextBox ID="txtPhoneNo" runat="server" /><br />
            E-mail <asp:TextBox ID="txtUserName" runat="server" /><br />
            Contact Person <asp:TextBox ID="txtCustContactPerson" runat="server" /><br />
            <asp:Button ID="btnSaveUser" runat="server" Text="Save" OnClick="btnSaveUser_Click" />
        </asp:Panel>
        <ajaxToolkit:ModalPopupExtender ID="mdlPopupAddUser" runat="server" TargetControlID="btnAddUser" PopupControlID="pnlAddUser" />

        <asp:Button ID="btnShowUpdate" runat="server" style="display:none" />
        <asp:Panel ID="pnlUpdateUser" runat="server">
            <h3>Update Customer</h3>
            Name <asp:TextBox ID="txtUpdateName" runat="server" /><br />
            Address <asp:TextBox ID="txtUpdateAddress" runat="server" /><br />
            Phone No <asp:TextBox ID="txtUpdatePhoneNo" runat="server" /><br />
            E-mail <asp:TextBox ID="txtUpdateUserName" runat="server" /><br />
            Contact Person <asp:TextBox ID="txtUpdateCustContactPerson" runat="server" /><br />
            <asp:HiddenField ID="hdnpwd" runat="server" />
            <asp:Button ID="btnUpdate" runat="server" Text="Update" OnClick="btnUpdate_Click" />
        </asp:Panel>
        <ajaxToolkit:ModalPopupExtender ID="mdlPopupUpdateUser" runat="server" TargetControlID="btnShowUpdate" PopupControlID="pnlUpdateUser" />
    </form>
</body>
</html>
