/*
 * Starts the site with its start script on a private port against a fresh temporary SQLite file,
 * waits until it answers, then loads the test data. SPACE_DB is set in the test process as well,
 * so SqlHelper calls from the tests reach the same file. Dispose stops the site and removes the
 * file and the generated template.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using EvreTix.Common;

/// <summary>用 start 脚本在 127.0.0.1:18080 启动站点，数据库是临时文件，不动站点自带的数据库</summary>
public class SiteFixture : IDisposable
{
    /// <summary>
    /// zhang is a verified member (State 2), li is not, and node 2 needs login. Item 1 is
    /// "&lt;p&gt;", then 500 copies of 甲 (the hex of 250 zero bytes with each 0 replaced), then
    /// "&lt;/p&gt;&lt;p&gt;乙乙乙&lt;/p&gt;", long enough to force paging by length. Items 2 to 4 are
    /// deleted, pending and rejected. Item 6 uses the page marker and the template written below,
    /// and items 11 to 21 come from the recursive query. wang and zhao are in groups 2 and 3, with
    /// their own classes and items 31 to 42.
    /// </summary>
    private const string TestData = @"
INSERT INTO ZL_User (UserID, UserName, GroupID, State, Email) VALUES (1, 'zhang', 1, 2, '坏词@example.com'), (2, 'li', 1, 0, NULL);
INSERT INTO ZL_Sensitivity (Keyname) VALUES ('坏词');
INSERT INTO ZL_Node (NodeID, NodeName, PurviewType) VALUES (2, '会员栏目', 1);
INSERT INTO ZL_CommonModel (GeneralID, NodeID, ModelID, Title, Content, Inputer, Status) VALUES
 (1, 1, 1, '长文', '<p>' || replace(hex(zeroblob(250)), '0', '甲') || '</p><p>乙乙乙</p>', 'zhang', 99),
 (2, 1, 1, '已删除', '', 'zhang', -2), (3, 1, 1, '待审核', '', 'zhang', 0), (4, 1, 1, '退档', '', 'zhang', -1),
 (5, 2, 1, '会员可见', '', 'zhang', 99);
INSERT INTO ZL_CommonModel (GeneralID, NodeID, ModelID, Title, Content, Inputer, Status, Template) VALUES (6, 1, 1, '分页符', '一[PageCode/]二', 'li', 99, '/Content/PageCode-test.html');
WITH RECURSIVE n(x) AS (SELECT 11 UNION ALL SELECT x + 1 FROM n WHERE x < 21)
INSERT INTO ZL_CommonModel (GeneralID, NodeID, ModelID, Title, Inputer, Status) SELECT x, 1, 1, '信息' || x, 'zhang', 99 FROM n;
INSERT INTO ZL_User (UserID, UserName, UserPwd, GroupID, State) VALUES
 (3, 'wang', 'E10ADC3949BA59ABBE56E057F20F883E', 2, 2), (4, 'zhao', 'E10ADC3949BA59ABBE56E057F20F883E', 3, 2);
INSERT INTO ZL_UserShopClass (id, Classname, UserName) VALUES (1, '新闻', 'wang'), (2, '产品', 'wang'), (3, '图片', 'zhao');
INSERT INTO ZL_CommonModel (GeneralID, NodeID, ModelID, Title, Inputer, Status, ShopClassID, IsCreate, HtmlLink) VALUES
 (31, 1, 1, '王一', 'wang', 99, 1, 1, '/html/31.html'), (32, 1, 1, '王二', 'wang', 0, 1, 0, NULL), (33, 1, 1, '王三', 'wang', -1, 2, 0, NULL),
 (34, 1, 1, '王四', 'wang', 99, 0, 0, NULL), (35, 1, 1, '王五', 'wang', 0, 0, 0, NULL), (36, 2, 1, '别的栏目', 'wang', 0, 0, 0, NULL),
 (41, 1, 1, '赵一', 'zhao', 0, 0, 0, NULL), (42, 1, 1, '赵二', 'zhao', 0, 0, 0, NULL);";

    public const string Url = "http://127.0.0.1:18080/";

    private readonly Process site;
    private readonly string db = Path.Combine(Path.GetTempPath(), "space-test-" + Guid.NewGuid().ToString("N") + ".db");
    private readonly string template;

    public SiteFixture()
    {
        string root = AppDomain.CurrentDomain.BaseDirectory;
        // This climbs parent directories until one holds the start script; trimming '/' makes
        // GetDirectoryName step up a level rather than just drop a trailing slash.
        while (!File.Exists(Path.Combine(root, "start")))
            root = Path.GetDirectoryName(root.TrimEnd('/'));
        template = Path.Combine(root, "src", "Template", "Content", "PageCode-test.html");
        File.WriteAllText(template, "<div>{#PageCode}{$Content/}{/#PageCode}</div><p>{ZL.Page /}</p>");
        Environment.SetEnvironmentVariable("SPACE_DB", db);
        Environment.SetEnvironmentVariable("PORT", "18080");
        // The started process inherits the two variables set just above.
        site = Process.Start(new ProcessStartInfo(Path.Combine(root, "start")) { UseShellExecute = false });
        // After 120 failed tries, about a minute, the exception filter becomes false and the
        // WebException ends the constructor.
        for (int i = 0; ; i++)
        {
            try
            {
                Get("Space/Default.aspx");
                break;
            }
            catch (WebException) when (i < 120)
            {
                Thread.Sleep(500);
            }
        }
        SqlHelper.ExecuteNonQuery(TestData);
    }

    public string Get(string path)
    {
        using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
            return client.DownloadString(Url + path);
    }

    public void Dispose()
    {
        // A kill is sent to the site process, and the code waits for it to exit before deleting
        // the database file.
        Process.Start("kill", site.Id.ToString()).WaitForExit();
        site.WaitForExit();
        File.Delete(db);
        File.Delete(template);
    }
}
