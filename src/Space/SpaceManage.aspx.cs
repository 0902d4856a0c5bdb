/*
 * Lets the logged-in member manage their own content. A GridView lists items from
 * B_Content.ContentListUser for one shop class, and Page_list pages them with a PagedDataSource
 * and builds first, previous, next and last links. Class links, a page-size box and a page
 * dropdown re-query the same list. Row commands edit an item or delete it with a log entry, and
 * checked rows can be moved into the class chosen in DropDownList1. HiddenField1, set by
 * RepNodeBind, carries the current class id across postbacks to the page-size and page-number
 * handlers.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using EvreTix.Common;
using EvreTix.Model;
using EvreTix.BLL;

public partial class Space_SpaceManage : System.Web.UI.Page
{
    B_Content bll = new B_Content();
    B_User buser = new B_User();
    B_UserShopClass shopclass = new B_UserShopClass();
    protected B_UserPromotions ups = new B_UserPromotions();

    protected void Page_Load(object sender, EventArgs e)
    {
        // The link to the member's public space uses the logged-in user's id.
        a1.HRef = "../../Space/Default.aspx?id=" + buser.GetLogin().UserID;
        LblSiteName.Text = EvreTix.Components.SiteConfig.SiteInfo.SiteName;
        if (!IsPostBack)
        {
            // On first load only, the class list fills DropDownList1, with a placeholder at index
            // 0 whose empty value Button1_Click rejects.
            DataTable shop = shopclass.SelectByUserName(buser.GetLogin().UserName, buser.GetLogin().GroupID);
            this.DropDownList1.DataSource = shop;
            this.DropDownList1.DataTextField = "Classname";
            this.DropDownList1.DataValueField = "id";
            this.DropDownList1.DataBind();
            this.DropDownList1.Items.Insert(0, new ListItem("请选择类别", ""));
            RepNodeBind();
        }

    }

    public void RepNodeBind()
    {
        // Defaults: 10 rows per page and class 0.
        int num = 10;
        int shopid = 0;
        // Both query values are parsed in one try block. If num fails, a ClassId already parsed is
        // kept, e.g. ClassId=7 without num gives class 7 and 10 rows. A missing or invalid ClassId
        // gives class 0 and 10 rows.
        try
        {
            shopid = int.Parse(Request.QueryString["ClassId"]);
            HiddenField1.Value = shopid.ToString();
            num = int.Parse(Request.QueryString["num"]);
        }

        catch
        {
            HiddenField1.Value = shopid.ToString();
            num = 10;
        }
        System.Data.DataTable dt = bll.ContentListUser(1, buser.GetLogin().UserName, shopid);
        // type 0, so Page_list takes the page from the CurrentPage query value.
        Page_list(dt, num, 0);


        string rp_shop = "";
        DataTable shop = shopclass.SelectByUserName(buser.GetLogin().UserName, buser.GetLogin().GroupID);
        // Builds one link per class, separated by " | ", each reloading this page filtered to that
        // class id.
        foreach (DataRow dr in shop.Rows)
        {
            rp_shop = rp_shop + "<a href=\"SpaceManage.aspx?ClassId=" + Server.UrlEncode(dr["id"].ToString()) + "\">" + dr["Classname"] + "</a>&nbsp;|&nbsp;";
        }
        this.lblLabel.Text = rp_shop;
    }

    /// <summary>
    /// 文档状态
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public string GetStatus(string status)
    {
        // Maps status codes: 0 is pending, 99 approved, -1 returned, and any other value recycle
        // bin.
        int rbstatus = DataConverter.CLng(status);
        if (rbstatus == 0)
        {
            return "待审核";
        }
        else if (rbstatus == 99)
        {
            return "已审核";
        }
        else if (rbstatus == -1)
        {
            return "退档";
        }
        else
        {
            return "回收站";
        }

    }

    /// <summary>
    /// 是否已生成
    /// </summary>
    /// <param name="IsCreate"></param>
    /// <returns></returns>
    public string GetCteate(string IsCreate)
    {
        // Only the value 1 counts as generated.
        int iscreate = DataConverter.CLng(IsCreate);
        if (iscreate == 1)
        {
            return "<font color=green>√</font>";
        }
        else
        {
            return "<font color=red>×</font>";
        }
    }

    public string GetUrl(string infoid)
    {
        // Loads the record to choose the link. A generated item (IsCreate 1) gets the site URL
        // plus its static HtmlLink; any other item gets the dynamic Content.aspx address with its
        // ItemID.
        int id = EvreTix.Common.DataConverter.CLng(infoid);
        EvreTix.Model.M_CommonData mct = bll.GetCommonData(id);

        if (mct.IsCreate == 1)
        {
            return EvreTix.Components.SiteConfig.SiteInfo.SiteUrl + mct.HtmlLink;
        }
        else
        {
            return "/Content.aspx?ItemID=" + id;
        }
    }

    /// <summary>
    /// 根据状态判断是否显示
    /// </summary>
    /// <param name="status"></param>
    /// <returns></returns>
    public string GetIsDe(string status)
    {
        int rbstatus = DataConverter.CLng(status);
        // Approved items (99) get null, so no delete text is shown for them; every other status
        // shows the delete label.
        if (rbstatus != 99)
        {
            return "删除";
        }
        else
        {
            return null;
        }
    }

    protected void Lnk_Click(Object sender, GridViewCommandEventArgs e)
    {

        //引用创建者模板
        if (e.CommandName == "Edit")
        {
            // CommandArgument holds the item id for both commands.
            Page.Response.Redirect("/User/Content/EditContent.aspx?GeneralID=" + e.CommandArgument.ToString());
        }

        //删除操作
        if (e.CommandName == "Del")
        {
            EvreTix.BLL.B_Permission bper = new EvreTix.BLL.B_Permission();
            // Deleting needs the group's Delete right on node 1. When a promotion rule exists for
            // the nodeid query value and the group (pid not 0), its Deleted flag must also be 1.
            if (!bper.Get_Node(1, buser.GetLogin().GroupID).Delete)
            {
                function.WriteErrMsg("您的权限不能在此节点删除内容!");
            }
            M_UserInfo loginUser = buser.GetLogin();
            string classid = Request.QueryString["nodeid"];
            M_UserPromotions upsinfo = ups.GetSelect(DataConverter.CLng(classid), loginUser.GroupID);
            if (upsinfo.pid != 0 && upsinfo.Deleted != 1)
            {
                EvreTix.Common.function.WriteErrMsg("您所在会员组无删除权限！");
            }
            string Articleid = e.CommandArgument.ToString();
            // The title is read before SetDel so the log entry can name the item.
            string title = bll.GetCommonData(DataConverter.CLng(Articleid)).Title;
            bll.SetDel(DataConverter.CLng(Articleid));//删除

            string UserName = buser.GetLogin().UserName;
            M_LogInfo loginfo = new M_LogInfo();
            loginfo.Title = UserName + " " + "删除信息";
            loginfo.ScriptName = Request.Url.ToString();
            loginfo.Message = UserName + "删除以下内容到回收站<br />内容标题：<br />" + title;
            loginfo.Category = EvreTix.ZLEnum.LogCategory.业务操作;
            loginfo.Priority = EvreTix.ZLEnum.LogPriority.正常;
            loginfo.PostString = "ID:" + Articleid;
            loginfo.UserName = UserName;
            loginfo.UserIP = Request.UserHostAddress;
            loginfo.Timestamp = DateTime.Now;//操作时间
            // The log records the user, page URL, client IP and time, with the item id in
            // PostString.
            EvreTix.BLL.B_Log.Add(loginfo);

            // Rebinding reloads the list so the deleted item's new state shows.
            RepNodeBind();
            return;
        }
    }

    protected void Egv_RowDataBound(object sender, GridViewRowEventArgs e)
    {
        if (e.Row.RowType == DataControlRowType.DataRow)
        {

            // Hover colours are added only to data rows, not to header or footer rows.
            e.Row.Attributes.Add("onmouseover", "this.style.backgroundColor='#def2dd'");
            e.Row.Attributes.Add("onmouseout", "this.style.backgroundColor='#f6fdf6'");
        }


    }

    protected void CheckBox2_CheckedChanged(object sender, EventArgs e)
    {
        // Sets every row's chkSel box to match CheckBox2, which acts as select-all.
        for (int i = 0; i <= Egv.Rows.Count - 1; i++)
        {
            CheckBox chk = (CheckBox)Egv.Rows[i].FindControl("chkSel");
            {
                if (this.CheckBox2.Checked)//如果为选中状态
                {
                    chk.Checked = true;

                }
                else
                {

                    chk.Checked = false;
                }

            }
        }

    }


    /// <summary>
    /// 分页函数
    /// </summary>
    /// <param name="dt">数据集</param>
    /// <param name="num">每页显示的记录数</param>
    /// <param name="type">1时根据DropDownList2的Form中的页码显示，否则根据CurrentPage</param>
    public void Page_list(System.Data.DataTable dt, int num, int type)
    {

        int CurrentPage;
        // type 1 reads the page from the posted DropDownList2 value. Otherwise the page comes from
        // the CurrentPage query value, where a missing value converts to 0.
        if (Request.Form["DropDownList2"] != null && type == 1)
        {
            CurrentPage = System.Convert.ToInt32(Request.Form["DropDownList2"]);
        }

        else
        {
            CurrentPage = System.Convert.ToInt32(Request.QueryString["CurrentPage"]);

        }

        // Zero or less becomes page 1, which is how the first-page link with Currentpage=0 lands
        // on page 1. QueryString keys are case-insensitive, so Currentpage in the links matches
        // CurrentPage here.
        if (CurrentPage <= 0)
        {
            CurrentPage = 1;
        }
        //实例化Pagedataset控件，进行分页
        System.Web.UI.WebControls.PagedDataSource TestPage = new System.Web.UI.WebControls.PagedDataSource();
        TestPage.DataSource = dt.DefaultView;
        TestPage.AllowPaging = true;
        TestPage.PageSize = num;//每页显示
        // Requests past the end show the last page, e.g. page 9 of 4 shows page 4.
        if (CurrentPage > TestPage.PageCount)//当前页大于页数时显示最后一页
        {
            CurrentPage = TestPage.PageCount;
        }
        TestPage.CurrentPageIndex = CurrentPage - 1;

        this.Egv.DataSource = TestPage;
        this.Egv.DataBind();
        Allnum.Text = dt.DefaultView.Count.ToString();

        int pages = TestPage.PageCount;//页数
        // E.g. page 3 of 5 links back to 2 and forward to 4. On page 5, next stays 5 and is
        // disabled; on page 1, previous becomes 0 and is disabled.
        int Nowpageup = CurrentPage - 1;
        int Nowpagedown = CurrentPage + 1;
        if (pages <= CurrentPage)//防止页数小于当前页时出错
        {
            Nowpagedown = pages;
            Downpage.Enabled = false;
        }
        else Downpage.Enabled = true;
        if (Nowpageup <= 0)
        {
            Nowpageup = 0;
            Uppage.Enabled = false;
        }
        else Uppage.Enabled = true;
        //设置首页前一页，下一页，尾页的参数
        Toppage.Text = "<a href=?num=" + num + "&ClassId=" + this.HiddenField1.Value + "&Currentpage=0>首页</a>";
        // Each navigation link carries the page size and class id, so the list is rebuilt the same
        // way.
        Uppage.Text = "<a href=?num=" + num + "&ClassId=" + this.HiddenField1.Value + "&Currentpage=" + Nowpageup + ">上一页</a>";
        Downpage.Text = "<a href=?num=" + num + "&ClassId=" + this.HiddenField1.Value + "&Currentpage=" + Nowpagedown + ">下一页</a>";
        Endpage.Text = "<a href=?num=" + num + "&ClassId=" + this.HiddenField1.Value + "&Currentpage=" + pages + ">尾页</a>";
        Nowpage.Text = CurrentPage.ToString();
        PageCount.Text = pages.ToString();
        this.txtPage.Text = TestPage.PageSize.ToString();
        // The dropdown is rebuilt with pages 1 through pages, and the current page is selected.
        DropDownList2.Items.Clear();
        //设置下拉菜单
        for (int i = 1; i <= pages; i++)
        {
            DropDownList2.Items.Add(i.ToString());
        }
        DropDownList2.SelectedValue = Nowpage.Text;


    }
    protected void txtPage_TextChanged(object sender, EventArgs e)
    {
        // Re-queries for the class kept in HiddenField1 and applies the new page size from
        // txtPage; the page number still comes from the query string.
        int shopclassid = int.Parse(this.HiddenField1.Value);
        DataTable dt = bll.ContentListUser(1, buser.GetLogin().UserName, shopclassid);

        int num = int.Parse(this.txtPage.Text.Trim());
        Page_list(dt, num, 0);
    }
    protected void DropDownList2_SelectedIndexChanged(object sender, EventArgs e)
    {
        int shopclassid = int.Parse(this.HiddenField1.Value);
        DataTable dt = bll.ContentListUser(1, buser.GetLogin().UserName, shopclassid);
        int num = int.Parse(txtPage.Text.Trim());
        // type 1, so the page picked in the dropdown is used.
        Page_list(dt, num, 1);
    }
    protected void Button1_Click(object sender, EventArgs e)
    {

        // The placeholder's empty value means no class was chosen, which shows an alert.
        if (!this.DropDownList1.SelectedValue.Equals("") && this.DropDownList1.SelectedValue != null)
        {

            int shopid = int.Parse(this.DropDownList1.SelectedValue);

            for (int i = 0; i <= Egv.Rows.Count - 1; i++)
            {
                CheckBox chk = (CheckBox)Egv.Rows[i].FindControl("chkSel");
                {
                    if (chk.Checked)//如果为选中状态
                    {
                        // DataKeys at the row index gives the item id, and each checked item is
                        // moved into the chosen class.
                        int generalid = Convert.ToInt32(Egv.DataKeys[i].Value);

                        bll.UpdateOrderClass(generalid, shopid);

                    }
                }
            }
        }
        else
        {
            Response.Write("<script>alert('请选择分类！')</script>");
        }
    }
}
