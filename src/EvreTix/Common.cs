/*
 * Shared helpers for pages and business classes: integer parsing, an error page that ends the
 * response, file reads, a query-string filter and SQLite access. SqlHelper opens a fresh
 * connection per call, binds arguments to ? placeholders in order, and maps the first row onto a
 * model by property name.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Web;
using Mono.Data.Sqlite;

namespace EvreTix.Common
{
    public static class DataConverter
    {
        /// <summary>转为整数，不是数字时为 0</summary>
        public static int CLng(object input)
        {
            int value;
            // Null, non-numeric text such as "12a", and values beyond the int range all give 0.
            return int.TryParse(Convert.ToString(input), out value) ? value : 0;
        }
    }

    public static class function
    {
        public static void WriteErrMsg(string msg)
        {
            WriteErrMsg(msg, null);
        }

        /// <summary>输出错误提示页并结束响应</summary>
        public static void WriteErrMsg(string msg, string url)
        {
            HttpResponse response = HttpContext.Current.Response;
            response.Clear();
            response.Write("<html><head><meta charset=\"utf-8\" /><title>错误提示</title></head><body><h3>错误提示</h3><p>" + msg + "</p>"
                + (string.IsNullOrEmpty(url) ? "" : "<p><a href=\"" + url + "\">返回</a></p>") + "</body></html>");
            // Response.End stops the request, so nothing after a WriteErrMsg call runs.
            response.End();
        }
    }

    public enum FsoMethod { Folder, File }

    /// <summary>文件操作，路径中的 \ 换成本机的分隔符</summary>
    public static class FileSystemObject
    {
        private static string MapPath(string path)
        {
            // This only swaps separators; relative paths resolve against the process's current
            // directory.
            return path.Replace('\\', Path.DirectorySeparatorChar);
        }

        public static bool IsExist(string path, FsoMethod method)
        {
            return method == FsoMethod.File ? File.Exists(MapPath(path)) : Directory.Exists(MapPath(path));
        }

        public static string ReadFile(string path)
        {
            return File.ReadAllText(MapPath(path));
        }
    }

    public static class DataSecurity
    {
        /// <summary>
        /// Word boundaries stop names such as "order" or "android" from matching "or" or "and".
        /// </summary>
        private const string SqlPattern = @"'|--|;|/\*|\b(and|or|exec|insert|select|delete|update|drop|truncate|declare|union)\b";

        /// <summary>查询字符串中含有SQL注入字符时拒绝请求</summary>
        public static void StartProcessRequest()
        {
            NameValueCollection query = HttpContext.Current.Request.QueryString;
            foreach (string key in query)
            {
                // A key with no value is checked as empty text; the first matching value ends the
                // request.
                if (Regex.IsMatch(query[key] ?? "", SqlPattern, RegexOptions.IgnoreCase))
                    function.WriteErrMsg("您提交的参数含有非法字符，已被系统拒绝！");
            }
        }
    }

    /// <summary>SQLite 数据访问，参数按 ? 的顺序传入</summary>
    public static class SqlHelper
    {
        /// <summary>环境变量 SPACE_DB 指定数据库文件时用它，否则用 web.config 的连接字符串</summary>
        private static string ConnectionString
        {
            get
            {
                string db = Environment.GetEnvironmentVariable("SPACE_DB");
                // The value is read on every call, so a database named by SPACE_DB is shared by
                // the site and by any process that sets the same variable.
                return string.IsNullOrEmpty(db) ? ConfigurationManager.ConnectionStrings["Connection"].ConnectionString : "Data Source=" + db;
            }
        }

        private static SqliteCommand CreateCommand(string sql, object[] args)
        {
            // The connection is created closed; the caller disposes it along with the command.
            SqliteCommand cmd = new SqliteCommand(sql, new SqliteConnection(ConnectionString));
            // Parameters have no names and bind by position to each ?.
            foreach (object arg in args)
                cmd.Parameters.Add(new SqliteParameter { Value = arg });
            return cmd;
        }

        public static DataTable ExecuteTable(string sql, params object[] args)
        {
            using (SqliteCommand cmd = CreateCommand(sql, args))
            using (cmd.Connection)
            {
                DataTable dt = new DataTable();
                // The adapter opens the closed connection and closes it again itself.
                new SqliteDataAdapter(cmd).Fill(dt);
                return dt;
            }
        }

        public static int ExecuteNonQuery(string sql, params object[] args)
        {
            using (SqliteCommand cmd = CreateCommand(sql, args))
            using (cmd.Connection)
            {
                cmd.Connection.Open();
                return cmd.ExecuteNonQuery();
            }
        }

        /// <summary>第一行按同名字段填入模型，没有记录时返回空模型</summary>
        public static T GetModel<T>(string sql, params object[] args) where T : new()
        {
            T model = new T();
            DataTable dt = ExecuteTable(sql, args);
            if (dt.Rows.Count > 0)
            {
                foreach (PropertyInfo p in typeof(T).GetProperties())
                {
                    // Column names match properties ignoring case, and NULL leaves the property at
                    // its default. ChangeType converts SQLite's 64-bit integers to int, and 0 or 1
                    // to bool.
                    if (dt.Columns.Contains(p.Name) && dt.Rows[0][p.Name] != DBNull.Value)
                        p.SetValue(model, Convert.ChangeType(dt.Rows[0][p.Name], p.PropertyType), null);
                }
            }
            return model;
        }
    }
}
