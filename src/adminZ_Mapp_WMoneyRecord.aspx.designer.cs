using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class adminZ_Mapp_WMoneyRecord
{
    //开始日期
    protected HtmlInputText date_start;

    //结束日期
    protected HtmlInputText date_end;

    //显示方式
    protected HtmlSelect SelOutInType;

    //审核状态
    protected HtmlSelect SelState;

    //页码
    protected HtmlSelect DDPage;

    //总页数
    protected Label LabPageCont;

    //数据列表
    protected HtmlGenericControl MyTbody;

    //入款合计
    protected Label labMoneyIn;

    //出款合计
    protected Label labMoneyOut;

    //要隐藏的资料
    protected HtmlInputHidden TxtButData;
}
