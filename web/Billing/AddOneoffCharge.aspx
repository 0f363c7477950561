<%@ Page Language="C#" Inherits="Welririx.Billing.AddOneoffCharge" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<!DOCTYPE html>
<html><head><title>Add One-off Charge</title><script src="/Scripts/welririx.js"></script></head>
<body>
	<wx:GroupArea ID="gaOneoffCharge" runat="server" Title="One-off Charge">
		<wx:EditBox ID="ebOneoffCharge" runat="server" LabelText="One-off Code" Bind="OneoffCharge.LineItemSetup.Code"
			OnTextChangedRule="OnOneoffChargeTextChange" HasPopupButton="true" PopupRule="OnClickOneoffChargePopup" MaxLength="20" TabIndex="1" />
		<wx:EditBox ID="ebChargeBy" runat="server" LabelText="Charged By" Bind="OneoffCharge.ChargedBy.EmployeeID"
			FormatType="GreaterThanEqualTo0" Required="true" TabIndex="2" />
		<wx:EditBox ID="ebChargeDate" runat="server" LabelText="Charge Date" Bind="OneoffCharge.ChargedDateTime"
			FormatType="ShortDate" Required="true" TabIndex="3" />
		<wx:UserControlContainer ID="uccPrintText" runat="server" />
	</wx:GroupArea>
	<wx:GroupArea ID="gaCalculation" runat="server" Title="Calculation">
		<wx:UserControlContainer ID="uccCalculate" runat="server" />
	</wx:GroupArea>
	<wx:GroupArea ID="gaComments" runat="server" Title="Comments">
		<wx:TextTemplate ID="ttCommentsLink" runat="server">
			<wx:Label ID="lblAddViewComments" runat="server" Text="Comments on the charge" />
		</wx:TextTemplate>
		<wx:UserControlContainer ID="uccComments" runat="server">
			<wx:EditBox ID="ebComments" runat="server" LabelText="Comments" Bind="OneoffCharge.Comments.Text" MaxLength="255" Width="400px" TabIndex="20" />
		</wx:UserControlContainer>
	</wx:GroupArea>
	<wx:NavigationBar ID="nbAddOneoffChargeCalculation" runat="server">
		<wx:Button ID="btnDone" runat="server" Text="Done" Rule="OnClickDone" />
		<wx:Button ID="btnClear" runat="server" Text="Clear" Rule="OnClickClear" />
		<wx:Button ID="btnCancel" runat="server" Text="Cancel" Rule="__close" />
	</wx:NavigationBar>
</body></html>
