<%@ Application Language="C#" %>
<script runat="server">
    void Session_Start(object sender, EventArgs e)
    {
        // The sign-in stand-in fills the new session (user, branch, year and theme).
        var signedIn = Jalsano.Framework.SessionHelper.Current;
    }
</script>
