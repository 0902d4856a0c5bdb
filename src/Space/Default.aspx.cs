/*
 * Renders a member space's home page. After the install check, it loads the user from the id query
 * value and stops unless that user's State is 2. It then reads the template named by SpaceSet.home
 * from the site template folder and fills it with B_CreateHtml for the requested page and item 0.
 * $Zone_ placeholders, when present, are replaced through ZoneFun, and the result is written after
 * B_Sensitivity processing.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.IO;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.BLL;
using EvreTix.Components;
using EvreTix.Sns;

public partial class Space_Default : System.Web.UI.Page
{
    protected B_CreateHtml bll = new B_CreateHtml();
    /// <summary>
    /// IndexDir starts as the template name; Page_Load overwrites it with the full physical path.
    /// </summary>
    string IndexDir = SiteConfig.SpaceSet.home, TemplateDir = SiteConfig.SiteOption.TemplateDir;
    B_Node bnbll = new B_Node();
    protected B_Sensitivity sll = new B_Sensitivity();
    B_User ull = new B_User();
    /// <summary>
    /// 页面控制，显示与生成
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
        CheckInstalled();
        int userid = EvreTix.Common.DataConverter.CLng(Request.QueryString["id"]);
        M_UserInfo mu = ull.GetUserByUserID(userid);
        if (mu.State != 2)
        {
            function.WriteErrMsg("未通过商业会员认证!");
            return;
        }
        // A missing p gives page 1, and zero or a negative value is raised to 1.
        int newCurrentPage = string.IsNullOrEmpty(Request.QueryString["p"]) ? 1 : EvreTix.Common.DataConverter.CLng(Request.QueryString["p"]);
        if (newCurrentPage <= 0)
        {
            newCurrentPage = 1;
        }

        IndexDir = Request.PhysicalApplicationPath + TemplateDir + IndexDir;
        IndexDir = IndexDir.Replace("/", "\\");
        // A missing template file ends the request with a not-found message instead of a read
        // error.
        if (!FileSystemObject.IsExist(IndexDir, FsoMethod.File))
        {
            Response.Write("[产生错误的可能原因：您访问的内容信息不存在！]");
            return;
        }
        string str = FileSystemObject.ReadFile(IndexDir);
        string sHtmlText = bll.CreateHtml(str, newCurrentPage, 0, "0");
        // ZoneFun.MessageReplace runs only when the text holds $Zone_, and it is passed 0 and
        // empty Guids.
        if (sHtmlText.IndexOf("$Zone_") > -1)
        {
            sHtmlText = ZoneFun.MessageReplace(sHtmlText, 0, Guid.Empty, Guid.Empty);
        }
        Response.Write(sll.ProcessSen(sHtmlText));
    }


    //读取SSI缓存
    public string GetCatch(string key)
    {
        return Cache.Get(key).ToString();

    }
    //设置缓存
    private void SetCatch(string key, string dirvalue)
    {
        if (Cache.Get(key) == null || Cache.Get(key).ToString() == "")
        {
            Cache.Insert(key, FileSystemObject.ReadFile(dirvalue), new System.Web.Caching.CacheDependency(dirvalue));
        }

    }
    private void CheckInstalled()
    {
        DataSecurity.StartProcessRequest();

        //读取配置文件
        string strInstalled = System.Web.Configuration.WebConfigurationManager.AppSettings["Installed"].ToLower();

        //如果没有安装则跳转到安装向导
        if (!System.Convert.ToBoolean(strInstalled))
            this.Page.Response.Redirect("Install/Default.aspx");
    }



}
