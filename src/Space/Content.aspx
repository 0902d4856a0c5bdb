<%@ Page Language="C#" Inherits="Space_Content" %>
