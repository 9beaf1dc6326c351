<%@ Page Language="C#" Inherits="adminZ_Mapp_WMoneyRecord" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>入款出款记录</title>
    <style>
        table.list { border-collapse: collapse; width: 100%; }
        table.list td, table.list th { border: 1px solid #999; padding: 2px; }
        tr.m_rig { background-color: #ffffff; }
    </style>
    <script type="text/javascript">
        //行颜色：clk 点选, ovr 移入, out 移出
        function light_bar(row, act) {
            if (act == 'clk') row.clicked = !row.clicked;
            row.style.backgroundColor = row.clicked ? '#ffcc99' : (act == 'ovr' ? '#e0e8ff' : '');
        }

        //按查询条件转到第 p 页
        function GoPage(p) {
            location.href = 'adminZ_Mapp_WMoneyRecord.aspx?Pageid=' + p
                + '&date_start=' + encodeURIComponent(document.getElementById('date_start').value)
                + '&date_end=' + encodeURIComponent(document.getElementById('date_end').value)
                + '&SelOutInType=' + document.getElementById('SelOutInType').value
                + '&SelState=' + document.getElementById('SelState').value;
        }

        //选中的资料写入 sysid&
        function SetButData() {
            var s = '';
            for (var i = 0; document.getElementById('SelBut' + i); i++) {
                var but = document.getElementById('SelBut' + i);
                if (but.checked) s += but.value + '&';
            }
            document.getElementById('TxtButData').value = s;
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>
            日期 <input type="text" id="date_start" runat="server" size="10" />
            至 <input type="text" id="date_end" runat="server" size="10" />
            显示方式
            <select id="SelOutInType" runat="server">
                <option value="0">全部</option>
                <option value="1">出款</option>
                <option value="2">入款</option>
            </select>
            状态
            <select id="SelState" runat="server">
                <option value="0">全部</option>
                <option value="1">批准</option>
                <option value="2">拒绝</option>
                <option value="3">待批</option>
            </select>
            <input type="button" value="查询" onclick="GoPage(1)" />
            第 <select id="DDPage" runat="server" onchange="GoPage(this.value)"></select>
            页 / 共 <asp:Label ID="LabPageCont" runat="server" /> 页
            <a href="WMoneyManage.aspx">入款出款审核</a>
        </p>
        <table class="list">
            <thead>
                <tr>
                    <th>编号</th><th>申请时间</th><th>会员 / IP</th><th>银行</th><th>管理员</th><th>处理时间</th>
                    <th>状态</th><th>备注</th><th>出款</th><th>入款</th><th>选择</th>
                </tr>
            </thead>
            <tbody id="MyTbody" runat="server"></tbody>
        </table>
        <p>
            入款合计 <asp:Label ID="labMoneyIn" runat="server" />
            出款合计 <asp:Label ID="labMoneyOut" runat="server" />
        </p>
        <input type="hidden" id="TxtButData" runat="server" />
        <asp:Button ID="ButDelete" runat="server" Text="删除" OnClick="ButDelete_Click" OnClientClick="return SetButData();" />
    </form>
</body>
</html>
