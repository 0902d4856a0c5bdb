using System;
using System.Web.Security;
using EvreTix.BLL;

public partial class User_login : System.Web.UI.Page
{
    B_User buser = new B_User();

    protected void BtnLogin_Click(object sender, EventArgs e)
    {
        string userName = TxtUserName.Text.Trim();
        if (buser.CheckPassword(userName, TxtPassword.Text))
        {
            //写入登录票据，回到原来请求的页面
            FormsAuthentication.RedirectFromLoginPage(userName, false);
        }
        else
        {
            LblMessage.Text = "用户名或密码错误！";
        }
    }
}
