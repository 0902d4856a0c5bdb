// 控件声明，与 Space/SpaceManage.aspx 中的控件对应
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

public partial class Space_SpaceManage
{
    protected HtmlAnchor a1;
    protected Label LblSiteName;
    protected DropDownList DropDownList1;
    protected Button Button1;
    protected HiddenField HiddenField1;
    protected Label lblLabel;
    protected GridView Egv;
    protected CheckBox CheckBox2;
    protected TextBox txtPage;
    protected DropDownList DropDownList2;
    protected Label Allnum;
    protected Label Toppage;
    protected Label Uppage;
    protected Label Downpage;
    protected Label Endpage;
    protected Label Nowpage;
    protected Label PageCount;
}
