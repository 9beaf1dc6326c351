using System.Web.UI.HtmlControls;

public partial class adminZ_Mapp_Login
{
    //公司编号
    protected HtmlInputText TxtCoNo;

    //管理员帐号
    protected HtmlInputText TxtAdminId;

    //密码
    protected HtmlInputPassword TxtPassword;
}
