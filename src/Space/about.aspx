<%@ Page Language="C#" Inherits="Space_about" %>
