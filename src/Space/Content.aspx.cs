/*
 * Renders one content item of a member's space as a web page. After the install check, the user
 * named by the id query value must have State 2. The item named by ItemID is then loaded. An error
 * message is shown when its Status is not 99, or when its node has PurviewType set and nobody is
 * logged in. The template comes from the item, else from the node's template for the model, else
 * from the model's ContentModule, and B_CreateHtml fills it for the requested page. The
 * {#PageCode} and {#Content} blocks are then split into pages and paired with the {ZL.Page /} tag,
 * and the result passes through B_Sensitivity before it is written.
 */
using System;
using System.Configuration;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.BLL;
using EvreTix.Common;
using EvreTix.Model;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using EvreTix.Components;

public partial class Space_Content : System.Web.UI.Page
{
    /// <summary>
    /// Fills the template and also does the page splitting (GetContentPage) and page navigation
    /// (GetPage) for both split blocks.
    /// </summary>
    protected B_CreateHtml bll = new B_CreateHtml();
    protected B_CreateShopHtml sll = new B_CreateShopHtml();
    /// <summary>
    /// Filters the final HTML through ProcessSen just before it is written.
    /// </summary>
    protected B_Sensitivity sell = new B_Sensitivity();
    
    B_User ull = new B_User();

    protected void Page_Load(object sender, EventArgs e)
    {
        CheckInstalled();
        // When id is missing, the State check below runs against a newly constructed M_UserInfo
        // rather than a loaded user.
        M_UserInfo mu = new M_UserInfo();
        if (!string.IsNullOrEmpty(Request.QueryString["id"]))
        {
            mu = ull.GetUserByUserID(DataConverter.CLng(Request.QueryString["id"]));
        }
        if (mu.State != 2)
        {
            function.WriteErrMsg("未通过商业会员认证!");
            return;
        }

        if (!string.IsNullOrEmpty(Request.QueryString["ItemID"]))
        {
            int ItemID = DataConverter.CLng(Request.QueryString["ItemID"]);
            // Page number comes from p; a missing p gives 1, and zero or below is raised to 1,
            // e.g. p=-3 shows page 1. Values above the real page count are clamped later, at the
            // split step.
            int newCurrentPage = string.IsNullOrEmpty(Request.QueryString["p"]) ? 1 : DataConverter.CLng(Request.QueryString["p"]);
            if (newCurrentPage <= 0)
            {
                newCurrentPage = 1;
            }
            B_Content comm = new B_Content();
            B_Model bm = new B_Model();
            B_Node bn = new B_Node();
            B_User bu = new B_User();
            M_CommonData mct = comm.GetCommonData(ItemID);//获得数据
            if (mct.IsNull)
            {
                function.WriteErrMsg("[产生错误的可能原因：您访问的内容信息不存在！]");
            }
            // Status is checked in turn: -2 gets the deleted message, 0 the pending-review
            // message, and any value other than 99 the not-approved message.
            if (mct.Status == -2)//已删除的信息
                function.WriteErrMsg("[对不起，当前信息已删除，您无法浏览！]");

            if (mct.Status == 0)//待审核
                function.WriteErrMsg("[对不起，当前信息待审核状态，您无法浏览！]");

            if (mct.Status != 99)   //未通过审核
                function.WriteErrMsg("[对不起，当前信息未通过审核，您无法浏览！]");

            M_Node nodemodel = bn.GetNodeXML(mct.NodeID);//普通栏目 
            // Nodes with PurviewType set need a logged-in user; the message links to the login
            // page.
            if (nodemodel.PurviewType)
            {
                if (!bu.CheckLogin())
                    function.WriteErrMsg("该信息所属栏目需登录验证，请先<a href='User/login.aspx' target='_top'>登录</a>再进行此操作！", "/User/login.aspx");
            }

            M_ModelInfo mmi = bm.GetModelById(mct.ModelID);
            string nodeScript = bn.GetModelTemplate(mct.NodeID, mct.ModelID);
            string infoScript = mct.Template;
            string scriptname = mmi.ContentModule;
            // Template priority: the item's own Template wins, then the node's template for this
            // model, then the model's ContentModule. For example, an item with no Template in a
            // node that has one uses the node's template.
            if (!string.IsNullOrEmpty(infoScript))
            {
                scriptname = infoScript;
            }
            else if (!string.IsNullOrEmpty(nodeScript))
            {
                scriptname = nodeScript;
            }
            if (string.IsNullOrEmpty(scriptname))
            {
                Response.Write("[产生错误的可能原因：该内容所属模型未指定模板！]");
                return;
            }
            // The template name is relative to the site template folder; forward slashes are
            // turned into backslashes to form a Windows file path.
            scriptname = Request.PhysicalApplicationPath + SiteConfig.SiteOption.TemplateDir + scriptname;
            scriptname = scriptname.Replace("/", "\\");
            string str = FileSystemObject.ReadFile(scriptname);
            // The filled template is searched below for the two split blocks and the page
            // navigation tag.
            string strContent = bll.CreateHtml(str, newCurrentPage, ItemID, "0");
            #region 处理分页
            if (!string.IsNullOrEmpty(strContent))
            {
                // The non-greedy, case-insensitive pattern takes the first
                // {#PageCode}...{/#PageCode} block. oldFix keeps the whole match so it can be
                // replaced later, and pageCode keeps only the inner text.
                string pageCode = "", pagePrefix = "", oldFix = "", regexStr = @"{\#PageCode}([\s\S])*?{\/\#PageCode}";

                if (Regex.IsMatch(strContent, regexStr, RegexOptions.IgnoreCase))
                {
                    pageCode = Regex.Match(strContent, regexStr, RegexOptions.IgnoreCase).Value;
                    oldFix = pageCode;
                    pageCode = pageCode.Replace("{#PageCode}", "").Replace("{/#PageCode}", "");
                    bool isFind = false;
                    // Finds the first self-closing {ZL.Page .../} tag, which marks where the page
                    // navigation is placed.
                    regexStr = @"{ZL\.Page([\s\S])*?\/}";
                    if (Regex.IsMatch(strContent, regexStr, RegexOptions.IgnoreCase))
                    {
                        pagePrefix = Regex.Match(strContent, regexStr, RegexOptions.IgnoreCase).Value;
                        isFind = true;
                    }
                    if (isFind)//True存在"上下篇"后缀
                    {
                        // With an empty block there is nothing to split, so only the navigation
                        // tag is removed.
                        if (string.IsNullOrEmpty(pageCode)) //前后翻页代码为空
                        {
                            strContent = strContent.Replace(pagePrefix, "");
                        }
                        else //前后翻页代码存在将内容标签转换为真实值并清除{/ZL.Page/}
                        {
                            //返回值如:"{ZL.Pag listvar="2,3,4,5,6,7,8,9,10" /}"
                            string parme = pagePrefix.Replace("{ZL.Page ", "").Replace("/}", "").Replace(" ", ",");
                            string pagevalue = "";
                            IList<string> PageContents = new List<string>();
                            if (string.IsNullOrEmpty(parme))
                            {
                                // Built-in navigation template, used when the tag carries no
                                // parameters or when its label has no content.
                                pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                // GetContentPage splits the block's inner text into the list of
                                // pages.
                                PageContents = bll.GetContentPage(pageCode);
                            }
                            else
                            {
                                // Trace: {ZL.Page id="12" /} becomes id="12", once the prefix and
                                // "/}" are stripped and spaces are turned into commas. Splitting
                                // drops empty entries, leaving one parameter.
                                string[] Parms = parme.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (Parms.Length == 0)
                                {
                                    pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                    PageContents = bll.GetContentPage(pageCode);
                                }
                                else
                                {
                                    // The first parameter is expected in name=value form. The text
                                    // after '=', with quotes removed, is the label id, e.g.
                                    // id="12" gives 12, and that label's content becomes the
                                    // navigation template.
                                    string id = Parms[0].Split('=')[1].Replace("\"", "");
                                    B_Label labelBll = new B_Label();
                                    pagevalue = labelBll.GetLabelXML(id).Content;
                                    if (string.IsNullOrEmpty(pagevalue))
                                    {
                                        pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                    }
                                    PageContents = bll.GetContentPage(pageCode);
                                }
                            }
                            if (PageContents.Count > 0)
                            {
                                // showPage clamps to the last page, e.g. p=5 with 3 pages shows
                                // page 3, i.e. PageContents[2]. The block is replaced with that
                                // page, and the tag is replaced with GetPage's navigation, which
                                // here gets the page count as its last argument.
                                int showPage = Math.Min(newCurrentPage, PageContents.Count);//页码大于页数时显示最后一页
                                strContent = strContent.Replace(oldFix, PageContents[showPage - 1]);
                                strContent = strContent.Replace(pagePrefix, bll.GetPage(pagevalue, ItemID, showPage, PageContents.Count, PageContents.Count));
                            }
                            else
                            {
                                // When splitting yields no pages, the inner text is shown whole
                                // and the tag is removed.
                                strContent = strContent.Replace(oldFix, pageCode);
                                strContent = strContent.Replace(pagePrefix, "");
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(pageCode))
                    {
                        // Without a ZL.Page tag the block is only unwrapped: the markers go and
                        // the inner text stays unsplit.
                        strContent = strContent.Replace(oldFix, pageCode);
                    }
                }

                // The {#Content} block is handled the same way, except that GetContentPage also
                // receives a length, 500 by default, which the tag's second parameter can
                // override.
                regexStr = @"{\#Content}([\s\S])*?{\/\#Content}";

                if (Regex.IsMatch(strContent, regexStr, RegexOptions.IgnoreCase))
                {
                    pageCode = Regex.Match(strContent, regexStr, RegexOptions.IgnoreCase).Value;
                    oldFix = pageCode;
                    pageCode = pageCode.Replace("{#Content}", "").Replace("{/#Content}", "");
                    bool isFind = false;
                    regexStr = @"{ZL\.Page([\s\S])*?\/}";
                    if (Regex.IsMatch(strContent, regexStr, RegexOptions.IgnoreCase))
                    {
                        pagePrefix = Regex.Match(strContent, regexStr, RegexOptions.IgnoreCase).Value;
                        isFind = true;
                    }
                    if (isFind)//True存在"上下篇"后缀
                    {
                        if (string.IsNullOrEmpty(pageCode)) //前后翻页代码为空
                        {
                            strContent = strContent.Replace(pagePrefix, "");
                        }
                        else //前后翻页代码存在将内容标签转换为真实值并清除{/ZL.Page/}
                        {
                            //返回值如:"{ZL.Pag listvar="2,3,4,5,6,7,8,9,10" /}"
                            string parme = pagePrefix.Replace("{ZL.Page ", "").Replace("/}", "").Replace(" ", ",");
                            string pagevalue = "";
                            int len = 500;
                            IList<string> PageContents = new List<string>();
                            if (string.IsNullOrEmpty(parme))
                            {
                                pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                PageContents = bll.GetContentPage(pageCode, len);
                            }
                            else
                            {
                                string[] Parms = parme.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                if (Parms.Length == 0)
                                {
                                    pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                    PageContents = bll.GetContentPage(pageCode, len);
                                }
                                else
                                {
                                    string id = Parms[0].Split('=')[1].Replace("\"", "");
                                    // E.g. {ZL.Page id="12" len="800" /} splits into id="12" and
                                    // len="800", giving label 12 and length 800; with a single
                                    // parameter the length stays 500.
                                    if (Parms.Length > 1) len = DataConverter.CLng(Parms[1].Split('=')[1].Replace("\"", ""));
                                    B_Label labelBll = new B_Label();
                                    pagevalue = labelBll.GetLabelXML(id).Content;
                                    if (string.IsNullOrEmpty(pagevalue))
                                    {
                                        pagevalue = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";
                                    }
                                    PageContents = bll.GetContentPage(pageCode, len);
                                }
                            }
                            if (PageContents.Count > 0)
                            {
                                int showPage = Math.Min(newCurrentPage, PageContents.Count);//页码大于页数时显示最后一页
                                strContent = strContent.Replace(oldFix, PageContents[showPage - 1]);
                                // Unlike the PageCode block, GetPage receives len as its last
                                // argument here.
                                strContent = strContent.Replace(pagePrefix, bll.GetPage(pagevalue, ItemID, showPage, PageContents.Count, len));
                            }
                            else
                            {
                                strContent = strContent.Replace(oldFix, pageCode);
                                strContent = strContent.Replace(pagePrefix, "");
                            }
                        }
                    }
                    else if (!string.IsNullOrEmpty(pageCode))
                    {
                        strContent = strContent.Replace(oldFix, pageCode);
                    }
                }
            }

            #endregion
            //最后清除没有用到的分页标签
            string regexStr1 = @"{ZL\.Page([\s\S])*?\/}", replacepagelabel = Regex.Match(strContent, regexStr1, RegexOptions.IgnoreCase).Value;
            // Regex.Match gives an empty Value when no tag is left. Otherwise every copy of the
            // first leftover tag's exact text is removed, e.g. a tag left behind because neither
            // block matched.
            if (replacepagelabel != "")
            {
                strContent = strContent.Replace(replacepagelabel, "");
            }
            Response.Write(sell.ProcessSen(strContent));
        }
        else
        {
            // Reached when ItemID is missing or empty.
            Response.Write("[产生错误的可能原因：您访问的内容信息不存在！调用方法：Content.aspx?ItemID=内容ID]");
        }
    }


    /// <summary>
    /// Cache.Get yields null for a missing key, so the key has to be cached already or ToString
    /// throws.
    /// </summary>
    public string GetCatch(string key)
    {
        return Cache.Get(key).ToString();
    }

    /// <summary>
    /// Stores the file text only when the key has no entry or an empty one. The CacheDependency on
    /// the file evicts the entry when that file changes, so the next call reads it again.
    /// </summary>
    private void SetCatch(string key, string dirvalue)
    {
        if (Cache.Get(key) == null || Cache.Get(key).ToString() == "")
        {
            Cache.Insert(key, FileSystemObject.ReadFile(dirvalue), new System.Web.Caching.CacheDependency(dirvalue));
        }
    }

    /// <summary>
    /// 页面加载时判断程序是否已经安装
    /// </summary>
    private void CheckInstalled()
    {
        // The Installed appSetting is lowercased and parsed with Convert.ToBoolean, and false
        // redirects to the install wizard. A missing setting, or a value other than true or false,
        // throws instead.
        DataSecurity.StartProcessRequest();

        //读取配置文件
        string strInstalled = System.Web.Configuration.WebConfigurationManager.AppSettings["Installed"].ToLower();

        //如果没有安装则跳转到安装向导
        if (!System.Convert.ToBoolean(strInstalled))
            this.Page.Response.Redirect("Install/Default.aspx");
    }


}
