/*
 * Plain models that SqlHelper.GetModel fills by matching column names to property names, plus the
 * two log enums. Properties without a column, or whose column is NULL, keep their defaults.
 */
using System;

namespace EvreTix.Model
{
    /// <summary>会员</summary>
    public class M_UserInfo
    {
        public int UserID { get; set; }
        public string UserName { get; set; }
        /// <summary>密码的 MD5</summary>
        public string UserPwd { get; set; }
        public int GroupID { get; set; }
        /// <summary>状态：2 为通过认证的商业会员</summary>
        public int State { get; set; }
    }

    /// <summary>内容（查不到时 IsNull 为 true）</summary>
    public class M_CommonData
    {
        /// <summary>
        /// This starts true and is set to false only by the constant column that
        /// B_Content.GetCommonData selects, so a missing item stays true.
        /// </summary>
        public bool IsNull { get; set; } = true;
        public int NodeID { get; set; }
        public int ModelID { get; set; }
        public string Title { get; set; }
        public string Template { get; set; }
        /// <summary>99 已审核，0 待审核，-1 退档，-2 回收站</summary>
        public int Status { get; set; }
        public int IsCreate { get; set; }
        public string HtmlLink { get; set; }
    }

    /// <summary>栏目</summary>
    public class M_Node
    {
        /// <summary>栏目内容需登录才能浏览</summary>
        public bool PurviewType { get; set; }
    }

    /// <summary>内容模型</summary>
    public class M_ModelInfo
    {
        /// <summary>模型默认内容模板</summary>
        public string ContentModule { get; set; }
    }

    /// <summary>标签</summary>
    public class M_Label
    {
        public string Content { get; set; }
    }

    /// <summary>会员组在栏目上的权限</summary>
    public class M_Permission
    {
        public bool Delete { get; set; }
    }

    /// <summary>会员组推广设置（pid 为 0 表示没有设置）</summary>
    public class M_UserPromotions
    {
        public int pid { get; set; }
        public int Deleted { get; set; }
    }

    /// <summary>日志</summary>
    public class M_LogInfo
    {
        /// <summary>
        /// The property names are also the ZL_Log column names, since B_Log.Add builds its INSERT
        /// from them.
        /// </summary>
        public string Title { get; set; }
        public string ScriptName { get; set; }
        public string Message { get; set; }
        /// <summary>
        /// The category is stored as its integer value, 1 for each member defined here.
        /// </summary>
        public ZLEnum.LogCategory Category { get; set; }
        public ZLEnum.LogPriority Priority { get; set; }
        public string PostString { get; set; }
        public string UserName { get; set; }
        public string UserIP { get; set; }
        public DateTime Timestamp { get; set; }
    }
}

namespace EvreTix.ZLEnum
{
    public enum LogCategory { 业务操作 = 1 }
    public enum LogPriority { 正常 = 1 }
}
