-- A small sample legacy cabinet database for the SQL Server stand-in: each table has the columns
-- that its reader in src/LegacyDb reads, typed with SQL Server's names.
CREATE TABLE Colors (colorID INT NOT NULL, hue INT, saturation INT, intensity INT, amount INT, Type INT NOT NULL, ToolRegionId INT NOT NULL);
INSERT INTO Colors VALUES (1, 120, 80, 200, 45, 10, 1), (2, NULL, NULL, NULL, NULL, 0, 2), (3, 30, 60, 90, 12, 11, 3);

CREATE TABLE DrawersTrained (DrawerId INT NOT NULL, CamerasTrained BIT NOT NULL, AbsentSigTrained BIT NOT NULL, PresentSigTrained BIT NOT NULL, NumTools INT);
INSERT INTO DrawersTrained VALUES (1, 1, 1, 0, 2), (2, 0, 0, 0, NULL);

CREATE TABLE Pallets (ChildPalletId INT NOT NULL, ParentPalletId INT NOT NULL);
INSERT INTO Pallets VALUES (2, 1), (3, 1);

CREATE TABLE Pockets (PocketId INT NOT NULL, Drawer INT NOT NULL, X INT NOT NULL, Y INT NOT NULL, Width INT NOT NULL, Height INT NOT NULL, Tolerance INT);
INSERT INTO Pockets VALUES (1, 1, 10, 20, 100, 40, 5), (2, 1, 150, 20, 80, 30, NULL), (3, 2, 12, 300, 60, 60, 8);

CREATE TABLE ToolRegions (cameraID INT NOT NULL, camera INT, pixelCount INT, PocketId INT);
INSERT INTO ToolRegions VALUES (12, 0, 4000, 1), (4007, 1, 2500, 3), (8500, NULL, NULL, NULL);

CREATE TABLE Tools (ToolID INT NOT NULL, ToolName NVARCHAR(50) NOT NULL, PartNumber NVARCHAR(50) NOT NULL, Drawer INT NOT NULL,
    VerificationRequired BIT NOT NULL, UserDefined01 NVARCHAR(50), UserDefined02 NVARCHAR(50), DefaultPartNumber NVARCHAR(50),
    DefaultToolName NVARCHAR(50), PocketId INT, Tag NVARCHAR(50), ImageTimeStamp DATETIME, ColorTag INT);
INSERT INTO Tools VALUES
    (1, '10mm Socket', 'SK-10', 1, 1, 'Bay 4', NULL, 'SK-10', '10mm Socket', 1, 'E2000001', '2019-03-14 09:26:53', 3),
    (2, 'Torque Wrench', 'TW-250', 1, 0, NULL, NULL, NULL, NULL, 2, NULL, NULL, NULL),
    (3, 'Pliers', 'PL-6', 2, 0, NULL, 'Spare', 'PL-6', 'Pliers', 3, 'E2000003', '2020-11-02 16:05:00', 1);

CREATE TABLE CombinedMaintenance (ToolId INT NOT NULL, Type INT NOT NULL, DueDate DATETIME, Interval INT, Uses INT, Interval2 INT);
INSERT INTO CombinedMaintenance VALUES (1, 1, '2021-06-30 00:00:00', 90, NULL, NULL), (2, 2, NULL, NULL, 500, 25);

CREATE TABLE ToolStatuses (ToolId INT NOT NULL, StatusId INT NOT NULL, EmployeeId INT, DateApplied DATETIME NOT NULL, State INT NOT NULL, Notify INT NOT NULL);
INSERT INTO ToolStatuses VALUES (2, 3, 1, '2021-01-15 12:00:00', 2, 1), (3, 4, NULL, '2021-02-01 07:45:30', 1, 0);

CREATE TABLE Employees (EmployeeId INT NOT NULL, EmployeeNumber NVARCHAR(20), BadgeNumber NVARCHAR(20), EmployeeName NVARCHAR(50));
INSERT INTO Employees VALUES (1, 'E-100', '0042', 'Ann Archer'), (2, 'E-101', NULL, 'Bo Baker');

CREATE TABLE IssuedTools (ToolID INT NOT NULL, DateIssued DATETIME NOT NULL, EmployeeId INT NOT NULL, ParentId INT, ChildId INT, WorkOrder NVARCHAR(50));
INSERT INTO IssuedTools VALUES (1, '2021-03-01 08:15:00', 1, 1, 2, 'WO-7781'), (3, '2021-03-02 13:40:00', 2, NULL, NULL, NULL);

CREATE TABLE ParentLocations (ParentId INT NOT NULL, Location NVARCHAR(50) NOT NULL, Deactivated BIT NOT NULL, WorkOrderEntryEnabled BIT NOT NULL);
INSERT INTO ParentLocations VALUES (1, 'Hangar 1', 0, 1), (2, 'Hangar 2', 1, 0);

CREATE TABLE ChildLocations (ChildId INT NOT NULL, Location NVARCHAR(50) NOT NULL, Deactivated BIT NOT NULL, WorkOrderEntryEnabled BIT NOT NULL);
INSERT INTO ChildLocations VALUES (1, 'Bay A', 0, 0), (2, 'Bay B', 0, 1);

CREATE TABLE Parameters (Name NVARCHAR(50) NOT NULL, ValueLong INT, ValueText NVARCHAR(255), ValueDateTime DATETIME);
INSERT INTO Parameters VALUES
    ('LockDelayCount', 5, NULL, NULL), ('UnlockDelayCount', 3, NULL, NULL), ('RfidReadTimeMilliSecs', 750, NULL, NULL),
    ('ScannerConfiguration', NULL, NULL, NULL), ('DefaultTolerance', 15, NULL, NULL), ('CameraTargetIntensity', 128, NULL, NULL),
    ('RfidDiagnosticTag', NULL, 'E2009999', NULL), ('BoxId', NULL, 'BOX-0007', NULL), ('BoxName', NULL, 'Line 3 Cabinet', NULL),
    ('InspectionDate', NULL, NULL, '2021-09-01 10:30:00'), ('SerialNumber', NULL, 'SN-2016-0457', NULL);
