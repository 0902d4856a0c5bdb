<%@ Page Language="C#" Inherits="Space_SpaceManage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>信息管理</title></head>
<body>
<form id="form1" runat="server">
<p><asp:Label ID="LblSiteName" runat="server" /> &gt;&gt; <a id="a1" runat="server">我的空间</a> &gt;&gt; 信息管理</p>
<p>分类：<a href="SpaceManage.aspx">全部</a>&nbsp;|&nbsp;<asp:Label ID="lblLabel" runat="server" /></p>
<asp:HiddenField ID="HiddenField1" runat="server" />
<asp:GridView ID="Egv" runat="server" AutoGenerateColumns="false" DataKeyNames="GeneralID" OnRowCommand="Lnk_Click" OnRowDataBound="Egv_RowDataBound" EmptyDataText="没有信息">
  <Columns>
    <asp:TemplateField HeaderText="选择"><ItemTemplate><asp:CheckBox ID="chkSel" runat="server" /></ItemTemplate></asp:TemplateField>
    <asp:BoundField DataField="GeneralID" HeaderText="ID" />
    <asp:TemplateField HeaderText="标题"><ItemTemplate><a href="<%# GetUrl(Eval("GeneralID").ToString()) %>" target="_blank"><%# Eval("Title") %></a></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="状态"><ItemTemplate><%# GetStatus(Eval("Status").ToString()) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="已生成"><ItemTemplate><%# GetCteate(Eval("IsCreate").ToString()) %></ItemTemplate></asp:TemplateField>
    <asp:TemplateField HeaderText="操作">
      <ItemTemplate>
        <asp:LinkButton ID="LnkEdit" runat="server" CommandName="Edit" CommandArgument='<%# Eval("GeneralID") %>' Text="修改" />
        <asp:LinkButton ID="LnkDel" runat="server" CommandName="Del" CommandArgument='<%# Eval("GeneralID") %>' Text='<%# GetIsDe(Eval("Status").ToString()) %>' OnClientClick="return confirm('确定删除到回收站？');" />
      </ItemTemplate>
    </asp:TemplateField>
  </Columns>
</asp:GridView>
<p>
  <asp:CheckBox ID="CheckBox2" runat="server" Text="全选" AutoPostBack="true" OnCheckedChanged="CheckBox2_CheckedChanged" />
  <asp:DropDownList ID="DropDownList1" runat="server" />
  <asp:Button ID="Button1" runat="server" Text="移动到分类" OnClick="Button1_Click" />
</p>
<p>
  共 <asp:Label ID="Allnum" runat="server" /> 条
  <asp:Label ID="Toppage" runat="server" /> <asp:Label ID="Uppage" runat="server" />
  <asp:Label ID="Downpage" runat="server" /> <asp:Label ID="Endpage" runat="server" />
  第 <asp:Label ID="Nowpage" runat="server" />/<asp:Label ID="PageCount" runat="server" /> 页
  每页 <asp:TextBox ID="txtPage" runat="server" Columns="3" AutoPostBack="true" OnTextChanged="txtPage_TextChanged" /> 条
  转到 <asp:DropDownList ID="DropDownList2" runat="server" AutoPostBack="true" OnSelectedIndexChanged="DropDownList2_SelectedIndexChanged" /> 页
</p>
</form>
</body>
</html>
