<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea ID="gaSummaryStatus" runat="server" Title="Status">
	<wx:Label ID="lblReverse" runat="server" Text="Reverse" ClickRule="OnClickReverse" />
</wx:GroupArea>
<wx:GroupArea ID="gaPaymentInformation" runat="server" Title="Charge" />
