<%-- Stand-in for the application's sign-in page: no password check and no user table. It puts the
     user id it is given and a role in the session and goes on to the specimen master. --%>
<%@ Page Language="C#" %>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        Session["UserId"] = Convert.ToInt32(txtUserId.Text);
        Session["UserRole"] = "User";
        Response.Redirect("~/frmSpecimenMaster.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Sign in</title></head>
<body>
    <form id="form1" runat="server">
        User id <asp:TextBox ID="txtUserId" runat="server" Text="1" />
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
