using System;
using System.Collections.Generic;
using Xunit;

[Collection("site")]
public class ManageTests
{
    private readonly SiteFixture mSite;
    public ManageTests(SiteFixture site) { mSite = site; }

    private const string Pending = "FROM T_MoneyOutInSq WHERE CoNo = 'A001' AND ActionOver = 0";

    private string Review(Browser browser, string approve, string refuse)
    {
        return browser.PostBack("WMoneyManage.aspx", browser.Get("WMoneyManage.aspx"), new Dictionary<string, string>
        {
            ["SelOutInType"] = "0", ["TxtButDataY"] = approve, ["TxtButDataN"] = refuse, ["ButDelete"] = "审核"
        });
    }

    // 会员的余额与现金
    private int[] Balance(string userid) =>
        Array.ConvertAll(mSite.Sql("SELECT xynd, CashNumber FROM SystemUsers WHERE Userid = '" + userid + "'").Split('|'), int.Parse);

    [Fact]
    public void PendingListShowsOwnCompanyWithTotalsAndFilters()
    {
        var browser = mSite.Admin();
        string html = browser.Get("WMoneyManage.aspx");
        Assert.Equal(mSite.Sql("SELECT group_concat(ActionId) FROM (SELECT ActionId " + Pending + " ORDER BY sysid DESC LIMIT 10)"), SiteFixture.Ids(html));
        Assert.DoesNotContain("Q0008", html);
        Assert.Equal(mSite.Sql("SELECT CAST(total(ActionMoney * (OutIn = 0)) AS INTEGER) || '|' || CAST(total(ActionMoney * (OutIn = 1)) AS INTEGER) FROM (SELECT * " + Pending + " ORDER BY sysid DESC LIMIT 10)"),
            SiteFixture.Find(html, "id=\"labMoneyIn\">(\\d+)") + "|" + SiteFixture.Find(html, "id=\"labMoneyOut\">(\\d+)"));

        foreach (var (type, outIn) in new[] { ("1", 1), ("2", 0) })
        {
            html = browser.Get("WMoneyManage.aspx?SelOutInType=" + type);
            Assert.Equal(mSite.Sql("SELECT group_concat(ActionId) FROM (SELECT ActionId " + Pending + " AND OutIn = " + outIn + " ORDER BY sysid DESC LIMIT 10)"), SiteFixture.Ids(html));
            Assert.Contains("selected=\"selected\" value=\"" + type + "\"", html);
        }
    }

    [Fact]
    public void ApproveMovesBalancesAndRecordsIt()
    {
        string deposit = mSite.AddRequest("T-A1", "2001-01-01 10:00:00", 0, 0, "u1002", 70);
        string withdrawal = mSite.AddRequest("T-A2", "2001-01-01 11:00:00", 1, 0, "u1003", 30);
        int[] depositor = Balance("u1002"), withdrawer = Balance("u1003");

        string html = Review(mSite.Admin(), deposit + "=1&" + withdrawal + "=0&", "");

        Assert.Equal("1|款项已到帐|admin\n1||admin", mSite.Sql("SELECT ActionOver, ActionMemo, ManageId FROM T_MoneyOutInSq WHERE sysid IN (" + deposit + ", " + withdrawal + ") ORDER BY sysid"));
        Assert.Equal("0|70|u1002\n1|30|u1003", mSite.Sql("SELECT OutIn, ActionMoney, Userid FROM t_money_out_in_record WHERE ActionId IN ('" + deposit + "', '" + withdrawal + "') ORDER BY OutIn"));
        Assert.Equal(new[] { depositor[0] + 70, depositor[1] + 70 }, Balance("u1002"));
        Assert.Equal(new[] { withdrawer[0] - 30, withdrawer[1] - 30 }, Balance("u1003"));
        Assert.DoesNotContain("T-A", html);
    }

    [Fact]
    public void RefuseKeepsBalance()
    {
        string request = mSite.AddRequest("T-R1", "2001-01-02 10:00:00", 1, 0, "u1001", 40);
        int[] before = Balance("u1001");

        string html = Review(mSite.Admin(), "", request + "=2&");

        Assert.Equal("2|帐户资料有误|admin", mSite.Sql("SELECT ActionOver, ActionMemo, ManageId FROM T_MoneyOutInSq WHERE sysid = " + request));
        Assert.Equal(before, Balance("u1001"));
        Assert.Equal("0", mSite.Sql("SELECT count(*) FROM t_money_out_in_record WHERE ActionId = '" + request + "'"));
        Assert.DoesNotContain("T-R1", html);
    }

    [Fact]
    public void ApproveSkipsOtherCompanyAndFinishedRequests()
    {
        string done = mSite.AddRequest("T-D1", "2001-01-03 10:00:00", 0, 1, "u1001", 90);
        string before = mSite.Sql("SELECT group_concat(xynd) FROM SystemUsers");

        Review(mSite.Admin(), "8=1&" + done + "=1&", "");

        Assert.Equal("0", mSite.Sql("SELECT ActionOver FROM T_MoneyOutInSq WHERE sysid = 8"));
        Assert.Equal(before, mSite.Sql("SELECT group_concat(xynd) FROM SystemUsers"));
        Assert.Equal("0", mSite.Sql("SELECT count(*) FROM t_money_out_in_record WHERE ActionId IN ('8', '" + done + "')"));
    }
}
