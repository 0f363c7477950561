-- STAND-IN for the rows that other modules of the product maintain (users and rights, employees,
-- charge types, rate tables, bills and payments, service requests). The start command loads it
-- into a new database after db/schema.sql.

INSERT INTO Employees VALUES (1, 'Pat Morgan'), (2, 'Lee Chen');
-- "clerk" holds 9958 (view one-off charges) and 9959 (add one-off charges); "guest" holds neither.
INSERT INTO Users VALUES ('clerk', 1), ('guest', 2);
INSERT INTO UserRights VALUES ('clerk', 9958), ('clerk', 9959);

-- One-off charge types (TypeIndicator 1) of the four kinds; two share the code DUP.
INSERT INTO LineItemSetups VALUES
	(10, 'FLAT', 1, 'Flat service fee', 1, 0, 0),
	(11, 'METER', 1, 'Meter test', 0, 1, 0),
	(12, 'LABOR', 1, 'Labor hours', 0, 0, 1),
	(13, 'HYDRANT', 1, 'Hydrant water use', 0, 1, 1),
	(14, 'DUP', 1, 'Duplicate code A', 0, 0, 0),
	(15, 'DUP', 1, 'Duplicate code B', 0, 0, 0);

-- Rates: FLAT a one-step Step rate; METER a Block rate in gallons with a minimum and a maximum;
-- HYDRANT a Step rate prorated over usage days; LABOR has none.
INSERT INTO RateTableSetups VALUES
	(100, 'FLAT01', '2020-01-01', 10),
	(101, 'METER01', '2020-01-01', 11),
	(102, 'HYD01', '2020-01-01', 13);
INSERT INTO RateTableDetails VALUES
	(200, 100, 0, 'Cubic Feet', 0, 0, 0, 0, 0),
	(201, 101, 1, 'Gallons', 0, 5, 200, 0, 0),
	(202, 102, 0, 'Cubic Feet', 0, 0, 0, 15, 30);
INSERT INTO RateTableSteps VALUES
	(200, 1, 999999, 25),
	(201, 1, 1000, 0.01), (201, 2, 5000, 0.008), (201, 3, 999999, 0.005),
	(202, 1, 100, 10), (202, 2, 500, 40), (202, 3, 999999, 90);

-- Account 1001: a billed FLAT charge paid in full, an unbilled METER charge of 3000 gallons
-- and an unbilled LABOR charge.
INSERT INTO Bills VALUES (500, 1001, '2026-11-01', 25);
INSERT INTO OneoffCharges VALUES
	(1, 1001, 10, 'Flat service fee', 25, 25, 1, 0, '', 1, '2026-10-20', 'Reconnection', 0),
	(2, 1001, 11, 'Meter test', 26, 26, 1, 3000, 'Gallons', 1, '2026-11-15', '', 0),
	(3, 1001, 12, 'Labor hours', 100, 40, 2.5, 0, '', 2, '2026-12-01', 'Replaced <valve> & tested', 0);
INSERT INTO CalculationTables (CalculationTableKey, RateTableSetupKey) VALUES (300, 100), (301, 101);
INSERT INTO CalculationDetails VALUES
	(400, 1, 200, 300, 'Cubic Feet', 0, 0, 0, 0, 0, 25),
	(401, 2, 201, 301, 'Gallons', 0, 5, 200, 0, 0, 26);
INSERT INTO CalculationDetailSteps VALUES
	(400, 1, 0, 25),
	(401, 1, 1000, 10), (401, 2, 2000, 16), (401, 3, 0, 0);
INSERT INTO AccountTransactions VALUES
	(1, 1001, 1, 'Flat service fee', 25, 25, 500),
	(2, 1001, 2, 'Meter test', 26, 0, 1),
	(3, 1001, 3, 'Labor hours', 100, 0, 1);

-- A service request whose type names the HYDRANT charge type.
INSERT INTO ServiceRequestTypes VALUES ('HYDRANT', 13);
INSERT INTO ServiceRequests VALUES (7001, 'HYDRANT', 'Hydrant flushing on Main St');
