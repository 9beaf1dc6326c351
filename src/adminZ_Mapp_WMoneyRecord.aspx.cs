/*
 * Lists money out/in requests from the V_MoneyOutInSq view for the session's company. The list is
 * filtered by a date range, an in/out type and an approval state, then drawn page by page into
 * MyTbody with in and out totals. Page_Load checks the manager login and admin level and copies
 * the page number and filters from the query string into the controls. On the first request it
 * opens the connection, calls ShowData and closes the connection. ButDelete_Click passes each
 * sysid from TxtButData to ButDataToBase, which sets UserVisible to 1 so ShowData's UserVisible =
 * 0 filter drops the record, and then redraws the list.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.OleDb;


public partial class adminZ_Mapp_WMoneyRecord : System.Web.UI.Page
{
    /// <summary>
    /// Rows drawn per page. Page_Load overwrites it from the MyShowPageRowNumber application
    /// setting, so this starting value only holds if that code is skipped.
    /// </summary>
    private int PageRow = 10;
    /// <summary>
    /// Records per table row. ShowData shows PageRow * PageCol records on each page.
    /// </summary>
    private int PageCol = 1;
    /// <summary>
    /// Company number taken from Session["cono"] in Page_Load and used only in ButDataToBase's
    /// update; ShowData reads the session value itself.
    /// </summary>
    private string mcono = "";
    /// <summary>
    /// Created on each Page_Load from the MySqlConn application setting. It must be open before
    /// ButDataToBase runs, so callers open it around their work.
    /// </summary>
    private OleDbConnection myConnection;
    /// <summary>
    /// Requested page from the Pageid query value; ShowData lowers it to the last page when it is
    /// too high.
    /// </summary>
    private int NowPage;

    /// <summary>
    /// Builds the filter, loads every matching record, works out the page count, refills DDPage,
    /// draws the current page's rows and sums its amounts. An error shows an alert and stops the
    /// drawing where it happened.
    /// </summary>
    private void ShowData(int LNowPage)
    {
        int i = 0;
        decimal mOutMoney = 0, mInMoney = 0;
        try
        {
            NowPage = LNowPage;
            string strWhere;
            // Both ends compare the date as 'yyyy-MM-dd' text, so the time of day is ignored and
            // every record on date_end is included.
            strWhere = " and (format(ActionDate,'yyyy-MM-dd') >= ? and format(ActionDate,'yyyy-MM-dd') <= ?) ";
             //判断显示类型
            switch (SelOutInType.Value)
            {
                case "0"://全部
                    break;
                // Type "1" keeps OutIn = 1 and "2" keeps OutIn = 0. "0", "3" and any other value
                // add no condition, so all types are shown.
                case "1":
                    strWhere += " and OutIn = 1 ";
                    break;
                case "2":
                    strWhere += " and OutIn = 0 ";
                    break;
                case "3"://其它
                    break;
                default:
                    break;
            }
            //判断显示类型
            switch (SelState.Value)
            {
                case "0"://全部
                    break;
                case "1"://批准
                    // States "1", "2" and "3" keep ActionOver 1, 2 and 0. ActionOver 3 and other
                    // values are only listed when no state filter applies.
                    strWhere += " and ActionOver = 1 ";
                    break;
                case "2"://拒绝
                    strWhere += " and ActionOver = 2 ";
                    break;
                case "3"://未定
                    strWhere += " and ActionOver = 0 ";
                    break;
                default:
                    break;
            }

            System.Data.OleDb.OleDbDataAdapter myCommand;
            System.Data.DataSet myDataSet;
            // UserVisible = 0 leaves out records hidden by ButDataToBase. Newest sysid comes
            // first.
            myCommand = new OleDbDataAdapter("SELECT  sysid,ActionId, BankID, BankName, CoNo,ManageId, ManageName, ManageDate,IpAddress,OutIn, "
                    + " ActionMoney, ActionMemo, OutIn, Userid,UserName, ActionOver, ActionDate,BankUserCaption, BankUserId, BankUserTel "
                    + " FROM V_MoneyOutInSq WHERE  cono = ? "
                    + "and UserVisible =0 "
                    + strWhere + "  ORDER BY sysid DESC ", this.myConnection);
            // OleDb binds the ? markers by position, not by name, so these three values must be
            // added in the order cono, start date, end date.
            myCommand.SelectCommand.Parameters.AddWithValue("@CoNo", Session["CoNo"].ToString());
            myCommand.SelectCommand.Parameters.AddWithValue("@DateStart", date_start.Value);
            myCommand.SelectCommand.Parameters.AddWithValue("@DateEnd", date_end.Value);
            myDataSet = new DataSet();
            // The whole filtered set is held in memory; paging is done by index below.
            myCommand.Fill(myDataSet, "tmWin");

            int TmpPage;
            // Integer division of (rows - 1) before the +1: 20 rows at 10 per page give 2 pages,
            // 25 rows give 3, and no rows still give 1.
            TmpPage = (myDataSet.Tables["tmWin"].Rows.Count - 1) / (PageRow * PageCol) + 1;
            LabPageCont.Text = TmpPage.ToString();

            // The page drop-down is rebuilt on every draw, so it follows the row count after a
            // postback too.
            //生成DropDownLis选项表
            DDPage.Items.Clear();
            for (int f = 0; f < TmpPage; f++)
            {
                int g = f + 1;
                DDPage.Items.Add(g.ToString());
            }
            // A requested page beyond the last one selects and draws the last page.
            if (LNowPage > TmpPage)
            {
                DDPage.Value = TmpPage.ToString();
                NowPage = TmpPage;
            }
            else
                DDPage.Value = LNowPage.ToString();


            HtmlTableRow tmpRow;
            HtmlTableCell mCell;
            HtmlInputCheckBox mCheckBut;

            //按行列显示数据
            for (int r = 0; r < PageRow; r++)
            {
                tmpRow = new HtmlTableRow();

                for (int C = 0; C < PageCol; C++)
                {
                    // Index of the record for this cell. For PageRow 10, PageCol 1, NowPage 3, r 4
                    // and C 0 it is 10*1*2 + 4 + 0 = 24, the 25th record. A page number of zero or
                    // below gives negative indexes, so no rows are drawn.
                    int TmpRecordPointer = PageRow * PageCol * (NowPage - 1) + r * PageCol + C;
                    if (TmpRecordPointer < myDataSet.Tables["tmWin"].Rows.Count && TmpRecordPointer > -1)
                    {
                        // Cells in order: action id, action date, user and IP, bank, manager,
                        // manage date, state, memo, two amount columns and a checkbox.
                        DataRow tmrs = myDataSet.Tables["tmWin"].Rows[TmpRecordPointer];
                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(tmrs["ActionId"].ToString()) + "</P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        DateTime ActionDateTime;
                        ActionDateTime = DateTime.Parse(tmrs["ActionDate"].ToString());
                        mCell.InnerHtml = "<P align=\"center\">" + ActionDateTime.ToString("yyyy-MM-dd") + "<br/>" + ActionDateTime.ToString("HH:mm:ss") + "</P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(tmrs["UserId"].ToString()) + "  <font color=\"#800000\">" + HttpUtility.HtmlEncode(tmrs["userName"].ToString()) + "</FONT><br/>"
                            + HttpUtility.HtmlEncode(tmrs["IpAddress"].ToString())
                        + "</P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">  <font color=\"#800000\">" + HttpUtility.HtmlEncode(tmrs["BankName"].ToString()) + "</FONT> </P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(tmrs["ManageId"].ToString()) + "  <br/><font color=\"#800000\">" + HttpUtility.HtmlEncode(tmrs["ManageName"].ToString()) + "</FONT> </P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        ActionDateTime = DateTime.Parse(tmrs["ManageDate"].ToString());
                        mCell.InnerHtml = "<P align=\"center\">" + ActionDateTime.ToString("yyyy-MM-dd") + "<br/>" + ActionDateTime.ToString("HH:mm:ss") + "</P>";
                        tmpRow.Controls.Add(mCell);

                        string mActionOver = "";
                        string aBackColor = "";
                        // Turns ActionOver into a label. Approved rows get a lime amount cell and
                        // refused rows a red, struck-through one; other states keep the default
                        // look.
                        switch (tmrs["ActionOver"].ToString())
                        {
                            case "0":
                                mActionOver = "待批";
                                break;
                            case "1":
                                mActionOver = "批准";
                                aBackColor = "style=\"BACKGROUND-COLOR: lime; \" ";
                                break;
                            case "2":
                                mActionOver = "拒绝";
                                aBackColor = "style=\"BACKGROUND-COLOR: Red; TEXT-DECORATION: line-through \" ";
                                break;
                            case "3":
                                mActionOver = "外接输入";
                                break;
                            default:
                                mActionOver = "其它输入";
                                break;
                        }
                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">" + mActionOver 
                           + "</P>";
                        tmpRow.Controls.Add(mCell);

                        mCell = new HtmlTableCell();
                        mCell.InnerHtml = "<P align=\"center\">" + HttpUtility.HtmlEncode(tmrs["ActionMemo"].ToString()) + "</P>";
                        tmpRow.Controls.Add(mCell);

                        // OutIn 0 puts the amount in the second amount column and leaves the first
                        // empty. Every other OutIn value uses the first column.
                        if (tmrs["OutIn"].ToString() == "0")
                        {
                            mCell = new HtmlTableCell();
                            mCell.InnerHtml = "<P align=\"center\"></P>";
                            tmpRow.Controls.Add(mCell);

                            mCell = new HtmlTableCell();
                            mCell.InnerHtml = "<P align=\"center\" " + aBackColor + "> " + HttpUtility.HtmlEncode(tmrs["ActionMoney"].ToString()) + "</P>";
                            tmpRow.Controls.Add(mCell);
                        }
                        else
                        {
                            mCell = new HtmlTableCell();
                            mCell.InnerHtml = "<P align=\"center\" " + aBackColor + ">" + HttpUtility.HtmlEncode(tmrs["ActionMoney"].ToString()) + "</P>";
                            tmpRow.Controls.Add(mCell);

                            mCell = new HtmlTableCell();
                            mCell.InnerHtml = "<P align=\"center\"></P>";
                            tmpRow.Controls.Add(mCell);
                        }
                        // The totals add up only the rows drawn on the current page, not the whole
                        // filtered range.
                        if (tmrs["OutIn"].ToString() == "0")
                        {
                            // decimal.Parse of the amount text. A value that will not parse throws
                            // into the catch, leaving the table half drawn and the total labels
                            // unset.
                            mInMoney = mInMoney + decimal.Parse(tmrs["ActionMoney"].ToString());
                        }
                        else
                        {
                            mOutMoney = mOutMoney + decimal.Parse(tmrs["ActionMoney"].ToString());
                        }


                        mCell = new HtmlTableCell();
                        mCheckBut = new HtmlInputCheckBox();
                        // IDs run SelBut0, SelBut1 and so on over the records drawn on this page;
                        // the value holds the record's sysid.
                        mCheckBut.ID = "SelBut" + i.ToString();
                        mCheckBut.Value = tmrs["sysid"].ToString();
                        mCheckBut.Attributes.Add("onclick", "");
                        mCell.Controls.Add(mCheckBut);
                        tmpRow.Controls.Add(mCell);

                        i = i + 1;
                    }
                    // A row is added only when a record filled it, so a short last page adds no
                    // empty rows.
                    if (tmpRow.Controls.Count > 0)
                    {
                        tmpRow.Attributes.Add("class", "m_rig");
                        tmpRow.Attributes.Add("onmousedown", "light_bar(this,'clk')");
                        tmpRow.Attributes.Add("onmouseover", "light_bar(this,'ovr')");
                        tmpRow.Attributes.Add("onmouseout", "light_bar(this,'out')");

                        MyTbody.Controls.Add(tmpRow);
                    }
                }
            }
            // Rows with OutIn 0 are summed into mInMoney and shown in labMoneyIn. All other OutIn
            // values go into mOutMoney and are shown in labMoneyOut.
            labMoneyIn.Text = mInMoney.ToString();
            labMoneyOut.Text = mOutMoney.ToString();
        }
        catch (OleDbException ex)
        {
            // Single quotes in the message become spaces so they cannot end the alert's quoted
            // string.
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
        }

        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
        }
    }
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // A missing or non-numeric setting throws into the general catch, and the page shows
            // an alert without any data.
            string Tmp_MyShowPageRowNumber = Application["MyShowPageRowNumber"].ToString();
            PageRow = int.Parse(Tmp_MyShowPageRowNumber);


            myConnection = new OleDbConnection(Application["MySqlConn"].ToString());
            SystemItemClass mySystemItemClass = new SystemItemClass(Application["TimeZone"].ToString());
            mySystemItemClass.SqlConn = Application["MySqlConn"].ToString();

            // Stops at once when Manage_Login_Verification returns false.
            if (!mySystemItemClass.Manage_Login_Verification(this.Page, Application["ManageLogoutUrl"].ToString()))
            {
                return;
            }
            //验证权限
            if (Session["AdminLevel"].ToString() != "0")
            {
                // Any admin level other than "0" sends the browser back a page and stops.
                Response.Write("<script>history.back()</script>");
                return;
            }

            mcono = Session["cono"].ToString();
            if (Request.QueryString["Pageid"] == null)
            {
                // With no Pageid the first page is shown. A non-numeric Pageid makes int.Parse
                // throw, ending up in the general catch.
                NowPage = 1;
            }
            else
            {
                NowPage = int.Parse(Request.QueryString["Pageid"]);
            }

            //接收查询条件
            if (Request.QueryString["date_start"] == null)
            {
                // Missing dates default to today by the server clock (DateTime.Now), not the
                // time-zone-adjusted time.
                date_start.Value = DateTime.Now.ToString("yyyy-MM-dd");
            }
            else
            {
                date_start.Value = Request.QueryString["date_start"].ToString();
            }

            if (Request.QueryString["date_end"] == null)
            {
                date_end.Value = DateTime.Now.ToString("yyyy-MM-dd");
            }
            else
            {
                date_end.Value = Request.QueryString["date_end"].ToString();
            }

           


            // Filters are overwritten only when present in the query string; otherwise the
            // controls keep their posted or markup values.
            if (Request.QueryString["SelOutInType"] != null)  SelOutInType.Value = Request.QueryString["SelOutInType"].ToString();

            if (Request.QueryString["SelState"] != null) SelState.Value = Request.QueryString["SelState"].ToString();


            // Data is loaded and drawn on the first request only. On a postback the delete handler
            // calls ShowData after its updates.
            if (this.Page.IsPostBack == false)
            {
                myConnection.Open();
                ShowData(NowPage);
                myConnection.Close();
            }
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

    protected void ButDelete_Click(object sender, System.EventArgs e)
    {
        try
        {
            string TmpDataStr = TxtButData.Value;
            // Sysids are joined with '&'. Empty pieces from leading, trailing or doubled
            // separators are skipped below.
            string[] TmpDataArr = TmpDataStr.Split('&');

            // One open connection serves every update and the redraw. Each sysid is updated on its
            // own with no shared transaction, so rows already updated stay hidden if a later one
            // fails.
            myConnection.Open();
            foreach (string TmpSysId in TmpDataArr)
            {
                if (TmpSysId != "")
                {
                    // ButDataToBase reports its own errors and returns false, and that result is
                    // not checked, so the loop goes on with the next sysid.
                    ButDataToBase(TmpSysId);
                }
            }

            // Redraws the page number taken from the query string in Page_Load. ShowData lowers it
            // to the last page if hiding records shortened the list.
            ShowData(NowPage);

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
    /// Hides one record by sysid. Returns true after the update runs, or false after showing an
    /// alert.
    /// </summary>
    private bool ButDataToBase(string vSysId)
    {
        try
        {

            OleDbTransaction myTrans;
            OleDbCommand myCommand = new OleDbCommand();
            myTrans = null;
            // myTrans stays null, so the update runs without a transaction.
            myCommand.Transaction = myTrans;
            myCommand.Connection = myConnection;

            DateTime TmpDateTime = ClsGetNow.GetNowTimeZone(Application["TimeZone"].ToString());
            string TmpDateTimeStr = TmpDateTime.ToString("yyyy-MM-dd HH:mm:ss");

            // The record is hidden, not removed. Both company and sysid must match, so a sysid
            // from another company changes no row.
            myCommand.CommandText = "Update T_MoneyOutInSq  set UserVisible= 1  WHERE CoNo=? and (sysid=?)";
            myCommand.Parameters.AddWithValue("@CoNo", mcono);
            // A non-numeric sysid makes int.Parse throw into the general catch, which alerts and
            // returns false.
            myCommand.Parameters.AddWithValue("@sysid", int.Parse(vSysId));

            myCommand.ExecuteNonQuery();

            return true;
        }
        catch (OleDbException ex)
        {
            Response.Write("<script>alert('提示信息！ " + ex.Message.ToString().Replace("'", " ") + " ')</script>");
            return false;
        }

        catch (Exception ex)
        {
            Response.Write("<script>alert('错误信息！ " + ex.Message.ToString().Replace("'", " ") + "')</script>");
            return false;
        }
    }
}
