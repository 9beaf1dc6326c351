/*
 * Runs SQL for a page over a connection the caller sets and opens, optionally inside one
 * transaction that every query and update made through this object joins. The expected order is:
 * set the connection, call TransactionBegin if needed, then GetDataSet or ExecuteDataUpdate, then
 * TransactionCommit or TransactionRollback.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Data.OleDb;

/// <summary>
/// 数据操作(查询、更新、事务)，错误由调用方处理
/// </summary>
public class ClsDataManage
{
    //时区
    private string mTimeZone;

    //数据库连接对象
    private OleDbConnection myConnection;

    //事务
    private OleDbTransaction myTransaction;

    public ClsDataManage(string vTimeZone)
    {
        mTimeZone = vTimeZone;
    }

    /// <summary>
    /// 设置数据连接(由调用方打开)
    /// </summary>
    public OleDbConnection SetMyConnection
    {
        set { myConnection = value; }
    }

    /// <summary>
    /// 检索数据
    /// </summary>
    public void GetDataSet(Page vPage, ref DataSet vDataSet, string vSql)
    {
        OleDbDataAdapter Da = new OleDbDataAdapter(vSql, myConnection);
        // Each command gets the open transaction because OleDb refuses a command without one while
        // its connection has a transaction pending; with none open the value is null.
        Da.SelectCommand.Transaction = myTransaction;
        // Rows are added to the table named tmWin in the caller's DataSet.
        Da.Fill(vDataSet, "tmWin");
    }

    /// <summary>
    /// 执行更新，返回受影响的行数
    /// </summary>
    public int ExecuteDataUpdate(Page vPage, string vSql)
    {
        OleDbCommand my_cmd = new OleDbCommand();
        my_cmd.Connection = myConnection;
        my_cmd.Transaction = myTransaction;
        my_cmd.CommandText = vSql;
        return my_cmd.ExecuteNonQuery();
    }

    /// <summary>
    /// 开始事务
    /// </summary>
    public void TransactionBegin()
    {
        myTransaction = myConnection.BeginTransaction();
    }

    /// <summary>
    /// 提交事务
    /// </summary>
    public void TransactionCommit()
    {
        myTransaction.Commit();
        // Cleared so later commands run outside a transaction and a following rollback does
        // nothing.
        myTransaction = null;
    }

    /// <summary>
    /// 回滚事务(未开始时不做任何事)
    /// </summary>
    public void TransactionRollback()
    {
        if (myTransaction != null)
        {
            myTransaction.Rollback();
            myTransaction = null;
        }
    }
}
