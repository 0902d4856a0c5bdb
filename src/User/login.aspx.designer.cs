// 控件声明，与 User/login.aspx 中的控件对应
using System.Web.UI.WebControls;

public partial class User_login
{
    protected TextBox TxtUserName;
    protected TextBox TxtPassword;
    protected Button BtnLogin;
    protected Label LblMessage;
}
