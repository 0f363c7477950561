-- The tables of the one-off charge screens. Keys of 1 mean "none" (no bill, no calculation table).

-- Users, their rights and the employees they sign in as.
CREATE TABLE Users (UserName TEXT PRIMARY KEY, EmployeeID INTEGER);
CREATE TABLE UserRights (UserName TEXT NOT NULL, RightID INTEGER NOT NULL);
CREATE TABLE Employees (EmployeeID INTEGER PRIMARY KEY, FullName TEXT NOT NULL);

-- Charge types. TypeIndicator 1 is a one-off charge.
CREATE TABLE LineItemSetups (
	LineItemSetupKey INTEGER PRIMARY KEY, Code TEXT NOT NULL, TypeIndicator INTEGER NOT NULL,
	PrintText TEXT NOT NULL DEFAULT '', IsPrintTextEditable INTEGER NOT NULL DEFAULT 0,
	IsValueBased INTEGER NOT NULL DEFAULT 0, IsQuantityBased INTEGER NOT NULL DEFAULT 0);

-- Rates: a setup prices a charge type from its effective date; its details hold the steps.
-- RateType 0 is Step, 1 is Block.
CREATE TABLE RateTableSetups (
	RateTableSetupKey INTEGER PRIMARY KEY, RateCode TEXT NOT NULL, EffectiveDate DATETIME NOT NULL,
	LineItemSetupKey INTEGER NOT NULL);
CREATE TABLE RateTableDetails (
	RateTableDetailKey INTEGER PRIMARY KEY, RateTableSetupKey INTEGER NOT NULL, RateType INTEGER NOT NULL,
	UnitOfMeasure TEXT NOT NULL, RatePerUnit DOUBLE NOT NULL DEFAULT 0, MinimumCharge DOUBLE NOT NULL DEFAULT 0,
	MaximumCharge DOUBLE NOT NULL DEFAULT 0, NumberUsageDays INTEGER NOT NULL DEFAULT 0,
	StandardCycleDays INTEGER NOT NULL DEFAULT 0);
CREATE TABLE RateTableSteps (
	RateTableDetailKey INTEGER NOT NULL, StepNumber INTEGER NOT NULL, Quantity DOUBLE NOT NULL, Rate DOUBLE NOT NULL,
	PRIMARY KEY (RateTableDetailKey, StepNumber));

-- Bills are made by the billing run; a bill key of 1 is "not billed".
CREATE TABLE Bills (BillKey INTEGER PRIMARY KEY, AccountKey INTEGER NOT NULL, BillDate DATETIME NOT NULL, Amount DOUBLE NOT NULL);

-- One-off charges and how their amount was calculated.
CREATE TABLE CalculationTables (
	CalculationTableKey INTEGER PRIMARY KEY, RateTableSetupKey INTEGER NOT NULL,
	Prorated INTEGER NOT NULL DEFAULT 0, UsageDays INTEGER NOT NULL DEFAULT 0, CycleDays INTEGER NOT NULL DEFAULT 0,
	MaximumUsed INTEGER NOT NULL DEFAULT 0, MaximumCharge DOUBLE NOT NULL DEFAULT 0,
	MinimumUsed INTEGER NOT NULL DEFAULT 0, MinimumCharge DOUBLE NOT NULL DEFAULT 0,
	FormulaUsed INTEGER NOT NULL DEFAULT 0, FormulaLast INTEGER NOT NULL DEFAULT 0, FormulaName TEXT NOT NULL DEFAULT '',
	FormulaInput DOUBLE NOT NULL DEFAULT 0, FormulaOutput DOUBLE NOT NULL DEFAULT 0);
CREATE TABLE OneoffCharges (
	OneoffChargeKey INTEGER PRIMARY KEY, AccountKey INTEGER NOT NULL, LineItemSetupKey INTEGER NOT NULL,
	PrintText TEXT NOT NULL DEFAULT '', Amount DOUBLE NOT NULL, Subtotal DOUBLE NOT NULL DEFAULT 0,
	Quantity DOUBLE NOT NULL DEFAULT 1, Value DOUBLE NOT NULL DEFAULT 0, UnitOfMeasure TEXT NOT NULL DEFAULT '',
	ChargedBy INTEGER, ChargedDateTime DATETIME NOT NULL, Comments TEXT NOT NULL DEFAULT '',
	ServiceRequestNumber INTEGER NOT NULL DEFAULT 0);
CREATE TABLE CalculationDetails (
	CalculationDetailKey INTEGER PRIMARY KEY, OneoffChargeKey INTEGER NOT NULL, RateTableDetailKey INTEGER NOT NULL,
	CalculationTableKey INTEGER NOT NULL DEFAULT 1, UnitOfMeasure TEXT NOT NULL DEFAULT '',
	RatePerUnit DOUBLE NOT NULL DEFAULT 0, MinimumCharge DOUBLE NOT NULL DEFAULT 0, MaximumCharge DOUBLE NOT NULL DEFAULT 0,
	NumberUsageDays INTEGER NOT NULL DEFAULT 0, StandardCycleDays INTEGER NOT NULL DEFAULT 0,
	FullAmount DOUBLE NOT NULL DEFAULT 0);
CREATE TABLE CalculationDetailSteps (
	CalculationDetailKey INTEGER NOT NULL, StepNumber INTEGER NOT NULL, Usage DOUBLE NOT NULL, Charge DOUBLE NOT NULL,
	PRIMARY KEY (CalculationDetailKey, StepNumber));

-- The account's transactions; each is one line item, billed once BillKey is above 1.
CREATE TABLE AccountTransactions (
	AccountTransactionKey INTEGER PRIMARY KEY, AccountKey INTEGER NOT NULL, OneoffChargeKey INTEGER NOT NULL,
	PrintText TEXT NOT NULL DEFAULT '', Amount DOUBLE NOT NULL, PaidAmount DOUBLE NOT NULL DEFAULT 0,
	BillKey INTEGER NOT NULL DEFAULT 1);

-- Service requests (CRM) and their link to the one-off charges added for them.
CREATE TABLE ServiceRequestTypes (RequestType TEXT PRIMARY KEY, OOCTypeKey INTEGER NOT NULL DEFAULT 0);
CREATE TABLE ServiceRequests (ServiceRequestNumber INTEGER PRIMARY KEY, RequestType TEXT NOT NULL, Comments TEXT NOT NULL DEFAULT '');
CREATE TABLE OOCServiceRequests (OneoffChargeKey INTEGER NOT NULL, ServiceRequestNumber INTEGER NOT NULL);
