/*
 * Browser-level tests of the member space manager. A cookie-keeping client logs in through the
 * login page and replays each page's hidden and text fields to simulate ASP.NET postbacks. The
 * tests then check rendered rows, the pager, class moves, deletes and redirects, and read results
 * straight from ZL_CommonModel.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using EvreTix.Common;
using Xunit;

public partial class SpaceTests
{
    private const string Manage = "Space/SpaceManage.aspx";
    private const string LoginPage = "User/login.aspx?ReturnUrl=%2fSpace%2fSpaceManage.aspx";

    /// <summary>带 Cookie 的浏览器：不自动跳转，回发时带上页面自己的隐藏字段和文本框</summary>
    private class Browser
    {
        /// <summary>
        /// The container is shared across requests, so the Forms authentication cookie from Login
        /// is sent with later pages.
        /// </summary>
        private readonly CookieContainer cookies = new CookieContainer();
        public string Page;
        public string Location;

        public string Open(string path, string form = null)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(SiteFixture.Url + path);
            request.CookieContainer = cookies;
            // Redirects are not followed, so tests can assert on the Location header.
            request.AllowAutoRedirect = false;
            if (form != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                byte[] body = Encoding.UTF8.GetBytes(form);
                request.GetRequestStream().Write(body, 0, body.Length);
            }
            using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
            using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
            {
                Location = response.Headers["Location"];
                return Page = reader.ReadToEnd();
            }
        }

        public string PostBack(string path, params string[] fields)
        {
            // The lookaheads accept attributes in any order. Only hidden and text inputs that have
            // a value attribute are carried, which covers the view state fields, so checkboxes and
            // lists are sent only when named in fields.
            Dictionary<string, string> form = Regex.Matches(Page, "<input(?=[^>]*type=\"(?:hidden|text)\")(?=[^>]*name=\"([^\"]+)\")(?=[^>]*value=\"([^\"]*)\")")
                .Cast<Match>().ToDictionary(m => m.Groups[1].Value, m => WebUtility.HtmlDecode(m.Groups[2].Value));
            foreach (string field in fields)
                form[field.Split('=')[0]] = field.Split('=')[1];
            return Open(path, string.Join("&", form.Select(f => WebUtility.UrlEncode(f.Key) + "=" + WebUtility.UrlEncode(f.Value))));
        }

        public Browser Login(string userName, string password = "123456")
        {
            Open(LoginPage);
            PostBack(LoginPage, "TxtUserName=" + userName, "TxtPassword=" + password, "BtnLogin=登录");
            return this;
        }
    }

    private static string ItemColumn(int generalId, string column)
    {
        // This reads the database directly, which works because the fixture set SPACE_DB in this
        // process too.
        return SqlHelper.ExecuteTable("SELECT " + column + " FROM ZL_CommonModel WHERE GeneralID=?", generalId).Rows[0][0].ToString();
    }

    private static string Rows(string html)
    {
        // Only cells holding nothing but digits match; on the manager page these are the item IDs,
        // in display order.
        return string.Join(",", Regex.Matches(html, "<td>(\\d+)</td>").Cast<Match>().Select(m => m.Groups[1].Value));
    }

    [Fact]
    public void LoginRefusesWrongPasswordThenReturnsToThePageAsked()
    {
        Browser browser = new Browser();
        browser.Open(Manage);
        // Without a session the manager page redirects to login, with itself as ReturnUrl.
        Assert.Equal("/" + LoginPage, browser.Location);
        Assert.Contains("用户名或密码错误！", browser.Login("wang", "654321").Page);
        browser.Login("wang");
        // The correct password leads back to the page that was asked for; id=3 is wang's UserID.
        Assert.Equal("/Space/SpaceManage.aspx", browser.Location);
        Assert.Contains("<a id=\"a1\" href=\"../../Space/Default.aspx?id=3\">", browser.Open(Manage));
        browser.Open("User/login.aspx");
        // A login without ReturnUrl goes to the default URL, which this test expects to be the
        // manager page.
        browser.PostBack("User/login.aspx", "TxtUserName=zhao", "TxtPassword=123456", "BtnLogin=登录");
        Assert.Equal("/Space/SpaceManage.aspx", browser.Location);
    }

    [Fact]
    public void ManageListsMemberItemsByClassWithPager()
    {
        Browser browser = new Browser().Login("wang");
        // wang has five items in node 1, numbered 31 to 35. Newest first at two per page, page 2
        // is 33,32 out of three pages. Item 36, in another node, is not counted.
        string html = browser.Open(Manage + "?ClassId=0&num=2&CurrentPage=2");
        Assert.Equal("33,32", Rows(html));
        Assert.Contains("<td>退档</td><td><font color=red>×</font></td>", html);
        Assert.Contains("共 <span id=\"Allnum\">5</span>", html);
        Assert.Contains("<span id=\"Nowpage\">2</span>/<span id=\"PageCount\">3</span>", html);
        Assert.Contains("<a href=?num=2&ClassId=0&Currentpage=1>上一页</a>", html);
        Assert.Contains("<a href=?num=2&ClassId=0&Currentpage=3>下一页</a>", html);
        Assert.Contains("<a href=\"SpaceManage.aspx?ClassId=2\">产品</a>", html);
        // That class belongs to zhao, so wang's class list must not show it.
        Assert.DoesNotContain("图片", html);
        html = browser.Open(Manage + "?ClassId=0&num=2&CurrentPage=9");
        Assert.Equal("31", Rows(html));
        Assert.Contains("<span id=\"Nowpage\">3</span>/<span id=\"PageCount\">3</span>", html);

        html = browser.Open(Manage + "?ClassId=1");
        // Class 1 holds items 31 and 32, and the default size of 10 fits both.
        Assert.Equal("32,31", Rows(html));
        Assert.Contains("<a href=?num=10&ClassId=1&Currentpage=0>首页</a>", html);
        // Item 31 has IsCreate 1 and links to its generated page; item 32 links to Content.aspx.
        Assert.Contains("<a href=\"http://127.0.0.1:8080/html/31.html\" target=\"_blank\">王一</a></td><td>已审核</td><td><font color=green>√</font>", html);
        Assert.Contains("<a href=\"/Content.aspx?ItemID=32\" target=\"_blank\">王二</a>", html);
        Assert.Single(Regex.Matches(html, ">删除</a>").Cast<Match>());
    }

    [Fact]
    public void ManagePageSizeAndPageJumpPostBack()
    {
        Browser browser = new Browser().Login("wang");
        browser.Open(Manage);
        Assert.Equal("35,34,33,32,31", Rows(browser.Page));
        // Posting txtPage sets the page size to 2, so the first page shows 35,34 and there are
        // three pages.
        Assert.Equal("35,34", Rows(browser.PostBack(Manage, "__EVENTTARGET=txtPage", "txtPage=2")));
        Assert.Contains("<span id=\"PageCount\">3</span>", browser.Page);
        Assert.Equal("31", Rows(browser.PostBack(Manage, "__EVENTTARGET=DropDownList2", "DropDownList2=3")));
        Assert.Contains("<option selected=\"selected\" value=\"3\">3</option>", browser.Page);
    }

    [Fact]
    public void ManageSelectAllTicksAndClearsEveryRow()
    {
        Browser browser = new Browser().Login("wang");
        browser.Open(Manage);
        Assert.Equal(5, Regex.Matches(browser.PostBack(Manage, "__EVENTTARGET=CheckBox2", "CheckBox2=on"), "chkSel\" checked=\"checked\"").Count);
        // The second postback omits CheckBox2, which unticks it. That clears every row even though
        // one row is posted ticked.
        Assert.DoesNotContain("checked=\"checked\"", browser.PostBack(Manage, "__EVENTTARGET=CheckBox2", "Egv$ctl02$chkSel=on"));
    }

    [Fact]
    public void ManageMovesTickedItemsToTheChosenClass()
    {
        Browser browser = new Browser().Login("zhao");
        browser.Open(Manage);
        // ctl02 is the first row, item 42; a move without a chosen class is refused.
        Assert.Contains("<script>alert('请选择分类！')</script>", browser.PostBack(Manage, "Egv$ctl02$chkSel=on", "DropDownList1=", "Button1=移动到分类"));
        browser.PostBack(Manage, "Egv$ctl02$chkSel=on", "DropDownList1=3", "Button1=移动到分类");
        Assert.Equal("3", ItemColumn(42, "ShopClassID"));
        Assert.Equal("0", ItemColumn(41, "ShopClassID"));
    }

    [Fact]
    public void ManageDeleteNeedsTheGroupRightThenRecyclesAndLogs()
    {
        Browser browser = new Browser().Login("zhao");
        browser.Open(Manage);
        string page = browser.Page;
        // Group 3 has no delete right on node 1 yet, so deleting row ctl03 (item 41) is refused
        // and the item stays pending.
        Assert.Contains("您的权限不能在此节点删除内容!", browser.PostBack(Manage, "__EVENTTARGET=Egv$ctl03$LnkDel"));
        Assert.Equal("0", ItemColumn(41, "Status"));

        SqlHelper.ExecuteNonQuery("INSERT INTO ZL_NodePermission (NodeID, GroupID, [Delete]) VALUES (1, 3, 1)");
        // The form from before the refusal is restored, since the error page has no fields to post
        // back.
        browser.Page = page;
        Assert.Contains("<td>41</td><td><a href=\"/Content.aspx?ItemID=41\" target=\"_blank\">赵一</a></td><td>回收站</td>", browser.PostBack(Manage, "__EVENTTARGET=Egv$ctl03$LnkDel"));
        Assert.Equal("-2", ItemColumn(41, "Status"));
        // The delete is logged with the member, the item ID and a message naming the title.
        Assert.Contains("赵一", SqlHelper.ExecuteTable("SELECT Message FROM ZL_Log WHERE UserName='zhao' AND PostString='ID:41'").Rows[0][0].ToString());
    }

    [Fact]
    public void ManageEditRedirectsToTheEditor()
    {
        Browser browser = new Browser().Login("wang");
        browser.Open(Manage);
        browser.PostBack(Manage, "__EVENTTARGET=Egv$ctl02$LnkEdit");
        Assert.Equal("/User/Content/EditContent.aspx?GeneralID=35", browser.Location);
    }
}
