-- 空间数据库结构（SQLite），数据库文件不存在时由 start 脚本按此创建
CREATE TABLE ZL_User (UserID INTEGER PRIMARY KEY, UserName TEXT NOT NULL UNIQUE, UserPwd TEXT NOT NULL DEFAULT '', GroupID INTEGER NOT NULL DEFAULT 1, State INTEGER NOT NULL DEFAULT 0, Email TEXT);
CREATE TABLE ZL_Node (NodeID INTEGER PRIMARY KEY, NodeName TEXT, PurviewType INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ZL_Model (ModelID INTEGER PRIMARY KEY, ModelName TEXT, ContentModule TEXT);
CREATE TABLE ZL_NodeModel (NodeID INTEGER, ModelID INTEGER, Template TEXT, PRIMARY KEY (NodeID, ModelID));
CREATE TABLE ZL_CommonModel (GeneralID INTEGER PRIMARY KEY, NodeID INTEGER NOT NULL, ModelID INTEGER NOT NULL, Title TEXT, Content TEXT, Inputer TEXT, Status INTEGER NOT NULL DEFAULT 0, IsCreate INTEGER NOT NULL DEFAULT 0, HtmlLink TEXT, Template TEXT, ShopClassID INTEGER NOT NULL DEFAULT 0, CreateTime TEXT DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE ZL_Label (LabelID INTEGER PRIMARY KEY, LabelName TEXT UNIQUE, Content TEXT);
CREATE TABLE ZL_UserShopClass (id INTEGER PRIMARY KEY, Classname TEXT, UserName TEXT);
CREATE TABLE ZL_NodePermission (NodeID INTEGER, GroupID INTEGER, [Delete] INTEGER NOT NULL DEFAULT 0, PRIMARY KEY (NodeID, GroupID));
CREATE TABLE ZL_UserPromotions (pid INTEGER PRIMARY KEY, NodeID INTEGER, GroupID INTEGER, Deleted INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ZL_Log (LogID INTEGER PRIMARY KEY, Title TEXT, ScriptName TEXT, Message TEXT, Category INTEGER, Priority INTEGER, PostString TEXT, UserName TEXT, UserIP TEXT, Timestamp TEXT);
CREATE TABLE ZL_Sensitivity (id INTEGER PRIMARY KEY, Keyname TEXT);
-- 页面运行所需的基本数据：栏目 1 与文章模型 1
INSERT INTO ZL_Node (NodeID, NodeName) VALUES (1, '空间信息');
INSERT INTO ZL_Model (ModelID, ModelName, ContentModule) VALUES (1, '文章', '/Content/Article.html');
INSERT INTO ZL_Label (LabelName, Content) VALUES ('空间导航', '<p><a href="/Space/Default.aspx?id=$Zone_UserID$">首页</a> | <a href="/Space_list.aspx?id=$Zone_UserID$">信息列表</a> | <a href="/Space/about.aspx?id=$Zone_UserID$">关于我们</a></p>');
