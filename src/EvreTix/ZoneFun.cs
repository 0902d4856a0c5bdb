/*
 * Fills $Zone_field$ tags in a page with the space owner's member columns.
 */
using System;
using System.Data;
using System.Web;
using EvreTix.BLL;
using EvreTix.Common;

namespace EvreTix.Sns
{
    public class ZoneFun
    {
        /// <summary>$Zone_字段名$ 换成空间主人（请求参数 id）的字段值</summary>
        public static string MessageReplace(string html, int type, Guid userGuid, Guid zoneGuid)
        {
            DataTable dt = SqlHelper.ExecuteTable("SELECT * FROM ZL_User WHERE UserID=?", DataConverter.CLng(HttpContext.Current.Request.QueryString["id"]));
            // When there is no owner row the text is returned unchanged; unknown field names stay
            // as written.
            return dt.Rows.Count > 0 ? B_CreateHtml.ReplaceColumns(html, @"\$Zone_(\w+)\$", dt.Rows[0]) : html;
        }
    }
}
