/*
 * Business classes that turn site requests into SQL against the ZL_ tables through SqlHelper,
 * mostly returning a model filled from the first matching row or a DataTable. Lookups never return
 * null: a missing row gives a freshly constructed model, so callers test a key field such as
 * UserID > 0 or IsNull instead. B_User links Forms authentication to member rows, B_Content
 * changes item status and class, and B_Log and B_Sensitivity write the audit log and mask listed
 * words.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using EvreTix.Common;
using EvreTix.Model;

namespace EvreTix.BLL
{
    public class B_User
    {
        public M_UserInfo GetUserByUserID(int userId)
        {
            return SqlHelper.GetModel<M_UserInfo>("SELECT * FROM ZL_User WHERE UserID=?", userId);
        }

        public M_UserInfo GetUserByName(string userName)
        {
            return SqlHelper.GetModel<M_UserInfo>("SELECT * FROM ZL_User WHERE UserName=?", userName);
        }

        /// <summary>当前登录的会员（Forms 验证），未登录时返回空模型</summary>
        public M_UserInfo GetLogin()
        {
            HttpContext context = HttpContext.Current;
            // When the request is not authenticated the lookup runs with an empty name, which
            // normally matches no row and gives a model whose UserID is 0; CheckLogin relies on
            // that.
            return GetUserByName(context.Request.IsAuthenticated ? context.User.Identity.Name : "");
        }

        public bool CheckLogin()
        {
            return GetLogin().UserID > 0;
        }

        /// <summary>用户名与密码是否相符（库中存密码的 MD5）</summary>
        public bool CheckPassword(string userName, string userPwd)
        {
            // The hash is uppercase hex without dashes and is compared ignoring case. An unknown
            // user leaves UserPwd null, which never equals the hash.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(userPwd))).Replace("-", "");
            return md5.Equals(GetUserByName(userName).UserPwd, StringComparison.OrdinalIgnoreCase);
        }
    }

    public class B_Label
    {
        public M_Label GetLabelXML(string labelName)
        {
            return SqlHelper.GetModel<M_Label>("SELECT * FROM ZL_Label WHERE LabelName=?", labelName);
        }
    }

    public class B_Node
    {
        public M_Node GetNodeXML(int nodeId)
        {
            return SqlHelper.GetModel<M_Node>("SELECT * FROM ZL_Node WHERE NodeID=?", nodeId);
        }

        /// <summary>栏目为该模型指定的内容模板，没有时为空</summary>
        public string GetModelTemplate(int nodeId, int modelId)
        {
            DataTable dt = SqlHelper.ExecuteTable("SELECT Template FROM ZL_NodeModel WHERE NodeID=? AND ModelID=?", nodeId, modelId);
            return dt.Rows.Count > 0 ? dt.Rows[0][0].ToString() : "";
        }
    }

    public class B_Model
    {
        public M_ModelInfo GetModelById(int modelId)
        {
            return SqlHelper.GetModel<M_ModelInfo>("SELECT * FROM ZL_Model WHERE ModelID=?", modelId);
        }
    }

    public class B_Content
    {
        public M_CommonData GetCommonData(int generalId)
        {
            // The constant 0 column sets IsNull to false through GetModel; when GeneralID matches
            // nothing the model keeps its default IsNull of true.
            return SqlHelper.GetModel<M_CommonData>("SELECT *, 0 AS [IsNull] FROM ZL_CommonModel WHERE GeneralID=?", generalId);
        }

        /// <summary>会员在栏目中发布的信息，shopClassId 为 0 时不分类别</summary>
        public DataTable ContentListUser(int nodeId, string userName, int shopClassId)
        {
            // The shop class is passed twice because placeholders bind by position: the first
            // feeds the "?=0" test that turns the class filter off, the second the ShopClassID
            // comparison. Newest items come first.
            return SqlHelper.ExecuteTable("SELECT * FROM ZL_CommonModel WHERE NodeID=? AND Inputer=? AND (?=0 OR ShopClassID=?) ORDER BY GeneralID DESC", nodeId, userName, shopClassId, shopClassId);
        }

        /// <summary>放入回收站</summary>
        public bool SetDel(int generalId)
        {
            // -2 is the recycle-bin status; the result is true only when a row changed, so an
            // unknown ID gives false.
            return SqlHelper.ExecuteNonQuery("UPDATE ZL_CommonModel SET Status=-2 WHERE GeneralID=?", generalId) > 0;
        }

        public bool UpdateOrderClass(int generalId, int shopClassId)
        {
            return SqlHelper.ExecuteNonQuery("UPDATE ZL_CommonModel SET ShopClassID=? WHERE GeneralID=?", shopClassId, generalId) > 0;
        }
    }

    public class B_UserShopClass
    {
        public DataTable SelectByUserName(string userName, int groupId)
        {
            return SqlHelper.ExecuteTable("SELECT id, Classname FROM ZL_UserShopClass WHERE UserName=? ORDER BY id", userName);
        }
    }

    public class B_Permission
    {
        /// <summary>会员组在栏目上的权限</summary>
        public M_Permission Get_Node(int nodeId, int groupId)
        {
            return SqlHelper.GetModel<M_Permission>("SELECT * FROM ZL_NodePermission WHERE NodeID=? AND GroupID=?", nodeId, groupId);
        }
    }

    public class B_UserPromotions
    {
        public M_UserPromotions GetSelect(int nodeId, int groupId)
        {
            return SqlHelper.GetModel<M_UserPromotions>("SELECT * FROM ZL_UserPromotions WHERE NodeID=? AND GroupID=?", nodeId, groupId);
        }
    }

    public class B_Log
    {
        public static void Add(M_LogInfo log)
        {
            // Column names and placeholders come from one property array, so each value lines up
            // with its column; every M_LogInfo property needs a ZL_Log column of the same name.
            PropertyInfo[] props = typeof(M_LogInfo).GetProperties();
            // Enum properties are stored as their integer values.
            SqlHelper.ExecuteNonQuery("INSERT INTO ZL_Log (" + string.Join(",", props.Select(p => p.Name)) + ") VALUES (" + string.Join(",", props.Select(p => "?")) + ")",
                props.Select(p => p.PropertyType.IsEnum ? Convert.ToInt32(p.GetValue(log, null)) : p.GetValue(log, null)).ToArray());
        }
    }

    public class B_Sensitivity
    {
        /// <summary>敏感词换成等长的星号</summary>
        public string ProcessSen(string html)
        {
            foreach (DataRow dr in SqlHelper.ExecuteTable("SELECT Keyname FROM ZL_Sensitivity").Rows)
            {
                string word = dr[0].ToString();
                // Empty keywords are skipped because string.Replace throws on an empty search
                // string. Each word becomes asterisks of equal length, so a two-character word
                // becomes "**".
                if (word != "")
                    html = html.Replace(word, new string('*', word.Length));
            }
            return html;
        }
    }

    public class B_CreateShopHtml
    {
    }
}
