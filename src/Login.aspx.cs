/*
 * Handles the admin login form. With all three fields filled, it looks up the T_Admin row that
 * matches company number, account and password, and stores the company number and that row's id,
 * name and level in the session. It then redirects to WMoneyManage.aspx. On any failure an alert
 * script is written ahead of the page and the page stays.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Data.OleDb;

public partial class adminZ_Mapp_Login : System.Web.UI.Page
{
    /// <summary>
    /// 登录事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ButLogin_Click(object sender, EventArgs e)
    {
        try
        {
            if (TxtCoNo.Value == "" || TxtAdminId.Value == "" || TxtPassword.Value == "")
            {
                Response.Write("<script>alert('请输入公司编号、管理员帐号和密码！')</script>");
                return;
            }

            //检索管理员
            OleDbDataAdapter Da = new OleDbDataAdapter(
                "SELECT AdminId, AdminName, AdminLevel FROM T_Admin WHERE CoNo = ? and AdminId = ? and AdminPass = ?",
                new OleDbConnection(Application["MySqlConn"].ToString()));
            // OleDb binds the ? marks by position, so these three must stay in the WHERE clause's
            // order; the names are only labels.
            Da.SelectCommand.Parameters.AddWithValue("@CoNo", TxtCoNo.Value);
            Da.SelectCommand.Parameters.AddWithValue("@AdminId", TxtAdminId.Value);
            Da.SelectCommand.Parameters.AddWithValue("@AdminPass", TxtPassword.Value);
            DataSet my_ds = new DataSet();
            Da.Fill(my_ds, "Admin");

            // Zero matching rows or more than one both count as a failed login.
            if (my_ds.Tables["Admin"].Rows.Count != 1)
            {
                Response.Write("<script>alert('公司编号、管理员帐号或密码错误！')</script>");
                return;
            }

            //设置会话
            DataRow DR = my_ds.Tables["Admin"].Rows[0];
            Session["cono"] = TxtCoNo.Value;
            Session["AdminId"] = DR["AdminId"].ToString();
            Session["Adminname"] = DR["AdminName"].ToString();
            Session["AdminLevel"] = DR["AdminLevel"].ToString();

            // Passing false keeps Redirect from ending the response with a ThreadAbortException,
            // which the catch (Exception) below would turn into an alert.
            Response.Redirect("WMoneyManage.aspx", false);
        }
        catch (OleDbException ex)
        {
            // Single quotes are replaced so the message cannot close the alert string early.
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
        }
    }
}
