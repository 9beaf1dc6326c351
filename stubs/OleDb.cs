// 替身：System.Data.OleDb 的替代品。Mono 的 OleDb 未实现，Linux 上也没有 OLE DB 提供者。
// 只含本站代码调用的成员，经 Mono.Data.Sqlite 交给 SQLite：忽略连接字符串的 Provider，
// ? 按位置绑定，数据库错误转为 OleDbException，并提供 Access 式的 Format(日期, 格式)。
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    /// <summary>
    /// Derives straight from Exception here, unlike the library's OleDbException, which derives
    /// from DbException and carries an Errors collection; a catch on DbException misses this one.
    /// </summary>
    public sealed class OleDbException : Exception
    {
        // Jet 的错误信息只有一行
        internal OleDbException(SqliteException ex) : base(ex.Message.Replace("\r", "").Replace("\n", " "), ex) { }
    }

    public class OleDbConnection
    {
        internal SqliteConnection Sqlite;

        static OleDbConnection()
        {
            SqliteFunction.RegisterFunction(typeof(AccessFormat));
        }

        public OleDbConnection(string connectionString)
        {
            DbConnectionStringBuilder b = new DbConnectionStringBuilder();
            b.ConnectionString = connectionString;
            b.Remove("Provider");
            Sqlite = new SqliteConnection(b.ConnectionString);
        }

        public void Open()
        {
            try { Sqlite.Open(); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }

        public void Close()
        {
            Sqlite.Close();
        }

        public OleDbTransaction BeginTransaction()
        {
            try { return new OleDbTransaction(Sqlite.BeginTransaction()); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }
    }

    public sealed class OleDbTransaction
    {
        internal SqliteTransaction Sqlite;

        internal OleDbTransaction(SqliteTransaction t) { Sqlite = t; }

        public void Commit()
        {
            try { Sqlite.Commit(); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }

        public void Rollback()
        {
            try { Sqlite.Rollback(); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }
    }

    public sealed class OleDbParameterCollection
    {
        private SqliteParameterCollection mParameters;

        internal OleDbParameterCollection(SqliteParameterCollection p) { mParameters = p; }

        // 名称只作说明，SQLite 按位置绑定 ?
        public void AddWithValue(string parameterName, object value)
        {
            mParameters.AddWithValue(parameterName, value);
        }
    }

    public sealed class OleDbCommand
    {
        internal SqliteCommand Sqlite = new SqliteCommand();
        private OleDbConnection mConnection;
        private OleDbTransaction mTransaction;

        public OleDbConnection Connection
        {
            get { return mConnection; }
            set { mConnection = value; Sqlite.Connection = value == null ? null : value.Sqlite; }
        }

        public OleDbTransaction Transaction
        {
            get { return mTransaction; }
            set
            {
                // 未设连接时 SQLite 不接受空事务
                mTransaction = value;
                if (value != null || Sqlite.Connection != null) Sqlite.Transaction = value == null ? null : value.Sqlite;
            }
        }

        public string CommandText
        {
            get { return Sqlite.CommandText; }
            set { Sqlite.CommandText = value; }
        }

        public OleDbParameterCollection Parameters
        {
            get { return new OleDbParameterCollection(Sqlite.Parameters); }
        }

        public int ExecuteNonQuery()
        {
            try { return Sqlite.ExecuteNonQuery(); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }
    }

    public sealed class OleDbDataAdapter
    {
        private OleDbCommand mSelectCommand = new OleDbCommand();

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            mSelectCommand.CommandText = selectCommandText;
            mSelectCommand.Connection = selectConnection;
        }

        public OleDbCommand SelectCommand
        {
            get { return mSelectCommand; }
        }

        public int Fill(DataSet dataSet, string srcTable)
        {
            try { return new SqliteDataAdapter(mSelectCommand.Sqlite).Fill(dataSet, srcTable); }
            catch (SqliteException ex) { throw new OleDbException(ex); }
        }
    }

    // Access 的 Format(日期, 'yyyy-MM-dd')：按 .NET 格式串格式化日期，取代 SQLite 自带的 format
    [SqliteFunction(Name = "format", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal sealed class AccessFormat : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            return Convert.ToDateTime(args[0], CultureInfo.InvariantCulture)
                .ToString(Convert.ToString(args[1]), CultureInfo.InvariantCulture);
        }
    }
}
