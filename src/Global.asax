<%@ Application Language="C#" %>
<script runat="server">
    //设置值复制到 Application
    void Application_Start(object sender, EventArgs e)
    {
        foreach (string mKey in new string[] { "MyShowPageRowNumber", "MySqlConn", "TimeZone", "ManageLogoutUrl" })
        {
            Application[mKey] = System.Web.Configuration.WebConfigurationManager.AppSettings[mKey];
        }
    }
</script>
