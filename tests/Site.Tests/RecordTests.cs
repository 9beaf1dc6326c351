/*
 * Tests adminZ_Mapp_WMoneyRecord.aspx through its query string: the date range and totals, the
 * type and state filters, paging, a non-numeric page id, and hiding rows by postback. Each test
 * uses its own days, so rows added by other tests in the shared site stay out of its lists.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

[Collection("site")]
public class RecordTests
{
    private readonly SiteFixture mSite;
    public RecordTests(SiteFixture site) { mSite = site; }

    /// <summary>
    /// Uses one day as both start and end; type and state 0 apply no filter, as the filter test
    /// shows.
    /// </summary>
    private static string Url(string day, string type = "0", string state = "0", string page = "1") =>
        "adminZ_Mapp_WMoneyRecord.aspx?Pageid=" + page + "&date_start=" + day + "&date_end=" + day + "&SelOutInType=" + type + "&SelState=" + state;

    // 页数、下拉页码、选中的页码
    private static string Pages(string html) =>
        SiteFixture.Find(html, "id=\"LabPageCont\">(\\d+)") + "|"
        + Regex.Matches(SiteFixture.Find(html, "(<select name=\"DDPage\"[\\s\\S]*?</select>)"), "<option").Count + "|"
        + SiteFixture.Find(html, "<option selected=\"selected\" value=\"(\\d+)\">\\d+</option>");

    [Fact]
    public void DateRangeTakesBothEndDaysWholeWithTotals()
    {
        // Rows one second outside each end of 2001-02-01 to 2001-02-03 must be left out, and rows
        // at 00:00:00 on the first day and 23:59:59 on the last kept. The kept deposits total 12.5
        // + 10 = 22.5, and there are no withdrawals.
        foreach (var (id, date, money) in new[] { ("D-0", "2001-01-31 23:59:59", 10m), ("D-1", "2001-02-01 00:00:00", 12.5m), ("D-2", "2001-02-03 23:59:59", 10m), ("D-3", "2001-02-04 00:00:00", 10m) })
            mSite.AddRequest(id, date, 0, 1, money: money);

        string html = mSite.Admin().Get("adminZ_Mapp_WMoneyRecord.aspx?Pageid=1&date_start=2001-02-01&date_end=2001-02-03&SelOutInType=0&SelState=0");
        // Newest first.
        Assert.Equal("D-2,D-1", SiteFixture.Ids(html));
        Assert.Equal("22.5|0", SiteFixture.Find(html, "id=\"labMoneyIn\">([^<]*)") + "|" + SiteFixture.Find(html, "id=\"labMoneyOut\">([^<]*)"));
    }

    [Fact]
    public void TypeAndStateFiltersNarrowTheList()
    {
        mSite.AddRequest("F-00", "2001-03-01 10:00:00", 0, 0);
        mSite.AddRequest("F-11", "2001-03-01 11:00:00", 1, 1);
        mSite.AddRequest("F-02", "2001-03-01 12:00:00", 0, 2);
        mSite.AddRequest("F-10", "2001-03-01 13:00:00", 1, 0);
        var browser = mSite.Admin();

        // State 3 selects ActionOver 0 rows and combines with the type filter, so deposits in
        // state 3 give only F-00.
        foreach (var (type, state, ids) in new[] { ("0", "0", "F-10,F-02,F-11,F-00"), ("1", "0", "F-10,F-11"), ("2", "0", "F-02,F-00"),
                                                    ("0", "1", "F-11"), ("0", "2", "F-02"), ("0", "3", "F-10,F-00"), ("2", "3", "F-00") })
            Assert.Equal(ids, SiteFixture.Ids(browser.Get(Url("2001-03-01", type, state))));
    }

    [Fact]
    public void PageCountAndPagePastTheLast()
    {
        var browser = mSite.Admin();
        // An empty range still reports one page, one option and page 1 selected.
        Assert.Equal("1|1|1", Pages(browser.Get(Url("1999-01-01"))));

        for (int i = 1; i <= 25; i++)
        {
            mSite.AddRequest("P-" + i.ToString("00"), "2002-01-01 10:00:00", 1, 1);
            // Twenty rows fill exactly two pages of ten.
            if (i == 20) Assert.Equal("2|2|2", Pages(browser.Get(Url("2002-01-01", page: "2"))));
        }

        // Page 9 is past the last page (3 for 25 rows), so it is shown as page 3. That page holds
        // the oldest five rows, listed in reverse insertion order because the dates are equal.
        string html = browser.Get(Url("2002-01-01", page: "9"));
        Assert.Equal("3|3|3", Pages(html));
        Assert.Equal("P-05,P-04,P-03,P-02,P-01", SiteFixture.Ids(html));
    }

    [Fact]
    public void NonNumericPageidAlerts()
    {
        Assert.StartsWith("<script>alert('错误信息！", mSite.Admin().Get(Url("2002-01-01", page: "x")));
    }

    [Fact]
    public void HiddenRowsLeaveTheListAndThePages()
    {
        var ids = new List<string>();
        // Eleven rows put H-11 to H-02 on page 1 and only H-01 on page 2.
        for (int i = 1; i <= 11; i++) ids.Add(mSite.AddRequest("H-" + i.ToString("00"), "2003-01-01 10:00:00", 0, 2));
        var browser = mSite.Admin();
        string url = Url("2003-01-01", page: "2");
        string page = browser.Get(url);
        Assert.Equal("2|2|2", Pages(page));

        // Hides the oldest and newest row, posting from page 2; TxtButData lists sysids, each
        // ended by &.
        string html = browser.PostBack(url, page, new Dictionary<string, string>
        {
            ["date_start"] = "2003-01-01", ["date_end"] = "2003-01-01", ["SelOutInType"] = "0", ["SelState"] = "0", ["DDPage"] = "2",
            ["TxtButData"] = ids[0] + "&" + ids[10] + "&", ["ButDelete"] = "删除"
        });

        // Hiding sets UserVisible to 1 and keeps the row.
        Assert.Equal("1\n1", mSite.Sql("SELECT UserVisible FROM T_MoneyOutInSq WHERE sysid IN (" + ids[0] + ", " + ids[10] + ")"));
        // Nine rows leave one page, so the requested page 2 falls back to 1.
        Assert.Equal("1|1|1", Pages(html));
        Assert.Equal("H-10,H-09,H-08,H-07,H-06,H-05,H-04,H-03,H-02", SiteFixture.Ids(html));
    }
}
