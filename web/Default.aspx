<%@ Page Language="C#" Inherits="Welririx.UI.Web.Controls.Page" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<script runat="server">
	protected override string StartApplet { get { return "Welririx.Billing.OneoffChargeStartApplet"; } }
</script>
<!DOCTYPE html>
<html><head><title>One-off Charges</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:GroupArea ID="gaAccount" runat="server" Title="Account">
		<wx:EditBox ID="ebAccountKey" runat="server" LabelText="Account key" FormatType="GreaterThanEqualTo0" />
		<wx:Button ID="btnShowCharges" runat="server" Text="Show one-off charges" Rule="OnClickShowCharges" />
		<wx:Button ID="btnAdd" runat="server" Text="Add One-off Charge" Rule="OnClickAdd" />
	</wx:GroupArea>
	<wx:Grid ID="dgCharges" runat="server" Rule="OnClickCharge" KeyColumn="OneoffChargeKey"
		Columns="OneoffChargeKey:Key,Code:One-off code,PrintText:Print text,Amount:Amount,ChargeDate:Charge date,Bill:Bill #" />
	<wx:GroupArea ID="gaServiceRequest" runat="server" Title="Service request">
		<wx:EditBox ID="ebServiceRequest" runat="server" LabelText="Request number" FormatType="GreaterThanEqualTo0" />
		<wx:Button ID="btnAddForServiceRequest" runat="server" Text="Add for service request" Rule="OnClickAddForServiceRequest" />
	</wx:GroupArea>
</body></html>
