<%@ Page Language="C#" Inherits="Space_list" %>
