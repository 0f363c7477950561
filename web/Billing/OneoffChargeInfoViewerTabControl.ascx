<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:TabPane ID="tabOneoffCharge" runat="server">
	<wx:Tab ID="Summarytab" runat="server" Text="Summary" Rule="OnClickSummaryTab" />
	<wx:Tab ID="Calculationtab" runat="server" Text="Calculation" Rule="OnClickCalculationTab" />
	<wx:Tab ID="RateTabletab" runat="server" Text="Rate Table" Rule="OnClickRateTableTab" />
</wx:TabPane>
