/*
 * Template engine for the member space pages: CreateHtml expands label tags recursively, then list
 * blocks, then the item's own {$field/} tags. The list pager builds its links from the current
 * request URL. Content paging splits either at the page marker or by length, keeping HTML tags
 * whole.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using EvreTix.Common;

namespace EvreTix.BLL
{
    /// <summary>模板解析</summary>
    public class B_CreateHtml
    {
        /// <summary>内容中的分页符</summary>
        public const string PageBreak = "[PageCode/]";
        private const string ColumnPattern = @"\{\$(\w+)/\}";
        private const string DefaultPageLoop = "{loop}<a href=\"{$pageurl/}\">{$pageid/}</a>$$$<b>[{$pageid/}]</b>{/loop}";

        /// <summary>
        /// 解析模板：{ZL.Label id="名称"/} 换成标签内容，{ZL.List size="N"}…{/ZL.List} 换成空间主人已审核信息的第 currentPage 页，
        /// itemId 大于 0 时 {$字段名/} 换成该信息的字段值
        /// </summary>
        public string CreateHtml(string html, int currentPage, int itemId, string isPreview)
        {
            B_Label labelBll = new B_Label();
            // A label's content is parsed with the same page and item, so a label can hold other
            // labels, lists and fields; a missing label gives empty text.
            html = Regex.Replace(html, @"\{ZL\.Label id=""([^""]*)""\s*/\}", m => CreateHtml(labelBll.GetLabelXML(m.Groups[1].Value).Content ?? "", currentPage, itemId, isPreview));
            // Lists are expanded before the item's fields, so {$field/} inside a list body takes
            // each list row's values rather than the current item's.
            html = Regex.Replace(html, @"\{ZL\.List size=""(\d+)""\}([\s\S]*?)\{/ZL\.List\}", m => CreateList(m.Groups[2].Value, DataConverter.CLng(m.Groups[1].Value), currentPage));
            if (itemId > 0)
            {
                DataTable dt = SqlHelper.ExecuteTable("SELECT * FROM ZL_CommonModel WHERE GeneralID=?", itemId);
                if (dt.Rows.Count > 0)
                    html = ReplaceColumns(html, ColumnPattern, dt.Rows[0]);
            }
            return html;
        }

        /// <summary>把 pattern 匹配到的字段名换成该行同名字段的值，没有该字段时保留原样</summary>
        public static string ReplaceColumns(string html, string pattern, DataRow dr)
        {
            // Unknown field names stay as written; NULL values become empty text.
            return Regex.Replace(html, pattern, m => dr.Table.Columns.Contains(m.Groups[1].Value) ? dr[m.Groups[1].Value].ToString() : m.Value);
        }

        private string CreateList(string loop, int size, int currentPage)
        {
            // The space owner comes from the request's id parameter, not from the logged-in user.
            string userName = new B_User().GetUserByUserID(DataConverter.CLng(HttpContext.Current.Request.QueryString["id"])).UserName;
            DataTable dt = SqlHelper.ExecuteTable("SELECT * FROM ZL_CommonModel WHERE Inputer=? AND Status=99 ORDER BY GeneralID DESC", userName);
            // This rounds up: 12 approved rows with size 10 give 2 pages, and page 2 covers row
            // indexes 10 and 11. A page past the end yields no rows.
            int pageCount = (dt.Rows.Count + size - 1) / size;
            StringBuilder sb = new StringBuilder();
            for (int i = (currentPage - 1) * size; i < Math.Min(dt.Rows.Count, currentPage * size); i++)
                sb.Append(ReplaceColumns(loop, ColumnPattern, dt.Rows[i]));
            if (pageCount > 1)
                sb.Append(GetPage(DefaultPageLoop, 0, currentPage, pageCount, size));
            return sb.ToString();
        }

        /// <summary>按分页符拆分内容</summary>
        public IList<string> GetContentPage(string content)
        {
            // Empty pieces are kept, and text without the marker comes back as a single page.
            return content.Split(new string[] { PageBreak }, StringSplitOptions.None);
        }

        /// <summary>按约 len 个字符拆分内容，不在 HTML 标签中间拆开</summary>
        public IList<string> GetContentPage(string content, int len)
        {
            List<string> pages = new List<string>();
            int start = 0;
            bool inTag = false;
            for (int i = 0; i < content.Length; i++)
            {
                if (content[i] == '<') inTag = true;
                else if (content[i] == '>') inTag = false;
                // The cut happens only outside a tag, and '>' clears the flag before this check,
                // so a chunk can run past len. For "<p>abcdef</p>" with len 4 the pieces are
                // "<p>a", "bcde" and "f</p>".
                if (!inTag && i + 1 - start >= len)
                {
                    pages.Add(content.Substring(start, i + 1 - start));
                    start = i + 1;
                }
            }
            if (start < content.Length)
                pages.Add(content.Substring(start));
            return pages;
        }

        /// <summary>
        /// 分页导航：{loop}其他页$$$当前页{/loop} 每页输出一次，{$pageid/} 为页码，{$pageurl/} 为当前地址（p 换成该页码）
        /// </summary>
        public string GetPage(string loop, int itemId, int currentPage, int pageCount, int len)
        {
            Match match = Regex.Match(loop, @"\{loop\}([\s\S]*?)\$\$\$([\s\S]*?)\{/loop\}");
            if (!match.Success)
                return loop;
            HttpRequest request = HttpContext.Current.Request;
            // Other query parameters are kept, and p is replaced in place or appended. With
            // id=1&p=2 and two pages, the output is a link to ?id=1&p=1 followed by the
            // current-page text for 2.
            NameValueCollection query = HttpUtility.ParseQueryString(request.Url.Query);
            StringBuilder sb = new StringBuilder();
            for (int i = 1; i <= pageCount; i++)
            {
                query["p"] = i.ToString();
                sb.Append(match.Groups[i == currentPage ? 2 : 1].Value.Replace("{$pageid/}", i.ToString()).Replace("{$pageurl/}", request.Path + "?" + query));
            }
            // Only the loop block is replaced; the text around it stays.
            return loop.Replace(match.Value, sb.ToString());
        }
    }
}
