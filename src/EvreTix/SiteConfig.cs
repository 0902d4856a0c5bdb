/*
 * Loads Config/Site.config beside the application once, on the class's first use, and exposes site
 * settings as static properties. Each property reads its XML node again on every access.
 */
using System;
using System.IO;
using System.Xml;

namespace EvreTix.Components
{
    /// <summary>站点配置，读取站点目录下的 Config/Site.config</summary>
    public static class SiteConfig
    {
        private static readonly XmlDocument Config = Load();

        private static XmlDocument Load()
        {
            XmlDocument doc = new XmlDocument();
            // If the file is missing or malformed, the type fails to initialise and every property
            // access throws.
            doc.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Config", "Site.config"));
            return doc;
        }

        private static string Get(string path)
        {
            // Paths are relative to the SiteConfig root element, and a missing element makes this
            // throw.
            return Config.SelectSingleNode("/SiteConfig/" + path).InnerText;
        }

        public static class SiteInfo
        {
            public static string SiteName => Get("SiteInfo/SiteName");
            public static string SiteUrl => Get("SiteInfo/SiteUrl");
        }

        public static class SiteOption
        {
            public static string TemplateDir => Get("SiteOption/TemplateDir");
        }

        /// <summary>空间模板，相对于模板目录</summary>
        public static class SpaceSet
        {
            public static string home => Get("SpaceSet/home");
            public static string list => Get("SpaceSet/list");
            public static string content => Get("SpaceSet/content");
        }
    }
}
