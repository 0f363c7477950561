<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- STAND-IN page of the line item search window (stubs/LineItemSearchApplet.cs). --%>
<!DOCTYPE html>
<html><head><title>Line Item Search</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:Grid ID="dgLineItemSetups" runat="server" Rule="OnClickSelect" KeyColumn="LineItemSetup.LineItemSetupKey"
		Columns="LineItemSetup.Code:Code,LineItemSetup.PrintText:Print text,LineItemSetup.IsValueBased:Value based,LineItemSetup.IsQuantityBased:Quantity based" />
	<wx:NavigationBar ID="nbSearch" runat="server"><wx:Button ID="btnCancel" runat="server" Text="Cancel" Rule="__close" /></wx:NavigationBar>
</body></html>
