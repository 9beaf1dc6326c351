/*
 * Checks that the session's company number and admin id still name exactly one T_Admin row, using
 * the connection string in SqlConn, which the caller must set first. On failure it starts a
 * redirect to the logout address and returns false, so the caller should stop building the page.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.OleDb;

/// <summary>
/// 系统公用项：管理员登录验证
/// </summary>
public class SystemItemClass
{
    //时区
    private string mTimeZone;

    //数据库连接字符串
    public string SqlConn = "";

    public SystemItemClass(string vTimeZone)
    {
        mTimeZone = vTimeZone;
    }

    /// <summary>
    /// 管理员登录验证：会话中的管理员须在管理员表中，否则转到登出地址
    /// </summary>
    /// <param name="vPage"></param>
    /// <param name="vLogoutUrl"></param>
    public bool Manage_Login_Verification(Page vPage, string vLogoutUrl)
    {
        if (vPage.Session["cono"] != null && vPage.Session["AdminId"] != null)
        {
            OleDbDataAdapter Da = new OleDbDataAdapter(
                "SELECT AdminId FROM T_Admin WHERE CoNo = ? and AdminId = ?",
                new OleDbConnection(SqlConn));
            Da.SelectCommand.Parameters.AddWithValue("@CoNo", vPage.Session["cono"].ToString());
            Da.SelectCommand.Parameters.AddWithValue("@AdminId", vPage.Session["AdminId"].ToString());
            DataSet my_ds = new DataSet();
            Da.Fill(my_ds, "Admin");
            if (my_ds.Tables["Admin"].Rows.Count == 1)
            {
                return (true);
            }
        }

        // Reached when either session key is missing or the lookup does not return exactly one
        // row.
        vPage.Response.Redirect(vLogoutUrl, false);
        return (false);
    }
}
