-- The stand-in service's database: the app's own tables (TEMPLATE_*) with the columns that its SQL
-- names, and the service's own tables. Dates are relative to today.

CREATE TABLE TEMPLATE_1006 (
    DOC_ID INTEGER PRIMARY KEY,
    CARERSSurname TEXT NOT NULL,
    CARERSFirstName TEXT NOT NULL,
    CARERSDefaultProbe TEXT NOT NULL DEFAULT '',
    CARERSEmployeeNo TEXT NOT NULL,
    CARERSFormerResident INTEGER NOT NULL DEFAULT 0,
    CARERSLineManager INTEGER NOT NULL DEFAULT 0
);
INSERT INTO TEMPLATE_1006 VALUES
    (1, 'Baker', 'Anne', '1111', '1000', 0, 0),
    (2, 'Smith', 'John', '1234', '1001', 0, 1),
    (3, 'Doe', 'Jane', '4321', '1002', 0, 1),
    (4, 'Green', 'Peter', '', '1003', 0, 1),
    (5, 'Leaver', 'Olive', '5555', '1004', 1, 1);

CREATE TABLE TEMPLATE_60144 (DOC_ID INTEGER PRIMARY KEY, RotaPublishDate TEXT NOT NULL);
INSERT INTO TEMPLATE_60144 VALUES (1, date('now', '+21 days'));

CREATE TABLE TEMPLATE_60148 (
    DOC_ID INTEGER PRIMARY KEY,
    ExpensesEmployeeDescription TEXT,
    ExpensesEmployeeReason TEXT,
    ExpensesEmployeeDateRecieved TEXT,
    ExpensesEmployeeMileage INTEGER,
    ExpensesEmployeeApproved INTEGER,
    ExpensesEmployeeRefId INTEGER,
    ExpensesEmployeeValue INTEGER,
    ExpensesEmployeeClientId INTEGER,
    ExpensesEmployeeImage TEXT,
    ExpensesEmployeeDateApproved TEXT
);

CREATE TABLE template_60210 (DOC_ID INTEGER PRIMARY KEY, BlockHolidayRequestsStart TEXT, BlockHolidayRequestsEnd TEXT);
