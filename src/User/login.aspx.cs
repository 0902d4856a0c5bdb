/*
 * Login page handler that checks the member's password hash and issues a Forms authentication
 * cookie.
 */
using System;
using System.Web.Security;
using EvreTix.BLL;

public partial class User_login : System.Web.UI.Page
{
    B_User buser = new B_User();

    protected void BtnLogin_Click(object sender, EventArgs e)
    {
        string userName = TxtUserName.Text.Trim();
        // The name is trimmed, but the password is hashed exactly as typed.
        if (buser.CheckPassword(userName, TxtPassword.Text))
        {
            //写入登录票据，回到原来请求的页面；没有时转到 defaultUrl（Mono 的 RedirectFromLoginPage 此时转到 index.aspx）
            if (Request.QueryString["ReturnUrl"] != null)
            {
                FormsAuthentication.RedirectFromLoginPage(userName, false);
            }
            else
            {
                FormsAuthentication.SetAuthCookie(userName, false);
                Response.Redirect(FormsAuthentication.DefaultUrl);
            }
        }
        else
        {
            // A wrong password and an unknown name give the same message.
            LblMessage.Text = "用户名或密码错误！";
        }
    }
}
