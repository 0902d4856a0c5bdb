/*
 * Renders a paged list page from a template file, but only for the user named by the query-string
 * id whose State is 2, after confirming the site is installed. The template is read from disk,
 * expanded for the requested page, has zone tokens substituted, is passed through the
 * sensitive-word filter and is written to the response.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Components;
using EvreTix.Model;

public partial class Space_list : System.Web.UI.Page
{
    protected B_CreateHtml bll = new B_CreateHtml();
    private string IndexDir = SiteConfig.SpaceSet.list;
    private string TemplateDir = SiteConfig.SiteOption.TemplateDir;
    B_Node bnbll = new B_Node();
    protected B_Sensitivity sll = new B_Sensitivity();
    B_User ull = new EvreTix.BLL.B_User();
    
    protected void Page_Load(object sender, EventArgs e)
    {
        CheckInstalled();//检查安装
        
        M_UserInfo model = new M_UserInfo();
        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
        {
            model = ull.GetUserByUserID(DataConverter.CLng(Request.QueryString["id"]));
        }


        // Only State 2 continues; any other state writes the error and stops output.
        if (model.State != 2)
        {
            function.WriteErrMsg("未通过商业会员认证!");
            return;
        }




        //获得当前页数
        int CurrPage = string.IsNullOrEmpty(Request.QueryString["p"])?1:DataConverter.CLng(Request.QueryString["p"]);
        // A zero or negative p, such as p=-3, falls back to page 1.
        if (CurrPage <= 0)
        {
            CurrPage = 1;
        }
        IndexDir = Request.PhysicalApplicationPath+TemplateDir + IndexDir;//模板路径
        // Slashes in the configured segments become backslashes so the existence check and read
        // use a Windows path.
        IndexDir = IndexDir.Replace("/", "\\");
        if (!FileSystemObject.IsExist(IndexDir, FsoMethod.File))
        {
            Response.Write("[产生错误的可能原因：您访问的内容信息不存在！]");
            return;//如果错误返回错误
        }
        string strReplace = FileSystemObject.ReadFile(IndexDir);//从文件中取出
        string Html = bll.CreateHtml(strReplace, CurrPage, 0, "0");//解析模板
        // Zone replacement runs only when a $Zone_ token is present.
        if (Html.IndexOf("$Zone_") > -1)
        {
            Html = EvreTix.Sns.ZoneFun.MessageReplace(Html, 0, Guid.Empty, Guid.Empty);
        }
        Response.Write(sll.ProcessSen(Html));//应用敏感词
    }
    private void CheckInstalled()
    {
        DataSecurity.StartProcessRequest();
        string isinstall= System.Web.Configuration.WebConfigurationManager.AppSettings["Installed"].ToLower();
        // Convert.ToBoolean throws for values other than true or false, and a false value
        // redirects to the installer.
        if (!Convert.ToBoolean(isinstall))
        {
            this.Page.Response.Redirect("Install/Default.aspx");
        }
    }

    public string GetCatch(string key)
    {
       // The key must be cached, because Cache.Get returns null for a missing key and ToString
       // then throws.
       return Cache.Get(key).ToString();
    }
    /// <summary>
    /// 将模板文件读取到缓存中
    /// </summary>
    /// <param name="key">键值</param>
    /// <param name="dirvalue">文件路径,这里为IndexDir的值</param>
    private void SetCatch(string key, string dirvalue)
    {
        // The file is read only when the entry is missing or empty, and the CacheDependency evicts
        // it when the file changes.
        if (Cache.Get(key) == null || Cache.Get(key).ToString()=="")
        {
            //缓存从文件中读取               
            //with dependence
            Cache.Insert(key, FileSystemObject.ReadFile(dirvalue), new System.Web.Caching.CacheDependency(dirvalue));//这里用的是绝对路径
        }
    }
}
