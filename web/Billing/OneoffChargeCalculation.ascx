<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:GroupArea ID="gaOneoffChargeMain" runat="server" Height="180px">
	<wx:GroupArea ID="gaOneoffChargeCalculation" runat="server" Height="170px" />
	<wx:GroupArea ID="gaCalculate" runat="server" style="LEFT:340px;TOP:40px">
		<wx:Button ID="btnCalculate" runat="server" Text="Calculate" Rule="OnClickCalculate" />
	</wx:GroupArea>
</wx:GroupArea>
