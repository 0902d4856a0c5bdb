<%@ Page Language="C#" Inherits="Space_Default" %>
