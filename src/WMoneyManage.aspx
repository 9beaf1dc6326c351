<%@ Page Language="C#" Inherits="adminZ_Mapp_WMoneyManage" %>
<!DOCTYPE html>
<html>
<head>
    <meta charset="utf-8" />
    <title>入款出款审核</title>
    <style>
        table.list { border-collapse: collapse; width: 100%; }
        table.list td, table.list th { border: 1px solid #999; padding: 2px; }
        tr.m_rig { background-color: #ffffff; }
    </style>
    <script type="text/javascript">
        //同一行的通过与拒绝只能选一个
        function CheckSelect(a, b) {
            if (document.getElementById(a).checked) document.getElementById(b).checked = false;
        }

        //行颜色：clk 点选, ovr 移入, out 移出
        function light_bar(row, act) {
            if (act == 'clk') row.clicked = !row.clicked;
            row.style.backgroundColor = row.clicked ? '#ffcc99' : (act == 'ovr' ? '#e0e8ff' : '');
        }

        //显示方式
        function SelOutInTypeChange(v) {
            location.href = 'WMoneyManage.aspx?SelOutInType=' + v;
        }

        //选中的资料写入 sysid=备注序号&
        function SetButData() {
            var y = '', n = '';
            for (var i = 0; document.getElementById('SelButY' + i); i++) {
                var memo = document.getElementById('Memo' + i).value;
                var butY = document.getElementById('SelButY' + i), butN = document.getElementById('SelButN' + i);
                if (butY.checked) y += butY.value + '=' + memo + '&';
                if (butN.checked) n += butN.value + '=' + memo + '&';
            }
            document.getElementById('TxtButDataY').value = y;
            document.getElementById('TxtButDataN').value = n;
            return true;
        }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <p>
            显示方式
            <select id="SelOutInType" runat="server" onchange="SelOutInTypeChange(this.value)">
                <option value="0">全部</option>
                <option value="1">出款</option>
                <option value="2">入款</option>
            </select>
            <a href="adminZ_Mapp_WMoneyRecord.aspx">入款出款记录</a>
        </p>
        <table class="list">
            <thead>
                <tr>
                    <th>编号</th><th>申请时间</th><th>会员 / IP</th><th>银行 / 帐号</th><th>户名 / 电话</th><th>余额</th>
                    <th>出款</th><th>入款</th><th>备注</th><th>通过</th><th>拒绝</th>
                </tr>
            </thead>
            <tbody id="MyTbody" runat="server"></tbody>
        </table>
        <p>
            入款合计 <asp:Label ID="labMoneyIn" runat="server" />
            出款合计 <asp:Label ID="labMoneyOut" runat="server" />
        </p>
        <input type="hidden" id="TxtButDataY" runat="server" />
        <input type="hidden" id="TxtButDataN" runat="server" />
        <asp:Button ID="ButDelete" runat="server" Text="审核" OnClick="ButDelete_Click" OnClientClick="return SetButData();" />
    </form>
</body>
</html>
