<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<!DOCTYPE html>
<html><head><title>One-off Charge</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:NavigationBar ID="nbInfoViewer" runat="server">
		<wx:Button ID="btnPrevious" runat="server" Text="Previous" Rule="OnClickPrevious" />
		<wx:Button ID="btnNext" runat="server" Text="Next" Rule="OnClickNext" />
	</wx:NavigationBar>
	<wx:UserControlContainer ID="uccOneoffChargeInformation" runat="server" />
	<wx:UserControlContainer ID="uccTabControl" runat="server" />
</body></html>
