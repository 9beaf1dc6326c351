/*
 * Lists the pending money-in and money-out requests of the logged-in company and lets an operator
 * approve or reject them in one batch. Page_Load checks the login and an AdminLevel of "0", and
 * reads the session ids and the page and filter query values. On the first request it opens the
 * connection, fills the two memo arrays with lListMemo and builds the table with ShowData. Those
 * arrays are shared state: ShowData puts them into each row's select, and DataDelete turns posted
 * indexes back into memo text through them, so lListMemo must run before both. On postback,
 * ButDelete_Click opens the connection and DataDelete reads two hidden fields of sysid=index
 * pairs, approving through ButDataToBaseA and rejecting through ButDataToBaseB.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;

public partial class adminZ_Mapp_WMoneyManage : System.Web.UI.Page
{
    //每页显示行数
    private int PageRow = 10;

    //每页显示列数
    private int PageCol = 1;

    //公司id
    private string mcono = "";

    //数据库连接对象
    private OleDbConnection myConnection;

    //翻页位置
    private int NowPage;

    //管理员编号
    private string mManageId;

    //管理员名称
    private string mManageName;

    //备注
    private HtmlSelect mListMemo;

    //备注数组--收入
    private ListItem[] lListItemInArr;

    //备注数组--支出
    private ListItem[] lListItemOutArr;

   


    /// <summary>
    /// 页面事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Any exception during setup lands in the catches below and is shown as a browser alert
        // instead of an error page. That includes a missing Application or Session entry, since
        // ToString on null throws.
        try
        {
            //设置每页显示行数
            string mStr = Application["MyShowPageRowNumber"].ToString();
            // A setting that is not an integer makes int.Parse throw, and the catch then skips the
            // rest of the load.
            PageRow = int.Parse(mStr);

            //设置数据连接
            myConnection = new OleDbConnection(Application["MySqlConn"].ToString());

            //权限验证
            SystemItemClass mySystemItemClass = new SystemItemClass(Application["TimeZone"].ToString());
            mySystemItemClass.SqlConn = Application["MySqlConn"].ToString();
            // A false result ends the load before any session value is read or any data is shown.
            if (!mySystemItemClass.Manage_Login_Verification
                (this.Page, Application["ManageLogoutUrl"].ToString()))
            {
                return;
            }

            //取对应操作员有没有管理该页面的权限
            if (Session["AdminLevel"].ToString() != "0")
            {
                // Any AdminLevel other than "0" gets a script that sends the browser back, and the
                // return keeps the table from being built.
                Response.Write("<script>history.back()</script>");
                return;
            }

            //设置公司编号
            this.mcono = Session["cono"].ToString();

            //设置管理员编号
            this.mManageId = Session["AdminId"].ToString();

            //设置管理员名称
            this.mManageName = Session["Adminname"].ToString();

            //翻页位置
            if (Request.QueryString["Pageid"] == null)
            {
                // Without a Pageid the first page is assumed. A Pageid that is not a number makes
                // int.Parse throw into the catch below.
                NowPage = 1;
            }
            else
            {
                NowPage = int.Parse(Request.QueryString["Pageid"]);
            }

            //显示方式
            if (Request.QueryString["SelOutInType"] != null)
            {
                // A query value preselects the filter, and ShowData reads this control when it
                // builds its WHERE clause.
                this.SelOutInType.Value = Request.QueryString["SelOutInType"].ToString();
            }

            // Only the first request builds the list here. On postback the button handler opens
            // the connection itself, reloads the memos and calls ShowData after processing.
            if (!IsPostBack)
            {
                //打开数据连接
                myConnection.Open();

                //列出备注
                lListMemo();

                //显示数据列表
                ShowData();

                //关闭连接
                myConnection.Close();
            }
        }
        catch (OleDbException ex)
        {
            // Single quotes in the message become spaces so the text cannot end the JavaScript
            // string passed to alert early. The other catches in this page do the same.
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
        }
    }


    /// <summary>
    /// 列出备注
    /// </summary>
    private void lListMemo()
    {
        //收入
        string sql = "SELECT sysid, ActionMemo, ActionOutIn FROM T_MoneyActionMemo   where ActionOutIn = 0 ";
        // Memo rows with ActionOutIn = 0 fill the income dropdown array.
        OleDbDataAdapter Da = new OleDbDataAdapter(sql, myConnection);
        DataSet my_ds = new DataSet();
        Da.Fill(my_ds, "ActionMemo");

        DataView my_view = my_ds.Tables["ActionMemo"].DefaultView;
        int _count = my_view.Count;

        // The array is one longer than the row count so slot 0 can hold a blank default. With 3
        // memo rows it has 4 items, indexes 0 to 3.
        lListItemInArr = new ListItem[_count + 1];

        //默认记录
        lListItemInArr[0] = new ListItem();
        // The blank default has value "0", so a posted index of 0 maps back to empty memo text in
        // DataDelete.
        lListItemInArr[0].Value = "0";
        lListItemInArr[0].Text = "";
        for (int i = 0; i < _count; i++)
        {
            lListItemInArr[i + 1] = new ListItem();
            DataRow DR = my_ds.Tables["ActionMemo"].Rows[i];
            lListItemInArr[i + 1].Text = DR["ActionMemo"].ToString();
            // Item values are positions in this array, not the table's sysid: row i gets value
            // i+1, and DataDelete indexes the same array with that number to get the text back.
            // With no ORDER BY, this holds only while the query returns the same rows in the same
            // order at render time and at postback.
            lListItemInArr[i + 1].Value = (i + 1).ToString();
        }



        //支出
        sql = "SELECT sysid, ActionMemo, ActionOutIn FROM T_MoneyActionMemo   where ActionOutIn = 1 ";
        // The same construction for ActionOutIn = 1 rows fills the outgoing array, which
        // ButDataToBaseB's memo lookup also uses.
        Da = new OleDbDataAdapter(sql, myConnection);
        my_ds = new DataSet();
        Da.Fill(my_ds, "ActionMemo");

        my_view = my_ds.Tables["ActionMemo"].DefaultView;
        _count = my_view.Count;

        lListItemOutArr = new ListItem[_count + 1];

        //默认记录
        lListItemOutArr[0] = new ListItem();
        lListItemOutArr[0].Value = "0";
        lListItemOutArr[0].Text = "";
        for (int i = 0; i < _count; i++)
        {
            lListItemOutArr[i + 1] = new ListItem();
            DataRow DR = my_ds.Tables["ActionMemo"].Rows[i];
            lListItemOutArr[i + 1].Text = DR["ActionMemo"].ToString();
            lListItemOutArr[i + 1].Value = (i + 1).ToString();
        }
    }


    /// <summary>
    /// 数据显示
    /// </summary>
    private void ShowData()
    {
        // _TdID counts the rendered rows, so Memo0, SelButY0 and SelButN0 belong to the first
        // shown row, Memo1 and its checkboxes to the second, and so on.
        int _TdID = 0;
        // These totals cover only the rows rendered on this page, not every pending request.
        decimal ActionMoneyIn = 0;
        decimal ActionMoneyOut = 0;
        try
        {
            //总数据量
            int IntRecordCount = 0;

            // With NowPage at 1, the row offset computed below starts at 0.
            NowPage = 1;

            // The base filter is blank. The cases below append an AND clause after the fixed
            // company and ActionOver conditions.
            string sql_where = "   ";
            switch (SelOutInType.Value)
            {
                // "0" and unknown values show both directions, "1" shows OutIn = 1 and "2" shows
                // OutIn = 0.
                case "0":
                    break;
                case "1":
                    sql_where += " and OutIn = 1 ";
                    break;
                case "2":
                    sql_where += " and OutIn = 0 ";
                    break;
                default:
                    break;
            }

            // Only pending requests (ActionOver=0) of the session's company are fetched, newest
            // sysid first.
            string sql = "SELECT  sysid,"+
                "ActionId, BankID, BankName, CoNo,"+
                "ManageId, ManageName, "+
                "ManageDate,"+
                "IpAddress,"+
                "OutIn," +
                " ActionMoney, ActionMemo, OutIn, "+
                "Userid,UserName, ActionOver, "+
                "ActionDate,"+
                "BankUserCaption, BankUserId," +
                "BankUserCaption, BankUserTel," +
                "xyndyn" +
                " FROM V_MoneyOutInSq " +
                "WHERE  cono = '" + Session["CoNo"].ToString() + "'" +
                        sql_where + 
                        " and ActionOver=0  ORDER BY sysid DESC ";

            //检索数据
            OleDbDataAdapter Da = new OleDbDataAdapter(
                    sql, 
                    myConnection);
            DataSet my_ds = new DataSet();
            Da.Fill(my_ds, "tmWin");


            //分页
            int PageCount;
            if (IntRecordCount == 0)
            {
                // IntRecordCount stays 0, so this branch always runs. For example, 25 rows with 10
                // per page and 1 column give 2 by integer division.
                PageCount = my_ds.Tables["tmWin"].Rows.Count / (PageRow * PageCol);
            }
            DataRow DR;
            HtmlSelect mySelect = new HtmlSelect();
            // The grid walks PageRow rows by PageCol columns, and each cell position maps to one
            // data row.
            for (int i = 0; i < PageRow; i++)
            {
                HtmlTableRow TR = new HtmlTableRow();

                for (int j = 0; j < PageCol; j++)
                {
                    // rn is the absolute data row. With PageRow 10, PageCol 1, NowPage 2, i = 3
                    // and j = 0 it is 10*1*1 + 3*1 + 0 = 13.
                    int rn = PageRow * PageCol * (NowPage - 1) + i * PageCol + j;
                    // Positions past the end of the result leave the row without cells, so a short
                    // result yields fewer table rows.
                    if (rn < my_ds.Tables["tmWin"].Rows.Count && rn > -1)
                    {
                        DR = my_ds.Tables["tmWin"].Rows[rn];

                        HtmlTableCell TD;


                        TD = new HtmlTableCell();
                        // Database text is HTML-encoded before it goes into InnerHtml, so stored
                        // values render as text, not markup.
                        TD.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(DR["ActionId"].ToString()) + "</P>";
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        // DateTime.Parse follows the current culture. A value it cannot read
                        // throws into the catch and stops rendering partway through the table.
                        DateTime vDateTime = DateTime.Parse(DR["ActionDate"].ToString());
                        TD.InnerHtml = "<P align=\"center\">" + vDateTime.ToString("yyyy-MM-dd") + "<br/>" + vDateTime.ToString("HH:mm:ss") + "</P>";
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        TD.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(DR["UserId"].ToString()) + "  <font color=\"#800000\">"+ HttpUtility.HtmlEncode(DR["userName"].ToString()) + "</FONT><br/>"+HttpUtility.HtmlEncode(DR["IpAddress"].ToString()) + "</P>";
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        TD.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(DR["BankName"].ToString()) + "<br/>" + HttpUtility.HtmlEncode(DR["BankUserId"].ToString()) + "</P>";
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        TD.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(DR["BankUserCaption"].ToString()) + "<br/>" + HttpUtility.HtmlEncode(DR["BankUserTel"].ToString()) + "</P>";
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        TD.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(DR["xyndyn"].ToString()) + "</P>";
                        TR.Controls.Add(TD);


                        string sActionOver = "";
                        // ActionOver picks the amount cell's style: 1 green, 2 red and struck
                        // through, anything else plain. The query keeps only ActionOver=0, so rows
                        // here get the plain style.
                        switch (DR["ActionOver"].ToString())
                        {
                            //申请
                            case "0":
                                sActionOver = "";
                                break;

                            //成功
                            case "1":
                                sActionOver = "style=\"BACKGROUND-COLOR: lime; \" ";
                                break;

                            //退回
                            case "2":
                                sActionOver = "style=\"BACKGROUND-COLOR: Red; TEXT-DECORATION: line-through \" ";
                                break;

                            default:
                                sActionOver = "";
                                break;
                        }


                        // Each row gets a new select, filled from the income or the outgoing memo
                        // array depending on the row's direction.
                        mySelect = new HtmlSelect();
                        // OutIn "0" leaves the first money column blank and puts the amount in the
                        // second. Any other value puts it in the first, so outgoing comes before
                        // income.
                        if (DR["OutIn"].ToString() == "0")
                        {
                            //入款
                            TD = new HtmlTableCell();
                            TD.InnerHtml = "<P align=\"center\"></P>";
                            TR.Controls.Add(TD);

                            TD = new HtmlTableCell();
                            TD.InnerHtml = "<P align=\"center\" " + sActionOver + "> " + HttpUtility.HtmlEncode(DR["ActionMoney"].ToString()) + "</P>";
                            TR.Controls.Add(TD);

                            mySelect.Items.AddRange(lListItemInArr);
                        }
                        else
                        {
                            //支出
                            TD = new HtmlTableCell();
                            TD.InnerHtml = "<P align=\"center\" " + sActionOver + ">" + HttpUtility.HtmlEncode(DR["ActionMoney"].ToString()) + "</P>";
                            TR.Controls.Add(TD);

                            TD = new HtmlTableCell();
                            TD.InnerHtml = "<P align=\"center\"></P>";
                            TR.Controls.Add(TD);

                            mySelect.Items.AddRange(lListItemOutArr);
                        }

                        // decimal.Parse of an amount that is not a number throws, which ends
                        // rendering at that row with an alert and leaves the totals unset.
                        if (DR["OutIn"].ToString() == "0")
                        {
                            ActionMoneyIn = ActionMoneyIn + decimal.Parse(DR["ActionMoney"].ToString());
                        }
                        else
                        {
                            ActionMoneyOut = ActionMoneyOut + decimal.Parse(DR["ActionMoney"].ToString());
                        }


                        TD = new HtmlTableCell();
                        // The shared _TdID suffix ties this select to the two checkboxes of the
                        // same row.
                        mySelect.ID = "Memo" + _TdID;
                        mySelect.Attributes.Add("Style", "width: 100px");
                        TD.Controls.Add(mySelect);
                        TR.Controls.Add(TD);




                        TD = new HtmlTableCell();
                        HtmlInputCheckBox mCheck = new HtmlInputCheckBox();
                        // Both checkboxes carry the request's sysid as their value. Each onclick
                        // hands CheckSelect its own id first and its partner's id second.
                        mCheck.ID = "SelButY" + _TdID;
                        mCheck.Value = DR["sysid"].ToString();
                        mCheck.Attributes.Add("onclick", "CheckSelect('SelButY" + _TdID + "','SelButN" + _TdID + "');");
                        TD.Controls.Add(mCheck);
                        TR.Controls.Add(TD);


                        TD = new HtmlTableCell();
                        HtmlInputCheckBox mCheck2 = new HtmlInputCheckBox();
                        mCheck2.ID = "SelButN" + _TdID;
                        mCheck2.Value = DR["sysid"].ToString();
                        mCheck2.Attributes.Add("onclick", "CheckSelect('SelButN" + _TdID + "','SelButY" + _TdID + "');");
                        TD.Controls.Add(mCheck2);
                        TR.Controls.Add(TD);

                        _TdID++;
                    }


                    // Rows that got no cells are not appended, so no empty rows show up past the
                    // data.
                    if (TR.Controls.Count > 0)
                    {
                        TR.Attributes.Add("class", "m_rig");
                        TR.Attributes.Add("onmousedown", "light_bar(this,'clk')");
                        TR.Attributes.Add("onmouseover", "light_bar(this,'ovr')");
                        TR.Attributes.Add("onmouseout", "light_bar(this,'out')");
                        MyTbody.Controls.Add(TR);
                    }
                }
            }

            // The totals appear in decimal's default string form, for example 1250.50 if the
            // amounts carry two decimals.
            labMoneyIn.Text = ActionMoneyIn.ToString();
            labMoneyOut.Text = ActionMoneyOut.ToString();
        }
        catch (OleDbException ex)
        {
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
        }

    }


    /// <summary>
    /// 审核事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void ButDelete_Click(object sender, EventArgs e)
    {
        // On postback Page_Load leaves the connection closed, so it is opened here for the whole
        // batch. If Open throws, the catch shows an alert.
        try
        {
            //打开数据连接
            myConnection.Open();

            // DataDelete shows its own alert before returning false. The connection is closed on
            // both paths.
            if (!DataDelete())
            {
                //关闭连接
                myConnection.Close();
                return;
            }

            //关闭连接
            myConnection.Close();
        }
        catch (OleDbException ex)
        {
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
        }

    }


    /// <summary>
    /// 审核资料
    /// </summary>
    private bool DataDelete()
    {
        //需设置的值
        string sValue;
        //数组1
        string[] my_Value;
        //变量值
        string ItemValue;
        //变量值
        string MsgValue;
        
        // The memo arrays are rebuilt because page fields start empty on every request, and posted
        // indexes are resolved against this fresh copy.
        try
        {

           //更新备注
            lListMemo();


            // The field holds '&'-joined entries in the form sysid=memoIndex. For example,
            // "15=2&18=0" approves request 15 with the second income memo and request 18 with a
            // blank memo.
            sValue = this.TxtButDataY.Value;
            my_Value = sValue.Split('&');
            foreach (string my_str in my_Value)
            {
                // Empty pieces from a leading, trailing or doubled '&' are skipped.
                if (my_str != "")
                {
                    // In a piece without '=', IndexOf gives -1 and Substring(0, -1) throws. The
                    // catch turns that into an alert and false, and entries already processed stay
                    // committed.
                    ItemValue = my_str.Substring(0, my_str.IndexOf("="));
                    MsgValue = my_str.Substring(my_str.IndexOf("=") + 1);

                    // The memo index picks text from the income array, and an index past its end
                    // throws. A false result from ButDataToBaseA does not stop the loop.
                    ButDataToBaseA(ItemValue, lListItemInArr[int.Parse(MsgValue)].Text);
                }
            }

            // The second field uses the same format for rejections, resolved against the outgoing
            // memo array.
            sValue = this.TxtButDataN.Value;
            my_Value = sValue.Split('&');
            foreach (string my_str in my_Value)
            {
                if (my_str != "")
                {
                    ItemValue = my_str.Substring(0, my_str.IndexOf("="));
                    MsgValue = my_str.Substring(my_str.IndexOf("=") + 1);

                    ButDataToBaseB(ItemValue, lListItemOutArr[int.Parse(MsgValue)].Text);
                }
            }

            // The table is rebuilt after processing, so handled requests, no longer ActionOver=0,
            // drop off the list.
            ShowData();


            return (true);
        }
        catch (OleDbException ex)
        {
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
            return (false);
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
            return (false);
        }
    }


    /// <summary>
    /// 审核通过
    /// </summary>
    /// <param name="vSysId"></param>
    /// <param name="vActionMemo"></param>
    private bool ButDataToBaseA(string vSysId, string vActionMemo)
    {
        // ClsDataManage is given this page's open connection, and its transaction calls below wrap
        // the status update, the record insert and the balance change.
        ClsDataManage ClsDataManage = new ClsDataManage(Application["TimeZone"].ToString());
        ClsDataManage.SetMyConnection = this.myConnection;

        string mmy_sql;
        DataSet my_ds;
        DataRow mmy_dr;

        //金额
        string vActionMoney;
        //入款出款标识
        string vOutIn;
        //会员帐号
        string vUserid;


        try
        {
            //编号须为数字
            long mSysIdCheck;
            // The id is placed into the SQL as a bare number, so anything long.TryParse rejects
            // returns false before any query runs.
            if (!long.TryParse(vSysId, out mSysIdCheck))
            {
                return (false);
            }

            mmy_sql = "SELECT  Userid,ActionMoney," +
               "OutIn   " +
               "FROM V_MoneyOutInSq " +
               "WHERE cono ='" + mcono + "' " +
               "and ActionOver=0 and sysid=" +
               vSysId + "";

            my_ds = new DataSet();
            ClsDataManage.GetDataSet(this.Page, ref my_ds, mmy_sql);

            // Exactly one pending match is required. Zero rows means the request is no longer
            // pending, and the method returns false with nothing changed.
            if (my_ds.Tables[0].Rows.Count == 1)
            {
                mmy_dr = my_ds.Tables[0].Rows[0];
                vActionMoney = mmy_dr["ActionMoney"].ToString();
                vOutIn = mmy_dr["OutIn"].ToString();
                vUserid = mmy_dr["Userid"].ToString();
            }
            else
            {
                return (false);
            }
            
            

            //设置时间
            System.DateTime ATime = ClsGetNow.GetNowTimeZone(Application["TimeZone"].ToString());
            // The current time in the configured zone, formatted as text for the SQL literals
            // below.
            string V_ManageDate = ATime.ToString("yyyy-MM-dd HH:mm:ss");



            // One transaction covers the status change, the record insert and the balance update,
            // in that order.
            ClsDataManage.TransactionBegin();

            //更新操作
            mmy_sql = "Update T_MoneyOutInSq " +
                        " set  ActionOver=1," +
                        "ActionMemo= '" + vActionMemo.Replace("'", "''") + "', " +
                        " ManageId= '" + mManageId + "'," +
                        "ManageName= '" + mManageName + "'," +
                        "ManageDate= '" + V_ManageDate + "'  " +
                        " WHERE CoNo='" + mcono + "' and ActionOver=0 and (sysid=" + vSysId + ")";

            //已由他人审核
            if (ClsDataManage.ExecuteDataUpdate(this.Page, mmy_sql) != 1)
            {
                // Because ActionOver=0 is in the WHERE clause, a request whose status changed
                // after the read above matches nothing. Any count other than 1 rolls back and
                // skips the insert and the balance change.
                ClsDataManage.TransactionRollback();
                return (false);
            }


            //添加相应记录
            string ActionIp = this.Page.Request.UserHostAddress;
            // The two INSERT texts differ only in the OutIn literal, 0 or 1, copied from the
            // request. ActionId stores the request's sysid.
            if (vOutIn == "0")
            {
                //入款
                mmy_sql = "INSERT INTO t_money_out_in_record " +
                     " (ActionId, CoNo,ManageId ,ManageName, IpAddress,  ActionMoney,   OutIn, Userid,  ActionDate " +
                 "     ) " +
                 " VALUES ('" + vSysId + "','" + Session["CoNo"].ToString() + "','" + mManageId + "','" +
                  mManageName + "','" + ActionIp + "'  ,"
                 + vActionMoney + "  ,0 ,'" + vUserid + "'  ,'" + V_ManageDate + "'  ) ";

            }
            else
            {
                //支出
                mmy_sql = "INSERT INTO t_money_out_in_record " +
                     " (ActionId, CoNo,ManageId ,ManageName, IpAddress,  ActionMoney,   OutIn, Userid,  ActionDate " +
                 "     ) " +
                 " VALUES ('" + vSysId + "','" + Session["CoNo"].ToString() + "','" + mManageId + "','" +
                  mManageName + "','" + ActionIp + "'  ,"
                 + vActionMoney + "  ,1 ,'" + vUserid + "'  ,'" + V_ManageDate + "'  ) ";

            }

            // The row count here is not checked, so only an exception reaches the rollback in the
            // catch.
            ClsDataManage.ExecuteDataUpdate(this.Page, mmy_sql);

            //更新帐户总额
            if (vOutIn == "0")
            {
                //入款
                mmy_sql = "update SystemUsers " +
                " set xynd  = xynd + " + vActionMoney +
                " ," + "CashNumber  = CashNumber + " + vActionMoney +
                "  where  CoNo='" + mcono + "' and userid = '" + vUserid + "' ";
            }
            else
            {
                //支出
                mmy_sql = "update SystemUsers " +
                " set xynd  = xynd - " + vActionMoney +
                " ," + "CashNumber  = CashNumber - " + vActionMoney +
                "  where  CoNo='" + mcono + "' and userid = '" + vUserid + "' ";
            }

            // Income adds the amount to both xynd and CashNumber, and outgoing subtracts it from
            // both. An outgoing request of 100 on a CashNumber of 500 leaves 400.
            ClsDataManage.ExecuteDataUpdate(this.Page, mmy_sql);


            // The commit comes only after all three statements. An exception in any of them goes
            // to a catch that rolls back.
            ClsDataManage.TransactionCommit();
            return (true);

        }
        catch (OleDbException ex)
        {
            // After the rollback and alert the method returns false, and DataDelete's loop goes on
            // with the next entry.
            ClsDataManage.TransactionRollback();
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
            return (false);
        }
        catch (Exception ex)
        {
            ClsDataManage.TransactionRollback();
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
            return (false);
        }


    }


    /// <summary>
    /// 审核拒绝
    /// </summary>
    /// <param name="vSysId"></param>
    /// <param name="vActionMemo"></param>
    private bool ButDataToBaseB(string vSysId, string vActionMemo)
    {
        // The transaction stays null, so the command runs without one and a rejection changes only
        // the request row.
        OleDbTransaction transaction = null;
        OleDbCommand my_cmd = new OleDbCommand();

        try
        {
            //编号须为数字
            long mSysIdCheck;
            // The same numeric check as in ButDataToBaseA applies before the id goes into the SQL.
            if (!long.TryParse(vSysId, out mSysIdCheck))
            {
                return (false);
            }

            my_cmd.Transaction = transaction;
            my_cmd.Connection = this.myConnection;

            //设置时间
            System.DateTime ATime = ClsGetNow.GetNowTimeZone(Application["TimeZone"].ToString());
            string V_ManageDate = ATime.ToString("yyyy-MM-dd HH:mm:ss");


            //状态变为2
            my_cmd.CommandText = "Update T_MoneyOutInSq " +
                        " set ActionOver=2," +
                        "ActionMemo= '" + vActionMemo.Replace("'", "''") + "', " +
                        " ManageId= '" + mManageId + "'," +
                        "ManageName= '" + mManageName + "'," +
                        "ManageDate= '" + V_ManageDate + "'  " +
                        " WHERE CoNo='" + mcono + "' and ActionOver=0 and (sysid=" + vSysId + ")";

            // ActionOver=0 in the WHERE clause makes a repeat rejection, or one after an approval,
            // match nothing. The affected count is discarded, so the method still returns true.
            my_cmd.ExecuteNonQuery();

            return (true);
        }
        catch (OleDbException ex)
        {
            // An exception here returns false, and DataDelete keeps processing the remaining
            // rejections.
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
            return (false);
        }
        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
            return (false);
        }



    }
}
