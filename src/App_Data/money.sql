-- 会员资金系统：表结构与示例资料 (sqlite3 money.db < money.sql)
-- 日期一律为 'yyyy-MM-dd HH:mm:ss' 文字

-- 管理员
CREATE TABLE T_Admin (
    CoNo       TEXT NOT NULL,
    AdminId    TEXT NOT NULL,
    AdminName  TEXT NOT NULL,
    AdminPass  TEXT NOT NULL,
    AdminLevel TEXT NOT NULL,
    PRIMARY KEY (CoNo, AdminId)
);

-- 会员：余额(xynd)、现金(CashNumber)与银行资料
CREATE TABLE SystemUsers (
    CoNo            TEXT NOT NULL,
    Userid          TEXT NOT NULL,
    UserName        TEXT NOT NULL,
    xynd            NUMERIC NOT NULL DEFAULT 0,
    CashNumber      NUMERIC NOT NULL DEFAULT 0,
    BankID          TEXT,
    BankName        TEXT,
    BankUserCaption TEXT,
    BankUserId      TEXT,
    BankUserTel     TEXT,
    PRIMARY KEY (CoNo, Userid)
);

-- 入款(OutIn 0)、出款(OutIn 1)申请；ActionOver 0 待批 1 批准 2 拒绝；UserVisible 1 已隐藏
CREATE TABLE T_MoneyOutInSq (
    sysid       INTEGER PRIMARY KEY AUTOINCREMENT,
    ActionId    TEXT NOT NULL,
    CoNo        TEXT NOT NULL,
    Userid      TEXT NOT NULL,
    IpAddress   TEXT,
    OutIn       INTEGER NOT NULL,
    ActionMoney NUMERIC NOT NULL,
    ActionMemo  TEXT NOT NULL DEFAULT '',
    ActionOver  INTEGER NOT NULL DEFAULT 0,
    ActionDate  TEXT NOT NULL,
    ManageId    TEXT NOT NULL DEFAULT '',
    ManageName  TEXT NOT NULL DEFAULT '',
    ManageDate  TEXT NOT NULL,
    UserVisible INTEGER NOT NULL DEFAULT 0
);

-- 批准后的资金记录
CREATE TABLE t_money_out_in_record (
    sysid       INTEGER PRIMARY KEY AUTOINCREMENT,
    ActionId    TEXT NOT NULL,
    CoNo        TEXT NOT NULL,
    ManageId    TEXT,
    ManageName  TEXT,
    IpAddress   TEXT,
    ActionMoney NUMERIC NOT NULL,
    OutIn       INTEGER NOT NULL,
    Userid      TEXT NOT NULL,
    ActionDate  TEXT NOT NULL
);

-- 审核备注：ActionOutIn 0 入款 1 出款
CREATE TABLE T_MoneyActionMemo (
    sysid       INTEGER PRIMARY KEY AUTOINCREMENT,
    ActionMemo  TEXT NOT NULL,
    ActionOutIn INTEGER NOT NULL
);

-- 申请连同会员资料，xyndyn 为会员当前余额
CREATE VIEW V_MoneyOutInSq AS
SELECT q.*, u.UserName, u.BankID, u.BankName, u.BankUserCaption, u.BankUserId, u.BankUserTel,
       u.xynd AS xyndyn
FROM T_MoneyOutInSq q LEFT JOIN SystemUsers u ON u.CoNo = q.CoNo AND u.Userid = q.Userid;

-- 示例资料
INSERT INTO T_Admin VALUES
    ('A001', 'admin', '管理员', 'admin888', '0'),
    ('A001', 'clerk', '出纳', 'clerk888', '1'),
    ('B002', 'admin', 'B管理员', 'b002888', '0');

INSERT INTO SystemUsers VALUES
    ('A001', 'u1001', '张三', 1000, 1000, '01', '工商银行', '张三', '6222000011112222', '13800000001'),
    ('A001', 'u1002', '李四', 500, 500, '02', '建设银行', '李四', '6227000033334444', '13800000002'),
    ('A001', 'u1003', '王五', 2000, 2000, '03', '农业银行', '王五', '6228000055556666', '13800000003'),
    ('B002', 'u2001', '赵六', 300, 300, '01', '工商银行', '赵六', '6222000077778888', '13900000001');

INSERT INTO T_MoneyActionMemo (ActionMemo, ActionOutIn) VALUES
    ('款项已到帐', 0), ('银行转帐', 0), ('已汇出', 1), ('帐户资料有误', 1);

-- 日期取今天与前几天，首次启动时各页都有资料
INSERT INTO T_MoneyOutInSq (ActionId, CoNo, Userid, IpAddress, OutIn, ActionMoney, ActionMemo, ActionOver,
                            ActionDate, ManageId, ManageName, ManageDate) VALUES
    ('Q0001', 'A001', 'u1002', '10.0.0.12', 0, 1000, '款项已到帐', 1,
     datetime('now', 'localtime', '-2 days'), 'admin', '管理员', datetime('now', 'localtime', '-2 days', '+1 hours')),
    ('Q0002', 'A001', 'u1003', '10.0.0.13', 1, 800, '帐户资料有误', 2,
     datetime('now', 'localtime', '-1 days'), 'admin', '管理员', datetime('now', 'localtime', '-1 days', '+1 hours')),
    ('Q0003', 'A001', 'u1001', '10.0.0.11', 1, 50, '已汇出', 1,
     datetime('now', 'localtime', '-3 hours'), 'admin', '管理员', datetime('now', 'localtime', '-2 hours')),
    ('Q0004', 'A001', 'u1003', '10.0.0.13', 0, 300, '', 0,
     datetime('now', 'localtime', '-1 days'), '', '', datetime('now', 'localtime', '-1 days')),
    ('Q0005', 'A001', 'u1001', '10.0.0.11', 0, 500, '', 0,
     datetime('now', 'localtime', '-2 hours'), '', '', datetime('now', 'localtime', '-2 hours')),
    ('Q0006', 'A001', 'u1002', '10.0.0.12', 1, 200, '', 0,
     datetime('now', 'localtime', '-1 hours'), '', '', datetime('now', 'localtime', '-1 hours')),
    ('Q0007', 'A001', 'u1001', '10.0.0.11', 1, 100, '', 0,
     datetime('now', 'localtime'), '', '', datetime('now', 'localtime')),
    ('Q0008', 'B002', 'u2001', '10.0.0.21', 0, 600, '', 0,
     datetime('now', 'localtime'), '', '', datetime('now', 'localtime'));

INSERT INTO t_money_out_in_record (ActionId, CoNo, ManageId, ManageName, IpAddress, ActionMoney, OutIn, Userid, ActionDate)
SELECT sysid, CoNo, ManageId, ManageName, '127.0.0.1', ActionMoney, OutIn, Userid, ManageDate
FROM T_MoneyOutInSq WHERE ActionOver = 1;
