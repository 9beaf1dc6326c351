/*
 * Drives Login.aspx through a Browser against the shared running site. A good login is redirected
 * to the manage page and can open it. A wrong password or an empty field gets an alert with status
 * 200 and leaves no session. With no session, pages send the visitor to Login.aspx, while the
 * clerk account is sent back by script.
 */
using Xunit;

[Collection("site")]
public class LoginTests
{
    private readonly SiteFixture mSite;
    public LoginTests(SiteFixture site) { mSite = site; }

    [Fact]
    public void GoodLoginReachesTheManagePage()
    {
        var browser = mSite.NewBrowser();
        browser.Login("A001", "admin", "admin888");
        Assert.Equal("/WMoneyManage.aspx", browser.Last.Headers.Location.OriginalString);
        Assert.Contains("id=\"MyTbody\"", browser.Get("WMoneyManage.aspx"));
    }

    [Theory]
    [InlineData("admin888x", "帐号或密码错误")]
    [InlineData("", "请输入")]
    public void WrongPasswordOrEmptyFieldAlertsAndStays(string password, string alert)
    {
        var browser = mSite.NewBrowser();
        Assert.Matches("^<script>alert\\('[^']*" + alert, browser.Login("A001", "admin", password));
        Assert.Equal(200, (int)browser.Last.StatusCode);
        browser.Get("WMoneyManage.aspx");
        Assert.Equal("/Login.aspx", browser.Last.Headers.Location.OriginalString);
    }

    [Theory]
    [InlineData("WMoneyManage.aspx")]
    [InlineData("adminZ_Mapp_WMoneyRecord.aspx")]
    public void NoSessionGoesToLoginAndClerkIsSentBack(string page)
    {
        var browser = mSite.NewBrowser();
        browser.Get(page);
        Assert.Equal("/Login.aspx", browser.Last.Headers.Location.OriginalString);

        browser.Login("A001", "clerk", "clerk888");
        string html = browser.Get(page);
        Assert.StartsWith("<script>history.back()</script>", html);
        // m_rig is the class of a list row (see SiteFixture.Ids), so no rows may be written after
        // the back script.
        Assert.DoesNotContain("class=\"m_rig\"", html);
    }
}
