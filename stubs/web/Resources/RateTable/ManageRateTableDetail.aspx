<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<%-- STAND-IN page of the rate table maintenance screen (stubs/ManageRateTableDetailApplet.cs). --%>
<!DOCTYPE html>
<html><head><title>Rate Table Detail</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:Grid ID="dgRateTable" runat="server" Columns="RateCode:Rate code,EffectiveDate:Effective,RateType:Rate type,UnitOfMeasure:Unit,StepNumber:Step,Quantity:Up to,Rate:Rate" />
	<wx:NavigationBar ID="nbRateTable" runat="server"><wx:Button ID="btnClose" runat="server" Text="Close" Rule="__close" /></wx:NavigationBar>
</body></html>
