<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:Grid ID="dgRateInformation" runat="server" Rule="OnClickRateCode" KeyColumn="gcRateTableSetupKey"
	Columns="gcRateCode:Rate Code,gcEffectiveDate:Effective Date,gcStandardAmount:Amount" />
<wx:GroupArea ID="gaRateDetail" runat="server" Title="Rate Details" LayoutStyle="Table" />
