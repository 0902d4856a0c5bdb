/*
 * Site-level tests of the public space pages against the fixture data, plus direct checks of
 * B_CreateHtml content splitting. One SiteFixture is shared by every test in the class.
 */
using System.Linq;
using EvreTix.BLL;
using Xunit;

public partial class SpaceTests : IClassFixture<SiteFixture>
{
    private readonly SiteFixture site;

    public SpaceTests(SiteFixture site)
    {
        this.site = site;
    }

    [Fact]
    public void HomeRendersLabelZoneColumnsAndLatestItems()
    {
        string html = site.Get("Space/Default.aspx?id=1");
        Assert.Contains("<h1>zhang 的空间</h1>", html);
        Assert.Contains("<a href=\"/Space/about.aspx?id=1\">关于我们</a>", html);
        // The newest item, 信息21, appears, but 信息16 does not.
        Assert.Contains("ItemID=21\">信息21</a>", html);
        Assert.DoesNotContain("信息16", html);
    }

    /// <summary>
    /// li has State 0, UserID 99 does not exist, and the list page gets no id at all.
    /// </summary>
    [Theory]
    [InlineData("Space/Default.aspx?id=2")]
    [InlineData("Space/about.aspx?id=99")]
    [InlineData("Space_list.aspx")]
    [InlineData("Space/Content.aspx?id=2&ItemID=1")]
    public void PagesRefuseMembersWhoAreNotVerified(string path)
    {
        Assert.Contains("未通过商业会员认证!", site.Get(path));
    }

    [Fact]
    public void AboutShowsOwnerWithSensitiveWordsStarred()
    {
        string html = site.Get("Space/about.aspx?id=1");
        Assert.Contains("<h1>关于 zhang</h1>", html);
        // The e-mail column contains a listed sensitive word, which is masked to two asterisks.
        Assert.Contains("**@example.com", html);
    }

    [Fact]
    public void ListShowsApprovedItemsOfThePageWithPager()
    {
        string html = site.Get("Space_list.aspx?id=1&p=2");
        // Page 2 of zhang's approved items holds items 11 and 1 but not 12, and pending item 3 is
        // excluded.
        Assert.Contains("ItemID=11\">信息11</a>", html);
        Assert.Contains("ItemID=1\">长文</a>", html);
        Assert.DoesNotContain("信息12", html);
        Assert.DoesNotContain("待审核", html);
        Assert.Contains("<a href=\"/Space_list.aspx?id=1&p=1\">1</a><b>[2]</b>", html);
    }

    [Fact]
    public void ContentIsSplitIntoPagesWithPagerKeepingQuery()
    {
        // p=9 is past the last page and must render the same as page 2.
        foreach (string p in new[] { "2", "9" })
        {
            string html = site.Get("Space/Content.aspx?id=1&ItemID=1&p=" + p);
            Assert.Contains("<h1>长文</h1>", html);
            Assert.Contains("甲甲甲</p><p>乙乙乙</p>", html);
            Assert.Contains("<a href=\"/Space/Content.aspx?id=1&ItemID=1&p=1\">1</a><b>[2]</b>", html);
            Assert.DoesNotContain("{ZL.Page", html);
        }
        // Item 6 is split at the marker. Its template shows one page inside the div and the pager
        // in place of {ZL.Page /}.
        Assert.Contains("<div>二</div><p><a href=\"/Space/Content.aspx?id=1&ItemID=6&p=1\">1</a><b>[2]</b></p>", site.Get("Space/Content.aspx?id=1&ItemID=6&p=9"));
    }

    [Theory]
    [InlineData("&ItemID=2", "当前信息已删除")]
    [InlineData("&ItemID=3", "当前信息待审核状态")]
    [InlineData("&ItemID=4", "当前信息未通过审核")]
    [InlineData("&ItemID=999", "您访问的内容信息不存在！]")]
    [InlineData("", "调用方法：Content.aspx?ItemID=内容ID")]
    [InlineData("&ItemID=5", "该信息所属栏目需登录验证")]
    public void ContentRefusesItemsThatCannotBeShown(string query, string message)
    {
        Assert.Contains(message, site.Get("Space/Content.aspx?id=1" + query));
    }

    [Fact]
    public void SqlInjectionInQueryStringIsRefused()
    {
        // %27 is a quote, which the query filter rejects.
        Assert.Contains("您提交的参数含有非法字符", site.Get("Space/Default.aspx?id=1%27%20or%201=1"));
    }

    [Fact]
    public void ContentPagesSplitAtMarkerOrLengthButNeverInsideATag()
    {
        B_CreateHtml bll = new B_CreateHtml();
        Assert.Equal(new[] { "一", "二" }, bll.GetContentPage("一[PageCode/]二"));
        string text = "<p class=\"x\">abcdef</p><p>ghi</p>";
        var pages = bll.GetContentPage(text, 4);
        Assert.True(pages.Count > 3);
        // The pieces rejoin into the original text, and each holds as many '<' as '>', so no tag
        // is split.
        Assert.Equal(text, string.Concat(pages));
        Assert.All(pages, p => Assert.Equal(p.Count(c => c == '<'), p.Count(c => c == '>')));
    }
}
