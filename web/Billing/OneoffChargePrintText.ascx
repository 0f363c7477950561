<%@ Control Language="C#" %>
<%@ Register TagPrefix="wx" Namespace="Welririx.UI.Web.Controls" Assembly="Welririx" %>
<wx:EditBox ID="ebPrintText" runat="server" LabelText="Print Text" Bind="OneoffCharge.PrintText" MaxLength="60" Width="300px" TabIndex="4" />
