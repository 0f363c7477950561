<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- STAND-IN page of the bill viewer (stubs/BillInfoViewerApplet.cs). --%>
<!DOCTYPE html>
<html><head><title>Bill</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:Grid ID="dgBill" runat="server" Columns="BillKey:Bill #,AccountKey:Account,BillDate:Bill date,BillAmount:Bill amount,PrintText:Line,Amount:Amount,Paid:Paid" />
</body></html>
