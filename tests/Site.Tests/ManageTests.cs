/*
 * Tests the pending-request review page against the live site's database. It covers the list and
 * its totals, the approve and refuse postbacks with their effect on member balances and on
 * t_money_out_in_record, two admins approving at once, and requests that are finished or not of
 * A001. Most expected values are computed by SQL against the same database, so they hold whatever
 * rows other tests in the collection have added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

[Collection("site")]
public class ManageTests
{
    private readonly SiteFixture mSite;
    public ManageTests(SiteFixture site) { mSite = site; }

    /// <summary>
    /// Pending means ActionOver = 0 for company A001, the company of the admin account the tests
    /// log in with.
    /// </summary>
    private const string Pending = "FROM T_MoneyOutInSq WHERE CoNo = 'A001' AND ActionOver = 0";

    /// <summary>
    /// Posts the review form as if the review button were pressed. TxtButDataY and TxtButDataN
    /// carry sysid=code pairs, each ended by &amp;, e.g. "12=1&amp;13=0&amp;". Passing a page
    /// fetched earlier posts from that older view, as the concurrency test does.
    /// </summary>
    private string Review(Browser browser, string approve, string refuse, string page = null)
    {
        return browser.PostBack("WMoneyManage.aspx", page ?? browser.Get("WMoneyManage.aspx"), new Dictionary<string, string>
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
        // A fractional amount puts a decimal into the totals.
        mSite.AddRequest("T-P1", "2001-01-01 09:00:00", 0, 0, "u1001", 0.5m);
        var browser = mSite.Admin();
        string html = browser.Get("WMoneyManage.aspx");
        // The page must show the ten newest pending rows by sysid, newest first, exactly as this
        // query lists them.
        Assert.Equal(mSite.Sql("SELECT group_concat(ActionId) FROM (SELECT ActionId " + Pending + " ORDER BY sysid DESC LIMIT 10)"), SiteFixture.Ids(html));
        Assert.DoesNotContain("Q0008", html);
        // total() sums ActionMoney for OutIn = 0 rows (shown in labMoneyIn) and OutIn = 1 rows
        // (labMoneyOut) over the same ten rows, giving 0.0 rather than null when none match.
        string[] totals = mSite.Sql("SELECT total(ActionMoney * (OutIn = 0)), total(ActionMoney * (OutIn = 1)) FROM (SELECT * " + Pending + " ORDER BY sysid DESC LIMIT 10)").Split('|');
        Assert.Equal(decimal.Parse(totals[0]), decimal.Parse(SiteFixture.Find(html, "id=\"labMoneyIn\">([\\d.]+)")));
        Assert.Equal(decimal.Parse(totals[1]), decimal.Parse(SiteFixture.Find(html, "id=\"labMoneyOut\">([\\d.]+)")));

        // SelOutInType 1 must list only OutIn = 1 rows and 2 only OutIn = 0 rows, and the select
        // must keep the chosen option.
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

        // Code 1 writes the memo shown and code 0 leaves it empty; both rows become ActionOver 1
        // with the reviewer's id as ManageId.
        Assert.Equal("1|款项已到帐|admin\n1||admin", mSite.Sql("SELECT ActionOver, ActionMemo, ManageId FROM T_MoneyOutInSq WHERE sysid IN (" + deposit + ", " + withdrawal + ") ORDER BY sysid"));
        Assert.Equal("0|70|u1002\n1|30|u1003", mSite.Sql("SELECT OutIn, ActionMoney, Userid FROM t_money_out_in_record WHERE ActionId IN ('" + deposit + "', '" + withdrawal + "') ORDER BY OutIn"));
        // The deposit of 70 raises both xynd and CashNumber by 70, and the withdrawal of 30 lowers
        // both by 30.
        Assert.Equal(new[] { depositor[0] + 70, depositor[1] + 70 }, Balance("u1002"));
        Assert.Equal(new[] { withdrawer[0] - 30, withdrawer[1] - 30 }, Balance("u1003"));
        // Finished requests drop out of the pending list the postback returns.
        Assert.DoesNotContain("T-A", html);
    }

    [Fact]
    public void RefuseKeepsBalance()
    {
        string request = mSite.AddRequest("T-R1", "2001-01-02 10:00:00", 1, 0, "u1001", 40);
        int[] before = Balance("u1001");

        string html = Review(mSite.Admin(), "", request + "=2&");

        // A refusal sets ActionOver 2 and a fixed memo, moves no money and writes no record.
        Assert.Equal("2|帐户资料有误|admin", mSite.Sql("SELECT ActionOver, ActionMemo, ManageId FROM T_MoneyOutInSq WHERE sysid = " + request));
        Assert.Equal(before, Balance("u1001"));
        Assert.Equal("0", mSite.Sql("SELECT count(*) FROM t_money_out_in_record WHERE ActionId = '" + request + "'"));
        Assert.DoesNotContain("T-R1", html);
    }

    [Fact]
    public async Task TwoAdminsApprovingAtOnceCreditOnce()
    {
        string request = mSite.AddRequest("T-C1", "2001-01-04 10:00:00", 0, 0, "u1002", 60);
        int[] before = Balance("u1002");
        Browser first = mSite.Admin(), second = mSite.Admin();
        string firstPage = first.Get("WMoneyManage.aspx"), secondPage = second.Get("WMoneyManage.aspx");

        // 两边都先过了待批检查，再依次取得写锁
        using (var writer = mSite.HoldWriteLock())
        {
            // Both pages were fetched while the request was still pending, and both postbacks
            // start while another connection holds the write lock. The two seconds let both reach
            // the lock before ROLLBACK frees it, so each must recheck the state once it gets the
            // lock.
            var reviews = new[] { (first, firstPage), (second, secondPage) }.Select(r => Task.Run(() => Review(r.Item1, request + "=0&", "", r.Item2))).ToArray();
            await Task.Delay(2000);
            writer.StandardInput.WriteLine("ROLLBACK;");
            writer.StandardInput.Close();
            await Task.WhenAll(reviews);
        }

        // Exactly one credit: 60 added, not 120, and one record row.
        Assert.Equal(new[] { before[0] + 60, before[1] + 60 }, Balance("u1002"));
        Assert.Equal("1", mSite.Sql("SELECT count(*) FROM t_money_out_in_record WHERE ActionId = '" + request + "'"));
    }

    [Fact]
    public void ReviewSkipsOtherCompanyAndFinishedRequests()
    {
        string done = mSite.AddRequest("T-D1", "2001-01-03 10:00:00", 0, 1, "u1001", 90);
        string before = mSite.Sql("SELECT group_concat(xynd) FROM SystemUsers");

        // Approving sysid 8 and the finished request, and also refusing the finished one, must
        // change no state and no balance and write no record.
        Review(mSite.Admin(), "8=1&" + done + "=1&", done + "=0&");

        Assert.Equal("0|1", mSite.Sql("SELECT group_concat(ActionOver, '|') FROM T_MoneyOutInSq WHERE sysid IN (8, " + done + ")"));
        Assert.Equal(before, mSite.Sql("SELECT group_concat(xynd) FROM SystemUsers"));
        Assert.Equal("0", mSite.Sql("SELECT count(*) FROM t_money_out_in_record WHERE ActionId IN ('8', '" + done + "')"));
    }
}
