using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class adminZ_Mapp_WMoneyManage
{
    //显示方式
    protected HtmlSelect SelOutInType;

    //数据列表
    protected HtmlGenericControl MyTbody;

    //入款合计
    protected Label labMoneyIn;

    //出款合计
    protected Label labMoneyOut;

    //审核通过的资料
    protected HtmlInputHidden TxtButDataY;

    //审核拒绝的资料
    protected HtmlInputHidden TxtButDataN;
}
