-- The stand-in service's database: the app's own tables (TEMPLATE_*) with the columns that its SQL
-- names, and the service's own tables. Dates are relative to today.

CREATE TABLE TEMPLATE_1006 (
    DOC_ID INTEGER PRIMARY KEY,
    CARERSSurname TEXT NOT NULL,
    CARERSFirstName TEXT NOT NULL,
    CARERSDefaultProbe TEXT NOT NULL DEFAULT '',
    CARERSEmployeeNo TEXT NOT NULL,
    CARERSFormerResident INTEGER NOT NULL DEFAULT 0,
    CARERSLineManager INTEGER NOT NULL DEFAULT 0,
    CARERSSingleDays INTEGER NOT NULL DEFAULT 0
);
INSERT INTO TEMPLATE_1006 VALUES
    (1, 'Baker', 'Anne', '1111', '1000', 0, 0, 3),
    (2, 'Smith', 'John', '1234', '1001', 0, 1, 2),
    (3, 'Doe', 'Jane', '4321', '1002', 0, 1, 0),
    (4, 'Green', 'Peter', '', '1003', 0, 1, 2),
    (5, 'Leaver', 'Olive', '5555', '1004', 1, 1, 0);

-- The colleagues of each employee: the current staff under the same line manager.
CREATE VIEW Colleagues AS
    SELECT e.DOC_ID AS EmployeeID, c.DOC_ID AS ColleagueID, c.CARERSFirstName AS FirstName, c.CARERSSurname AS Surname
    FROM TEMPLATE_1006 e JOIN TEMPLATE_1006 c ON c.CARERSLineManager = e.CARERSLineManager AND c.DOC_ID <> e.DOC_ID AND c.CARERSFormerResident = 0;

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
INSERT INTO TEMPLATE_60148 (ExpensesEmployeeDescription, ExpensesEmployeeReason, ExpensesEmployeeDateRecieved, ExpensesEmployeeMileage,
    ExpensesEmployeeApproved, ExpensesEmployeeRefId, ExpensesEmployeeValue, ExpensesEmployeeClientId, ExpensesEmployeeImage, ExpensesEmployeeDateApproved) VALUES
    ('Train to training day', 'Training', datetime('now', 'start of day', '-3 days'), 0, 0, 2, 1250, 1, '', datetime('now', '-1 days')),
    ('Client visit mileage', 'Visit', datetime('now', 'start of day', '-1 days'), 42, 0, 2, 0, 2, '', NULL),
    ('Parking', 'Visit', datetime('now', 'start of day', '-20 days'), 0, 0, 2, 400, 2, '', datetime('now', '-15 days')),
    ('Taxi', 'Night shift', datetime('now', 'start of day', '-2 days'), 0, 0, 3, 1800, 1, '', NULL);

-- Work groups, and the ones each employee may claim expenses against.
CREATE TABLE WorkGroups (WorkGroupID INTEGER PRIMARY KEY, Name TEXT NOT NULL);
INSERT INTO WorkGroups VALUES (1, 'Care Team'), (2, 'Community Visits'), (3, 'Office');
CREATE TABLE EmployeeWorkGroups (EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID), WorkGroupID INTEGER NOT NULL REFERENCES WorkGroups (WorkGroupID));
INSERT INTO EmployeeWorkGroups VALUES (2, 1), (2, 2), (3, 1), (1, 3);

CREATE TABLE template_60210 (DOC_ID INTEGER PRIMARY KEY, BlockHolidayRequestsStart TEXT, BlockHolidayRequestsEnd TEXT);

-- Shifts of the rota, each accepted by its employee or not.
CREATE TABLE Shifts (
    ShiftID INTEGER PRIMARY KEY,
    EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    ShiftStart TEXT NOT NULL,
    ShiftEnd TEXT NOT NULL,
    Place TEXT NOT NULL DEFAULT '',
    Accepted INTEGER NOT NULL DEFAULT 0
);
INSERT INTO Shifts (EmployeeID, ShiftStart, ShiftEnd, Place, Accepted) VALUES
    (2, datetime('now', 'start of day', '-2 days', '+8 hours'), datetime('now', 'start of day', '-2 days', '+16 hours'), 'Oak Ward', 1),
    (2, datetime('now', 'start of day', '+1 day', '+8 hours'), datetime('now', 'start of day', '+1 day', '+16 hours'), 'Oak Ward', 1),
    (2, datetime('now', 'start of day', '+3 days', '+14 hours'), datetime('now', 'start of day', '+3 days', '+22 hours'), 'Elm Ward', 0),
    (2, datetime('now', 'start of day', '+5 days', '+8 hours'), datetime('now', 'start of day', '+5 days', '+16 hours'), 'Oak Ward', 0),
    (2, datetime('now', 'start of day', '+14 days', '+8 hours'), datetime('now', 'start of day', '+14 days', '+16 hours'), 'Oak Ward', 0),
    (3, datetime('now', 'start of day', '+2 days', '+7 hours'), datetime('now', 'start of day', '+2 days', '+15 hours'), 'Birch Ward', 0),
    (3, datetime('now', 'start of day', '+4 days', '+7 hours'), datetime('now', 'start of day', '+4 days', '+15 hours'), 'Birch Ward', 1);

-- Shifts on offer, and the employees' requests for them (1 requested, 0 cancelled).
CREATE TABLE ShiftOffers (OfferID INTEGER PRIMARY KEY, OfferStart TEXT NOT NULL, OfferEnd TEXT NOT NULL, Place TEXT NOT NULL);
INSERT INTO ShiftOffers (OfferStart, OfferEnd, Place) VALUES
    (datetime('now', 'start of day', '+2 days', '+20 hours'), datetime('now', 'start of day', '+3 days', '+8 hours'), 'Night Oak Ward'),
    (datetime('now', 'start of day', '+6 days', '+8 hours'), datetime('now', 'start of day', '+6 days', '+16 hours'), 'Elm Ward'),
    (datetime('now', 'start of day', '-3 days', '+8 hours'), datetime('now', 'start of day', '-3 days', '+16 hours'), 'Past Elm Ward');
CREATE TABLE ShiftRequests (
    OfferID INTEGER NOT NULL REFERENCES ShiftOffers (OfferID),
    EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    Status INTEGER NOT NULL,
    PRIMARY KEY (OfferID, EmployeeID)
);
INSERT INTO ShiftRequests VALUES (2, 3, 1);

-- Clockings: ClockOut is NULL while the employee is still clocked in.
CREATE TABLE Clockings (
    ClockingID INTEGER PRIMARY KEY,
    EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    ClockIn TEXT NOT NULL,
    ClockOut TEXT
);
INSERT INTO Clockings (EmployeeID, ClockIn, ClockOut) VALUES
    (2, datetime('now', 'start of day', '-12 days', '+8 hours'), datetime('now', 'start of day', '-12 days', '+16 hours')),
    (2, datetime('now', 'start of day', '-5 days', '+8 hours'), datetime('now', 'start of day', '-5 days', '+16 hours', '+30 minutes')),
    (2, datetime('now', 'start of day', '-3 days', '+14 hours'), datetime('now', 'start of day', '-3 days', '+22 hours')),
    (2, datetime('now', 'start of day', '-1 days', '+8 hours'), datetime('now', 'start of day', '-1 days', '+12 hours', '+15 minutes')),
    (2, datetime('now', 'start of day', '+0 days', '+0 hours', '+1 minutes'), NULL),
    (3, datetime('now', 'start of day', '-2 days', '+7 hours'), datetime('now', 'start of day', '-2 days', '+15 hours'));

-- Holidays taken or booked; an approved holiday request becomes one.
CREATE TABLE Holidays (
    HolidayID INTEGER PRIMARY KEY,
    EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    FirstDay TEXT NOT NULL,
    LastDay TEXT NOT NULL,
    Status TEXT NOT NULL
);
INSERT INTO Holidays (EmployeeID, FirstDay, LastDay, Status) VALUES
    (2, date('now', '-40 days'), date('now', '-38 days'), 'Taken'),
    (2, date('now', '+10 days'), date('now', '+14 days'), 'Booked'),
    (2, date('now', '+30 days'), date('now', '+30 days'), 'Booked'),
    (3, date('now', '+10 days'), date('now', '+11 days'), 'Booked');

-- Messages between employees. Actioned: 0 no, 1 yes, 2 authorised, 3 disallowed; Cleared: the
-- recipient has cleared it from their list.
CREATE TABLE Messages (
    MessageID INTEGER PRIMARY KEY,
    TimeLogged TEXT NOT NULL,
    SenderID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    SenderName TEXT NOT NULL,
    RecipientID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    RecipientName TEXT NOT NULL,
    Type TEXT NOT NULL,
    Description TEXT NOT NULL DEFAULT '',
    Notes TEXT NOT NULL DEFAULT '',
    HolidayFrom TEXT,
    HolidayTo TEXT,
    Actioned INTEGER NOT NULL DEFAULT 0,
    Cleared INTEGER NOT NULL DEFAULT 0
);
INSERT INTO Messages (TimeLogged, SenderID, SenderName, RecipientID, RecipientName, Type, Description, Notes, HolidayFrom, HolidayTo, Actioned, Cleared) VALUES
    (datetime('now', '-2 days'), 1, 'Anne Baker', 2, 'Smith, John', 'General Message', 'Rota change', 'Please check next week', NULL, NULL, 0, 0),
    (datetime('now', '-4 days'), 3, 'Jane Doe', 2, 'Smith, John', 'General Message', 'Shift swap', 'Can you swap Friday?', NULL, NULL, 1, 0),
    (datetime('now', '-6 days'), 1, 'Anne Baker', 2, 'Smith, John', 'General Message', 'Old news', 'Cleared already', NULL, NULL, 1, 1),
    (datetime('now', '-20 days'), 2, 'John Smith', 1, 'Baker, Anne', 'Holiday Request', '', 'Family visit', date('now', '+10 days'), date('now', '+14 days'), 2, 0),
    (datetime('now', '-1 days'), 2, 'John Smith', 1, 'Baker, Anne', 'Holiday Request', '', 'Long weekend', date('now', '+40 days'), date('now', '+42 days'), 0, 0),
    (datetime('now', '-8 days'), 3, 'Jane Doe', 1, 'Baker, Anne', 'Holiday Request', '', 'Christmas', date('now', '+60 days'), date('now', '+61 days'), 3, 0);

-- Periods in which no holiday may be requested (checked by the app for some customers).
INSERT INTO template_60210 (BlockHolidayRequestsStart, BlockHolidayRequestsEnd) VALUES
    (date('now', '+50 days'), date('now', '+57 days')),
    (date('now', '+90 days'), date('now', '+91 days'));

-- Holiday and unpaid-leave requests (Kind), with the hand-over answers (0 yes, 1 no, -1 not asked;
-- employee ids for the hand-overs), awaiting, approved or declined by the line manager.
CREATE TABLE Requests (
    RequestID INTEGER PRIMARY KEY,
    Kind TEXT NOT NULL CHECK (Kind IN ('Holiday', 'Leave')),
    EmployeeID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    DateFrom TEXT NOT NULL,
    DateTo TEXT NOT NULL,
    TimeLogged TEXT NOT NULL,
    Mobile INTEGER NOT NULL DEFAULT -1,
    HandleCalls INTEGER NOT NULL DEFAULT -1,
    MobileGivenTo INTEGER NOT NULL DEFAULT 0,
    PhoneRedirectedTo INTEGER NOT NULL DEFAULT 0,
    Car INTEGER NOT NULL DEFAULT -1,
    CarLeft TEXT NOT NULL DEFAULT '',
    CarKeys TEXT NOT NULL DEFAULT '',
    Laptop INTEGER NOT NULL DEFAULT -1,
    LaptopLeft TEXT NOT NULL DEFAULT '',
    WorkHandedTo INTEGER NOT NULL DEFAULT 0,
    ApproverID INTEGER NOT NULL REFERENCES TEMPLATE_1006 (DOC_ID),
    Status TEXT NOT NULL CHECK (Status IN ('Awaiting', 'Approved', 'Declined')),
    DeclineReason TEXT NOT NULL DEFAULT ''
);
INSERT INTO Requests (Kind, EmployeeID, DateFrom, DateTo, TimeLogged, Mobile, HandleCalls, MobileGivenTo, PhoneRedirectedTo, Car, CarLeft, CarKeys,
    Laptop, LaptopLeft, WorkHandedTo, ApproverID, Status, DeclineReason) VALUES
    ('Holiday', 2, datetime('now', 'start of day', '+10 days'), datetime('now', 'start of day', '+14 days'), datetime('now', '-20 days'), 0, 0, 0, 0, 1, '', '', 1, '', 3, 1, 'Approved', ''),
    ('Holiday', 2, datetime('now', 'start of day', '+40 days'), datetime('now', 'start of day', '+42 days'), datetime('now', '-2 days'), 0, 1, 3, 0, 0, 'Car park', 'Reception', 0, 'Office', 3, 1, 'Awaiting', ''),
    ('Holiday', 3, datetime('now', 'start of day', '+60 days'), datetime('now', 'start of day', '+61 days'), datetime('now', '-5 days'), 1, -1, 0, 2, 1, '', '', 1, '', 2, 1, 'Declined', 'Short staffed'),
    ('Leave', 3, datetime('now', 'start of day', '+20 days'), datetime('now', 'start of day', '+20 days'), datetime('now', '-6 days'), 1, -1, 0, 2, 1, '', '', 1, '', 2, 1, 'Approved', ''),
    ('Leave', 2, datetime('now', 'start of day', '+25 days'), datetime('now', 'start of day', '+26 days'), datetime('now', '-3 days'), 0, 0, 0, 0, 1, '', '', 1, '', 3, 1, 'Awaiting', ''),
    ('Leave', 2, datetime('now', 'start of day', '-10 days'), datetime('now', 'start of day', '-9 days'), datetime('now', '-15 days'), 0, 0, 0, 0, 1, '', '', 1, '', 3, 1, 'Declined', 'No cover'),
    ('Holiday', 3, datetime('now', 'start of day', '+70 days'), datetime('now', 'start of day', '+71 days'), datetime('now', '-1 days'), 1, -1, 0, 2, 1, '', '', 1, '', 2, 1, 'Awaiting', ''),
    ('Leave', 3, datetime('now', 'start of day', '+75 days'), datetime('now', 'start of day', '+75 days'), datetime('now', '-1 days'), 1, -1, 0, 2, 1, '', '', 1, '', 2, 1, 'Awaiting', '');
