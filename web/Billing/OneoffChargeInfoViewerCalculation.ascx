<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea ID="gaCalculation" runat="server" Title="Calculation">
	<wx:EditBox ID="ebAmountCaption" runat="server" LabelText="Amount from" Enabled="false" Width="250px" />
	<wx:EditBox ID="ebAmount" runat="server" LabelText="Amount" Enabled="false" FormatType="GreaterThanEqualTo0Decimal2" />
</wx:GroupArea>
