-- Schema and seed data of the EFT database (SQLite). Make a fresh database with: sqlite3 app.db < eft.sql
-- Tables and views carry the entity names of src/DAL/EFTModel/EFTModel.ssdl; dates are text 'YYYY-MM-DD HH:MM:SS'.
BEGIN;
CREATE TABLE AdrIn (
  adr_in_id INTEGER PRIMARY KEY AUTOINCREMENT,
  edr_in_id integer NOT NULL,
  return_reason nvarchar,
  dishonoured_return_reason nvarchar,
  original_trace_number int,
  original_receiving_bank int,
  date_of_death datetime,
  addenda_information nvarchar,
  trace_number int,
  return_trace_number int,
  return_settlement_date datetime,
  original_return_date datetime,
  original_settlement_date datetime,
  contested_dishonoured_rrc nvarchar,
  dishonoured_rtn int,
  dishonoured_rsd int,
  dishonoured_rrc nvarchar,
  change_code nvarchar,
  original_entry_tn int,
  corrected_data nvarchar,
  refused_cor_code nvarchar,
  cor_trace_seq_num int
);
CREATE TABLE AdrOut (
  adr_out_id INTEGER PRIMARY KEY AUTOINCREMENT,
  edr_out_idFK integer NOT NULL,
  return_reason nvarchar,
  dishonoured_return_reason nvarchar,
  original_trace_number int,
  original_receiving_bank int,
  date_of_death datetime,
  addenda_outformation nvarchar,
  trace_number int,
  return_trace_number int,
  return_settlement_date datetime,
  original_return_date datetime,
  original_settlement_date datetime,
  contested_dishonoured_rrc nvarchar,
  dishonoured_rtn int,
  dishonoured_rsd int,
  dishonoured_rrc nvarchar,
  change_code nvarchar,
  original_entry_tn int,
  corrected_data nvarchar,
  refused_cor_code nvarchar,
  cor_trace_seq_num int
);
CREATE TABLE ChangeCode (
  Code nvarchar NOT NULL,
  Message nvarchar,
  "Group" nvarchar,
  IsActive bit NOT NULL,
  PRIMARY KEY (Code)
);
CREATE TABLE EFTSetting (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Name nvarchar,
  Value nvarchar
);
CREATE TABLE PageE (
  PageID INTEGER PRIMARY KEY AUTOINCREMENT,
  PageName nvarchar,
  PageLink nvarchar,
  ParentPageID int,
  Description nvarchar,
  HelpText nvarchar,
  Type int
);
CREATE TABLE PagesInRole (
  pkID INTEGER PRIMARY KEY AUTOINCREMENT,
  RoleID int NOT NULL,
  PageID int NOT NULL
);
CREATE TABLE ReturnReason (
  Code nvarchar NOT NULL,
  Message nvarchar,
  "Group" nvarchar,
  IsActive bit NOT NULL,
  PRIMARY KEY (Code)
);
CREATE TABLE Sequence (
  Name nvarchar NOT NULL,
  Value integer NOT NULL,
  MaxValue integer NOT NULL,
  PRIMARY KEY (Name)
);
CREATE TABLE TransactionCategory (
  Id integer NOT NULL,
  Name nvarchar,
  ShortName nvarchar,
  PRIMARY KEY (Id)
);
CREATE TABLE TransactionCode (
  Code int NOT NULL,
  Name nvarchar,
  IsReturn bit NOT NULL,
  IsActive bit NOT NULL,
  IsCIE bit NOT NULL,
  IsPPD bit NOT NULL,
  IsCCD bit NOT NULL,
  IsCTX bit NOT NULL,
  IsADV bit NOT NULL,
  ReturnCode int NOT NULL,
  CategoryId integer NOT NULL,
  IsDebit bit NOT NULL,
  PRIMARY KEY (Code)
);
CREATE TABLE BatchIn (
  BatchInId INTEGER PRIMARY KEY AUTOINCREMENT,
  BatchNumber nvarchar,
  CompanyName nvarchar,
  CompanyDiscretionaryData nvarchar,
  CompanyId nvarchar,
  CompanyEntryDesc nvarchar,
  CompanyDescDate datetime,
  EffectiveEntryDate datetime NOT NULL,
  FileNameBatch nvarchar,
  SettlementDate datetime NOT NULL,
  OrigStatusCode int NOT NULL,
  OrigBank nvarchar,
  OrigBankName nvarchar,
  Secc nvarchar,
  ServiceClassCode nvarchar,
  Currency int NOT NULL,
  SessionEft int NOT NULL
);
CREATE TABLE BatchOut (
  BatchOutId INTEGER PRIMARY KEY AUTOINCREMENT,
  BatchNumberOut nvarchar,
  BatchNumber nvarchar,
  BranchIdFK integer NOT NULL,
  CompanyName nvarchar,
  CompanyDiscretionaryData nvarchar,
  CompanyId nvarchar,
  CompanyEntryDesc nvarchar,
  CompanyDescDate datetime,
  EffectiveEntryDate datetime NOT NULL,
  FileNameBatch nvarchar,
  Locked bit NOT NULL,
  OperationDate datetime NOT NULL,
  OrigStatusCode int NOT NULL,
  OrigBank nvarchar,
  OrigBankName nvarchar,
  SettlementDate datetime,
  Secc nvarchar,
  ServiceClassCode nvarchar,
  Status int NOT NULL,
  UserName nvarchar,
  Currency int NOT NULL,
  SessionEft int NOT NULL
);
CREATE TABLE XmlProblem (
  XmlProblemId INTEGER PRIMARY KEY AUTOINCREMENT,
  XmlName nvarchar,
  Filename nvarchar,
  Message nvarchar,
  SettlementDate datetime NOT NULL,
  XmlPath nvarchar
);
CREATE TABLE Customer (
  Customer_Id INTEGER PRIMARY KEY AUTOINCREMENT,
  Name nvarchar,
  Address nvarchar,
  Limit_Send float NOT NULL,
  Branch_Id_FK integer NOT NULL,
  Contact nvarchar
);
CREATE TABLE Bank (
  BankCode nvarchar NOT NULL,
  BankName nvarchar,
  Rowstate int NOT NULL,
  DefaultRoutingNo nvarchar,
  ShortName nvarchar,
  PRIMARY KEY (BankCode)
);
CREATE TABLE OtherBranch (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  RoutingNo nvarchar,
  BranchName nvarchar,
  BankCodeFK nvarchar
);
CREATE TABLE Role (
  RoleID INTEGER PRIMARY KEY AUTOINCREMENT,
  RoleName nvarchar,
  Description nvarchar
);
CREATE TABLE ActionLog (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  ActionTime datetime NOT NULL,
  Type int NOT NULL,
  Details nvarchar,
  UserName nvarchar
);
CREATE TABLE Zone (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  DistrictCode nvarchar,
  OperatingBranchId integer,
  DistrictName nvarchar
);
CREATE TABLE br_rel_message (
  RelID INTEGER PRIMARY KEY AUTOINCREMENT,
  MessageID integer NOT NULL,
  BranchID integer NOT NULL,
  CreationDate datetime NOT NULL
);
CREATE TABLE branch_message (
  MessageID INTEGER PRIMARY KEY AUTOINCREMENT,
  Creation_Date datetime NOT NULL,
  Subject nvarchar,
  Message nvarchar
);
CREATE TABLE Account (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  Name nvarchar,
  AccountNo nvarchar,
  isvalidated bit NOT NULL DEFAULT 0
);
CREATE TABLE Holiday (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  DateOff datetime NOT NULL
);
CREATE TABLE BBCharge (
  ActivationDate datetime NOT NULL,
  BBChargeAndVat decimal(18,2) NOT NULL,
  BachCharge decimal(18,2) NOT NULL,
  VatInPercent decimal(18,2) NOT NULL,
  PRIMARY KEY (ActivationDate)
);
CREATE TABLE Branch (
  BranchId INTEGER PRIMARY KEY AUTOINCREMENT,
  BankCode nvarchar,
  DistrictId nvarchar,
  BranchCode nvarchar,
  CheckDigit nvarchar,
  RoutingNumber nvarchar,
  BranchName nvarchar,
  Rowstate int NOT NULL,
  PrivateBranchCode nvarchar,
  BranchShortName nvarchar,
  GLAccount nvarchar,
  IsAdBranch bit NOT NULL
);
CREATE TABLE EdrIn (
  EdrInId INTEGER PRIMARY KEY AUTOINCREMENT,
  AmountDr float NOT NULL,
  AmountCr float NOT NULL,
  AdrIndicator int NOT NULL,
  AdrCount int NOT NULL,
  AdviceRT nvarchar,
  AddendaInformation nvarchar,
  BatchInIdFK integer,
  BranchIdFK integer NOT NULL,
  BeftnRt nvarchar,
  BeftnData nvarchar,
  CreationJdate int,
  ChangeCode nvarchar,
  CorrectedData nvarchar,
  CreationDate datetime NOT NULL,
  DfiAccountNumber nvarchar,
  DiscretionaryData nvarchar,
  FileId nvarchar,
  FilenameItem nvarchar,
  ItemType int NOT NULL,
  ItemTypeIndicator nvarchar,
  MakerReturnReason nvarchar,
  ParentEdrIn integer,
  PaymentInfo nvarchar,
  ReceivingBankRt nvarchar,
  ReceiverName nvarchar,
  ReturnReason nvarchar,
  ReceiverId nvarchar,
  Status int NOT NULL,
  SettlementDate datetime NOT NULL,
  TraceNumber nvarchar,
  TransactionCode int NOT NULL,
  AdviceNo int NOT NULL,
  DataOfDeath datetime
);
CREATE TABLE EdrOut (
  EdrOutId INTEGER PRIMARY KEY AUTOINCREMENT,
  AmountDr float NOT NULL,
  AmountCr float NOT NULL,
  AdrIndicator int NOT NULL,
  AdrCount int NOT NULL,
  AddendaInformation nvarchar,
  BatchOutIdFK integer NOT NULL,
  BranchIdFK integer NOT NULL,
  BeftnRt nvarchar,
  BeftnData nvarchar,
  CreationJdate int,
  CreationDate datetime NOT NULL,
  DfiAccountNumber nvarchar,
  DiscretionaryData nvarchar,
  FileNameItem nvarchar,
  ItemTypeIndicator nvarchar,
  ItemType int NOT NULL,
  MakerReturnReason nvarchar,
  PaymentInfo nvarchar,
  ParentEdrOut integer,
  ReceivingBankRt nvarchar,
  RecvBankName nvarchar,
  ReceiverId nvarchar,
  ReceiverName nvarchar,
  Status int NOT NULL,
  TraceNumber nvarchar,
  TransactionCode int NOT NULL,
  SettlementDate datetime NOT NULL,
  ReturnReason nvarchar,
  RecvBranchName nvarchar,
  ChangeCode nvarchar,
  CorrectedData nvarchar,
  AccountFrom nvarchar,
  SenderName nvarchar,
  AdviceNo int NOT NULL,
  FtNo nvarchar,
  SenderEmail nvarchar,
  ReceiverEmail nvarchar
);
CREATE TABLE UserLimit (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserId integer NOT NULL,
  Currency nvarchar,
  MakerLimit decimal(18,2) NOT NULL,
  CheckerLimit decimal(18,2) NOT NULL,
  LastUpdate datetime NOT NULL,
  SendLimit decimal(18,2) NOT NULL
);
CREATE TABLE CbsProxySetting (
  LookupKey nvarchar NOT NULL,
  Value nvarchar,
  PRIMARY KEY (LookupKey)
);
CREATE TABLE GlAccount (
  RoutingNumber nvarchar NOT NULL,
  GlAccountType tinyint NOT NULL,
  CurrencyCode tinyint NOT NULL,
  GlAccountNumber nvarchar,
  CompanyId nvarchar,
  PRIMARY KEY (RoutingNumber, CurrencyCode, GlAccountType)
);
CREATE TABLE T24CbsRequestEvent (
  RequestId INTEGER PRIMARY KEY AUTOINCREMENT,
  RequestDate datetime NOT NULL,
  RequestType tinyint NOT NULL,
  TraceId nvarchar,
  IsSucessful bit NOT NULL,
  Args nvarchar
);
CREATE TABLE T24CbsTraceIdWiseTransactionProfile (
  TraceId nvarchar NOT NULL,
  CbsFtTxNo nvarchar,
  CbsAuthorizationTxNo nvarchar,
  CbsOutwardCollectionTxNo nvarchar,
  CbsOutwardCollectionAuthorizationTxNo nvarchar,
  CbsOutwardCCNo nvarchar,
  Status tinyint NOT NULL,
  LastErrorCode nvarchar,
  LastErrorMessage nvarchar,
  InsertDate datetime NOT NULL,
  LastProcessDate datetime NOT NULL,
  PRIMARY KEY (TraceId)
);
CREATE TABLE CompanyInfo (
  CompanyId nvarchar NOT NULL,
  CompanyName nvarchar,
  CompanyDesc nvarchar,
  PRIMARY KEY (CompanyId)
);
CREATE TABLE DDIBatchOut (
  DDIBatchOutId INTEGER PRIMARY KEY AUTOINCREMENT,
  BatchNumberOut nvarchar,
  BatchNumber nvarchar,
  BranchIdFK integer NOT NULL,
  CompanyName nvarchar,
  CompanyDiscretionaryData nvarchar,
  CompanyId nvarchar,
  CompanyEntryDesc nvarchar,
  CompanyDescDate datetime,
  EffectiveEntryDate datetime NOT NULL,
  FileNameBatch nvarchar,
  Locked bit NOT NULL,
  OperationDate datetime NOT NULL,
  OrigStatusCode int NOT NULL,
  OrigBank nvarchar,
  OrigBankName nvarchar,
  SettlementDate datetime,
  Secc nvarchar,
  ServiceClassCode nvarchar,
  Status int NOT NULL,
  UserName nvarchar,
  Currency int NOT NULL,
  SessionEft int NOT NULL,
  Frequency tinyint NOT NULL,
  ValidTillDate datetime NOT NULL,
  LastTransactionDate datetime
);
CREATE TABLE EdrInCBSInfo (
  EdrInId integer NOT NULL,
  AccountHolderName nvarchar,
  T24AccountNumber nvarchar,
  FtNo nvarchar,
  CBSAuthorized bit NOT NULL,
  MakerId integer,
  CheckerId integer,
  MakerTime datetime,
  CheckerTime datetime,
  PRIMARY KEY (EdrInId)
);
CREATE TABLE DDIOut (
  DDIOutId INTEGER PRIMARY KEY AUTOINCREMENT,
  Amount float NOT NULL,
  AdrIndicator int NOT NULL,
  AdrCount int NOT NULL,
  AddendaInformation nvarchar,
  DDIBatchOutIdFK integer NOT NULL,
  BranchIdFK integer NOT NULL,
  BeftnRt nvarchar,
  BeftnData nvarchar,
  CreationJdate int,
  CreationDate datetime NOT NULL,
  DfiAccountNumber nvarchar,
  DiscretionaryData nvarchar,
  FileNameItem nvarchar,
  ItemTypeIndicator nvarchar,
  ItemType int NOT NULL,
  MakerReturnReason nvarchar,
  PaymentInfo nvarchar,
  ParentDDIOut integer,
  ReceivingBankRt nvarchar,
  RecvBankName nvarchar,
  ReceiverId nvarchar,
  ReceiverName nvarchar,
  Status int NOT NULL,
  TraceNumber nvarchar,
  TransactionCode int NOT NULL,
  SettlementDate datetime NOT NULL,
  ReturnReason nvarchar,
  RecvBranchName nvarchar,
  ChangeCode nvarchar,
  CorrectedData nvarchar,
  AccountFrom nvarchar,
  SenderName nvarchar,
  AdviceNo int NOT NULL,
  FtNo nvarchar,
  CBSMakerId integer,
  CBSCheckerId integer,
  CBSMakeTime datetime,
  CBSCheckTime datetime,
  SenderEmail nvarchar,
  ReceiverEmail nvarchar
);
CREATE TABLE EdrOutExtraData (
  EdrOutId integer NOT NULL,
  MakerId integer,
  CheckerId integer,
  MakerTime datetime,
  CheckerTime datetime,
  ReturnProcessed bit NOT NULL,
  SenderEmail nvarchar,
  ReceiverEmail nvarchar,
  PRIMARY KEY (EdrOutId)
);
CREATE TABLE EFTMail (
  MailId INTEGER PRIMARY KEY AUTOINCREMENT,
  Subject nvarchar,
  Body nvarchar,
  ReceiverAccount nvarchar,
  ReceiverName nvarchar,
  ReceiverEmail nvarchar,
  SenderEmail nvarchar,
  SendingTime datetime NOT NULL,
  SendingSuccess bit NOT NULL,
  SenderUserId integer NOT NULL,
  MailType tinyint NOT NULL
);
CREATE TABLE ClAspUserProfile (
  LoginId nvarchar NOT NULL,
  PasswordLastSetOn datetime,
  Status tinyint NOT NULL,
  AccountLockedOn datetime,
  RegisteredOn datetime NOT NULL,
  LoginAttempt tinyint NOT NULL,
  PRIMARY KEY (LoginId)
);
-- Password history of the login-policy stand-in (stubs/Commlink.Security): SHA-256 hashes.
CREATE TABLE ClAspPasswordHistory (
  LoginId nvarchar NOT NULL,
  PasswordHash nvarchar NOT NULL,
  ChangedOn datetime NOT NULL
);
CREATE TABLE UserEFT (
  UserID INTEGER PRIMARY KEY AUTOINCREMENT,
  Name nvarchar,
  Password blob,
  Type int NOT NULL,
  ActivityStatus int NOT NULL,
  RoleID int NOT NULL,
  BranchID integer NOT NULL,
  FullName nvarchar,
  PhoneNo nvarchar,
  EmployeeId nvarchar,
  EmailAddress nvarchar
);
CREATE UNIQUE INDEX IX_EFTSetting_Name ON EFTSetting (Name);
CREATE UNIQUE INDEX IX_UserEFT_Name ON UserEFT (Name);

-- Views: read-only joins behind the view entity sets; column names are the POCO property names.
CREATE VIEW EdrBatchIn AS
SELECT b.BatchInId, b.ServiceClassCode, b.CompanyName, b.CompanyDiscretionaryData, b.CompanyId, b.Secc, b.CompanyEntryDesc,
 b.CompanyDescDate, b.EffectiveEntryDate, b.SettlementDate AS SettDateInBatch, b.OrigStatusCode, b.OrigBank, b.OrigBankName,
 b.BatchNumber, br.BranchId, br.BankCode, br.BranchCode, br.DistrictId, br.CheckDigit, br.RoutingNumber, br.BranchName,
 br.Rowstate, br.PrivateBranchCode, e.EdrInId, e.AmountDr, e.AmountCr, e.AdrIndicator, e.AdrCount, e.AddendaInformation,
 e.BatchInIdFK, e.BranchIdFK, e.BeftnRt, e.BeftnData, e.CreationJdate, e.DfiAccountNumber, e.DiscretionaryData, e.FileId,
 e.ItemTypeIndicator, e.PaymentInfo, e.ReceivingBankRt, e.ReceiverName, e.ReceiverId, e.Status, e.TraceNumber,
 e.TransactionCode, e.ReturnReason, e.MakerReturnReason, e.ParentEdrIn, e.SettlementDate, e.CreationDate, e.ItemType,
 e.FilenameItem, b.FileNameBatch, e.AdviceRT, e.AdviceNo, b.Currency, b.SessionEft
FROM EdrIn e JOIN BatchIn b ON b.BatchInId = e.BatchInIdFK JOIN Branch br ON br.BranchId = e.BranchIdFK;

CREATE VIEW EdrBatchInWithCBSInfo AS
SELECT v.*, c.AccountHolderName, c.T24AccountNumber, c.FtNo, c.CBSAuthorized, mk.Name AS MakerName, ck.Name AS CheckerName,
 c.CheckerTime, c.MakerTime
FROM EdrBatchIn v LEFT JOIN EdrInCBSInfo c ON c.EdrInId = v.EdrInId
 LEFT JOIN UserEFT mk ON mk.UserID = c.MakerId LEFT JOIN UserEFT ck ON ck.UserID = c.CheckerId;

CREATE VIEW EdrBatchOut AS
SELECT e.EdrOutId, e.AmountDr, e.AmountCr, e.BatchOutIdFK, e.BranchIdFK, e.BeftnRt, e.DfiAccountNumber, e.DiscretionaryData,
 e.PaymentInfo, e.ReceivingBankRt, e.ReceiverId, e.ReceiverName, e.Status, e.TraceNumber, e.TransactionCode, e.SettlementDate,
 e.CreationDate, e.ParentEdrOut, e.ReturnReason, e.MakerReturnReason, b.BatchNumberOut, b.CompanyName, b.CompanyId,
 b.EffectiveEntryDate, b.OrigBank, b.OrigBankName, b.SettlementDate AS SettDateBatch, b.Secc, b.ServiceClassCode, br.BranchId,
 br.BankCode, br.BranchCode, br.RoutingNumber, br.BranchName, br.PrivateBranchCode, b.BatchOutId, b.FileNameBatch,
 e.RecvBankName, br.BranchShortName, e.ItemType, e.RecvBranchName, b.CompanyEntryDesc, b.CompanyDiscretionaryData,
 e.SenderName, e.AccountFrom, b.Status AS StatusBatch, e.AdviceNo, b.Currency, b.SessionEft, ck.Name AS CheckerName,
 mk.Name AS MakerName, x.MakerTime, x.CheckerTime, e.FtNo, b.BatchNumber, x.SenderEmail, x.ReceiverEmail
FROM EdrOut e JOIN BatchOut b ON b.BatchOutId = e.BatchOutIdFK JOIN Branch br ON br.BranchId = e.BranchIdFK
 LEFT JOIN EdrOutExtraData x ON x.EdrOutId = e.EdrOutId
 LEFT JOIN UserEFT mk ON mk.UserID = x.MakerId LEFT JOIN UserEFT ck ON ck.UserID = x.CheckerId;

-- Items of the batches that DDI processing turns into outward batches (BatchNumber 'DDI'); callers filter on it.
CREATE VIEW DDIBatchOutView AS SELECT * FROM EdrBatchOut;

CREATE VIEW DDIMandateView AS
SELECT br.BankCode, d.DDIOutId, d.Amount, d.DDIBatchOutIdFK, d.BranchIdFK, d.BeftnRt, d.CreationDate, d.DfiAccountNumber,
 d.DiscretionaryData, d.ItemType, d.MakerReturnReason, d.PaymentInfo, d.ParentDDIOut, d.ReceivingBankRt, d.RecvBankName,
 d.ReceiverId, d.ReceiverName, d.Status, d.TraceNumber, d.TransactionCode, d.SettlementDate, d.ReturnReason, d.RecvBranchName,
 d.AccountFrom, d.SenderName, d.AdviceNo, d.FtNo, d.SenderEmail, d.ReceiverEmail, br.BranchCode, br.BranchId, br.RoutingNumber,
 br.BranchName, br.PrivateBranchCode, br.BranchShortName, b.DDIBatchOutId, b.BatchNumberOut, b.BatchNumber, b.CompanyName,
 b.CompanyDiscretionaryData, b.CompanyId, b.CompanyEntryDesc, b.EffectiveEntryDate, b.FileNameBatch, b.OrigBank,
 b.OrigBankName, b.SettlementDate AS SettDateBatch, b.Secc, b.ServiceClassCode, b.Status AS StatusBatch, b.SessionEft,
 b.Frequency, b.ValidTillDate, b.LastTransactionDate, b.Currency, b.OperationDate
FROM DDIOut d JOIN DDIBatchOut b ON b.DDIBatchOutId = d.DDIBatchOutIdFK JOIN Branch br ON br.BranchId = d.BranchIdFK;

CREATE VIEW EFTUserDetail AS
SELECT u.Name, u.Type, u.ActivityStatus, u.BranchID, u.FullName, u.PhoneNo, u.EmployeeId, u.EmailAddress, p.PasswordLastSetOn,
 COALESCE(p.Status, 0) AS Status, p.AccountLockedOn, COALESCE(p.RegisteredOn, '0001-01-01 00:00:00') AS RegisteredOn,
 COALESCE(p.LoginAttempt, 0) AS FailedLoginAttempts, r.RoleName, r.Description AS RoleDescription, br.RoutingNumber,
 br.BranchCode, br.BranchName, br.BranchShortName
FROM UserEFT u JOIN Role r ON r.RoleID = u.RoleID JOIN Branch br ON br.BranchId = u.BranchID
 LEFT JOIN ClAspUserProfile p ON p.LoginId = u.Name;

CREATE VIEW testzone AS
SELECT br.BranchId, br.BankCode, br.DistrictId, br.BranchCode, br.CheckDigit, br.RoutingNumber, br.BranchName, br.Rowstate,
 br.PrivateBranchCode, br.BranchShortName, z.Id, z.DistrictCode, z.OperatingBranchId, z.DistrictName
FROM Branch br JOIN Zone z ON z.DistrictCode = br.DistrictId;

-- Own bank (999, first 3 digits of its routing number), Bangladesh Bank (appSetting BB = 998) and two counterparties
INSERT INTO Bank (BankCode, BankName, Rowstate, DefaultRoutingNo, ShortName) VALUES
 ('999', 'Test Bank Ltd', 0, '999260001', 'TBL'),
 ('998', 'Bangladesh Bank', 0, '998260002', 'BB'),
 ('997', 'Other Bank Ltd', 0, '997260003', 'OBL'),
 ('996', 'Second Bank Ltd', 0, '996260004', 'SBL');
-- Own branches; BranchCode 000 is the head office (default branch)
INSERT INTO Branch (BranchId, BankCode, DistrictId, BranchCode, CheckDigit, RoutingNumber, BranchName, Rowstate, PrivateBranchCode, BranchShortName, GLAccount, IsAdBranch) VALUES
 (1, '999', '26', '000', '1', '999260001', 'Head Office', 0, '000', 'HO', '1001000000001', 1),
 (2, '999', '26', '001', '4', '999260014', 'Motijheel', 0, '001', 'MTJ', '1001000000002', 1),
 (3, '999', '26', '002', '7', '999260027', 'Gulshan', 0, '002', 'GUL', '1001000000003', 0),
 (4, '999', '15', '003', '2', '999150032', 'Agrabad', 0, '003', 'AGR', '1001000000004', 0);
-- Branches of other banks (receiver lookup by routing number)
INSERT INTO OtherBranch (RoutingNo, BranchName, BankCodeFK) VALUES
 ('997260003', 'Other Bank Head Office', '997'),
 ('997260016', 'Other Bank Dhanmondi', '997'),
 ('997150021', 'Other Bank Chattogram', '997'),
 ('996260004', 'Second Bank Head Office', '996'),
 ('996260059', 'Second Bank Uttara', '996'),
 ('998260002', 'Bangladesh Bank Motijheel', '998');
INSERT INTO Zone (DistrictCode, OperatingBranchId, DistrictName) VALUES
 ('26', NULL, 'Dhaka'),
 ('15', NULL, 'Chattogram');
-- RoleName starting with "admin" gives bank-wide access; role 5 is forced by UserRepository.CreateUserEFT
INSERT INTO Role (RoleID, RoleName, Description) VALUES
 (1, 'Admin', 'Administration and operations'),
 (2, 'Maker', 'Branch maker'),
 (3, 'Checker', 'Branch checker'),
 (4, 'Cash', 'Cash user'),
 (5, 'Branch User', 'Default role of new users');
-- Menu: tabs are the parentless rows (PageLink #, ordered by Type descending); a tab shows the children its role holds
INSERT INTO PageE (PageID, PageName, PageLink, ParentPageID, Description, HelpText, Type) VALUES
 (1, 'Outward', '#', NULL, 'Outward menu', '', 6),
 (2, 'Inward', '#', NULL, 'Inward menu', '', 5),
 (3, 'DDI', '#', NULL, 'DDI menu', '', 4),
 (4, 'Reports', '#', NULL, 'Reports menu', '', 3),
 (5, 'Messages', '#', NULL, 'Messages menu', '', 2),
 (6, 'Admin', '#', NULL, 'Admin menu', '', 1),
 (7, 'Create Outward', '/Outward/OutwardEftCreate170.aspx', 1, 'Create Outward', '', 1),
 (8, 'Outward Excel Upload', '/Outward/OutwardEftExcel170.aspx', 1, 'Outward Excel Upload', '', 2),
 (9, 'Outward Excel One-to-Many', '/Outward/OutwardEftExcelOneToMany170.aspx', 1, 'Outward Excel One-to-Many', '', 3),
 (10, 'DDI Mandate Upload', '/Outward/DDIExcel170.aspx', 1, 'DDI Mandate Upload', '', 4),
 (11, 'Outward Remake', '/Outward/OutwardRemake170.aspx', 1, 'Outward Remake', '', 5),
 (12, 'Outward Checker', '/Outward/OutwardChecker170.aspx', 1, 'Outward Checker', '', 6),
 (13, 'Checker One-to-Many', '/Outward/OutwardCheckerOneToMany170.aspx', 1, 'Checker One-to-Many', '', 7),
 (14, 'Upload Outward', '/Outward/OutwardUpload.aspx', 1, 'Upload Outward', '', 8),
 (15, 'Create Outward XML', '/Outward/CreateOutwardXmlAll.aspx', 1, 'Create Outward XML', '', 9),
 (16, 'Parse ACK', '/Outward/ParseAckAll.aspx', 1, 'Parse ACK', '', 10),
 (17, 'Monitor', '/Outward/Monitor.aspx', 1, 'Monitor', '', 11),
 (18, 'Repair Batch', '/Outward/Repair.aspx', 1, 'Repair Batch', '', 12),
 (19, 'Unlock Batch', '/Outward/Unlock.aspx', 1, 'Unlock Batch', '', 13),
 (20, 'View NOC', '/Outward/ViewNOC.aspx', 1, 'View NOC', '', 14),
 (21, 'Download Inward', '/Inward/Download170.aspx', 2, 'Download Inward', '', 1),
 (22, 'Download Returns', '/Inward/DownloadReturns170.aspx', 2, 'Download Returns', '', 2),
 (23, 'Inward Maker', '/Inward/CheckItem170.aspx', 2, 'Inward Maker', '', 3),
 (24, 'Single Item', '/Inward/CheckSingleItem.aspx', 2, 'Single Item', '', 4),
 (25, 'Inward Checker', '/Inward/CheckItemFinal170.aspx', 2, 'Inward Checker', '', 5),
 (26, 'NOC', '/Inward/NOC.aspx', 2, 'NOC', '', 6),
 (27, 'Send Returns', '/Inward/ReturnItemFinal.aspx', 2, 'Send Returns', '', 7),
 (28, 'Inward Return Items', '/Inward/CheckIRItem170.aspx', 2, 'Inward Return Items', '', 8),
 (29, 'Inward Print', '/Inward/InwardPrint.aspx', 2, 'Inward Print', '', 9),
 (30, 'Inward Activity', '/Inward/InwardActivity.aspx', 2, 'Inward Activity', '', 10),
 (31, 'Inward Advice', '/Inward/InwardPdf.aspx', 2, 'Inward Advice', '', 11),
 (32, 'Repair Inward', '/Inward/RepairIn.aspx', 2, 'Repair Inward', '', 12),
 (33, 'DDI Mandate Entry', '/DDI/InsertDDI170.aspx', 3, 'DDI Mandate Entry', '', 1),
 (34, 'Authorize DDI', '/DDI/AuthorizeDDI170.aspx', 3, 'Authorize DDI', '', 2),
 (35, 'DDI Remake', '/DDI/DDIOutRemake170.aspx', 3, 'DDI Remake', '', 3),
 (36, 'Amend/Delete DDI', '/DDI/AmendOrDeleteDDI170.aspx', 3, 'Amend/Delete DDI', '', 4),
 (37, 'Insert Pending DDI', '/DDI/InsertPendingDDI170.aspx', 3, 'Insert Pending DDI', '', 5),
 (38, 'Process Pending DDI', '/DDI/ProcssPendingDDI170.aspx', 3, 'Process Pending DDI', '', 6),
 (39, 'Reports', '/Report/Report.aspx', 4, 'Reports', '', 1),
 (40, 'Branch Advice', '/Admin/Advice.aspx', 4, 'Branch Advice', '', 2),
 (41, 'Search Items', '/Admin/Search.aspx', 4, 'Search Items', '', 3),
 (42, 'Action Log', '/Admin/ActionLogPage.aspx', 4, 'Action Log', '', 4),
 (43, 'View Messages', '/Message/ViewMessage.aspx', 5, 'View Messages', '', 1),
 (44, 'Create Message', '/Message/CreateMessage.aspx', 5, 'Create Message', '', 2),
 (45, 'Users', '/Admin/User.aspx', 6, 'Users', '', 1),
 (46, 'Approve Users', '/Admin/UserApprove.aspx', 6, 'Approve Users', '', 2),
 (47, 'Roles', '/Admin/RoleManagement.aspx', 6, 'Roles', '', 3),
 (48, 'Pages', '/Admin/PageManagement.aspx', 6, 'Pages', '', 4),
 (49, 'Own Branches', '/Admin/BranchManagement.aspx', 6, 'Own Branches', '', 5),
 (50, 'Other Banks and Branches', '/Admin/OtherBranchesMgmt_2.aspx', 6, 'Other Banks and Branches', '', 6),
 (51, 'GL Accounts', '/Admin/ManageGlAccount.aspx', 6, 'GL Accounts', '', 7),
 (52, 'Holidays', '/Admin/Holiday.aspx', 6, 'Holidays', '', 8),
 (53, 'Settings', '/Admin/FTPSettings.aspx', 6, 'Settings', '', 9),
 (54, 'CBS Passwords', '/Admin/CBSSetting.aspx', 6, 'CBS Passwords', '', 10),
 (55, 'Account Names', '/Admin/AccountUser.aspx', 6, 'Account Names', '', 11),
 (56, 'Customer Profiles', '/Profile/CustomerPage.aspx', 6, 'Customer Profiles', '', 12),
 (57, 'Login Stop', '/Admin/secret.aspx', 6, 'Login Stop', '', 13);
INSERT INTO PagesInRole (RoleID, PageID) VALUES
 (1, 7),
 (2, 7),
 (1, 8),
 (2, 8),
 (1, 9),
 (2, 9),
 (1, 10),
 (2, 10),
 (1, 11),
 (2, 11),
 (1, 12),
 (3, 12),
 (1, 13),
 (3, 13),
 (1, 14),
 (1, 15),
 (1, 16),
 (1, 17),
 (2, 17),
 (3, 17),
 (5, 17),
 (1, 18),
 (1, 19),
 (1, 20),
 (2, 20),
 (1, 21),
 (1, 22),
 (1, 23),
 (2, 23),
 (1, 24),
 (2, 24),
 (1, 25),
 (3, 25),
 (1, 26),
 (2, 26),
 (1, 27),
 (3, 27),
 (1, 28),
 (2, 28),
 (3, 28),
 (1, 29),
 (2, 29),
 (3, 29),
 (5, 29),
 (1, 30),
 (2, 30),
 (3, 30),
 (5, 30),
 (1, 31),
 (2, 31),
 (3, 31),
 (1, 32),
 (1, 33),
 (2, 33),
 (1, 34),
 (3, 34),
 (1, 35),
 (2, 35),
 (1, 36),
 (2, 36),
 (1, 37),
 (2, 37),
 (1, 38),
 (3, 38),
 (1, 39),
 (2, 39),
 (3, 39),
 (4, 39),
 (5, 39),
 (1, 40),
 (2, 40),
 (3, 40),
 (1, 41),
 (2, 41),
 (3, 41),
 (1, 42),
 (3, 42),
 (1, 43),
 (2, 43),
 (3, 43),
 (4, 43),
 (5, 43),
 (1, 44),
 (1, 45),
 (1, 46),
 (1, 47),
 (1, 48),
 (1, 49),
 (1, 50),
 (1, 51),
 (1, 52),
 (1, 53),
 (1, 54),
 (1, 55),
 (1, 56),
 (2, 56),
 (1, 57);
-- Password = SHA-256 of the ASCII password (DALUtilities.GetPasswordByteArray): admin/admin123, admin2/admin234, maker1/maker123, checker1/checker123
INSERT INTO UserEFT (UserID, Name, Password, Type, ActivityStatus, RoleID, BranchID, FullName, PhoneNo, EmployeeId, EmailAddress) VALUES
 (1, 'admin', X'240BE518FABD2724DDB6F04EEB1DA5967448D7E831C08C8FA822809F74C720A9', 0, 0, 1, 1, 'Administrator', '', 'ADM001', 'admin@localhost'),
 (2, 'admin2', X'9924801E8ACA687D0A71F4AB14A8ED1644D48348DCE8941B6CFDF7FB3076BAE2', 0, 0, 1, 1, 'Second Administrator', '', 'ADM002', 'admin2@localhost'),
 (3, 'maker1', X'FAEF81C11F1BF2111A1E21260ED2043BA56CB4424912D86C089C4C12E5BD4F9F', 0, 0, 2, 2, 'Branch Maker', '', 'MKR001', 'maker1@localhost'),
 (4, 'checker1', X'2479CA1C0E21926DC45D9F165CC1B341047162A8137771C3288CBBC77865E6F8', 0, 0, 3, 2, 'Branch Checker', '', 'CHK001', 'checker1@localhost');
INSERT INTO ClAspUserProfile (LoginId, PasswordLastSetOn, Status, AccountLockedOn, RegisteredOn, LoginAttempt) VALUES
 ('admin', datetime('now', 'localtime'), 0, NULL, datetime('now', 'localtime'), 0),
 ('admin2', datetime('now', 'localtime'), 0, NULL, datetime('now', 'localtime'), 0),
 ('maker1', datetime('now', 'localtime'), 0, NULL, datetime('now', 'localtime'), 0),
 ('checker1', datetime('now', 'localtime'), 0, NULL, datetime('now', 'localtime'), 0);
-- Limits per currency name
INSERT INTO UserLimit (UserId, Currency, MakerLimit, CheckerLimit, LastUpdate, SendLimit) VALUES
 (1, 'BDT', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (1, 'USD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (1, 'EUR', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (1, 'JPY', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (1, 'GBP', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (1, 'CAD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'BDT', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'USD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'EUR', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'JPY', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'GBP', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (2, 'CAD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'BDT', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'USD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'EUR', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'JPY', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'GBP', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (3, 'CAD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'BDT', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'USD', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'EUR', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'JPY', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'GBP', 999999999, 999999999, datetime('now', 'localtime'), 999999999),
 (4, 'CAD', 999999999, 999999999, datetime('now', 'localtime'), 999999999);
-- Value = last number handed out
INSERT INTO Sequence (Name, Value, MaxValue) VALUES
 ('edr_trace', 0, 9999999),
 ('BatchOut', 0, 9999999),
 ('filetime', 0, 50000);
INSERT INTO TransactionCategory (Id, Name, ShortName) VALUES
 (1, 'Current', 'CD'),
 (2, 'Savings', 'SB'),
 (3, 'General Ledger', 'GL'),
 (4, 'Loan', 'LN'),
 (5, 'Automated Accounting', 'ADV');
INSERT INTO TransactionCode (Code, Name, IsReturn, IsActive, IsCIE, IsPPD, IsCCD, IsCTX, IsADV, ReturnCode, CategoryId, IsDebit) VALUES
 (21, 'Return/NOC for 22/23/24', 1, 1, 0, 0, 0, 0, 0, 21, 1, 0),
 (22, 'Automated Deposit', 0, 1, 1, 1, 1, 1, 0, 21, 1, 0),
 (23, 'Prenotification of Credit', 0, 1, 0, 1, 1, 1, 0, 21, 1, 0),
 (24, 'Zero Taka with remittance', 0, 1, 0, 0, 1, 1, 0, 21, 1, 0),
 (26, 'Return/NOC for 27/28/29', 1, 1, 0, 0, 0, 0, 0, 26, 1, 1),
 (27, 'Automated Payment', 0, 1, 0, 1, 1, 1, 0, 26, 1, 1),
 (28, 'Prenotification of Debit', 0, 1, 0, 1, 1, 1, 0, 26, 1, 1),
 (29, 'Zero Taka with remittance (Dr)', 0, 1, 0, 0, 1, 1, 0, 26, 1, 1),
 (31, 'Return/NOC for 32/33/34', 1, 1, 0, 0, 0, 0, 0, 31, 2, 0),
 (32, 'Automated Deposit', 0, 1, 1, 1, 1, 1, 0, 31, 2, 0),
 (33, 'Prenotification of Credit', 0, 1, 0, 1, 1, 1, 0, 31, 2, 0),
 (34, 'Zero Taka with remittance', 0, 1, 0, 0, 1, 1, 0, 31, 2, 0),
 (36, 'Return/NOC for 37/38/39', 1, 1, 0, 0, 0, 0, 0, 36, 2, 1),
 (37, 'Automated Payment', 0, 1, 0, 1, 1, 1, 0, 36, 2, 1),
 (38, 'Prenotification of Debit', 0, 1, 0, 1, 1, 1, 0, 36, 2, 1),
 (39, 'Zero Taka with remittance (Dr)', 0, 1, 0, 0, 1, 1, 0, 36, 2, 1),
 (41, 'Return/NOC for 42', 1, 1, 0, 0, 0, 0, 0, 41, 3, 0),
 (42, 'GL Deposit', 0, 1, 0, 0, 1, 1, 0, 41, 3, 0),
 (46, 'Return/NOC for 47', 1, 1, 0, 0, 0, 0, 0, 46, 3, 1),
 (47, 'GL Debit', 0, 1, 0, 0, 1, 1, 0, 46, 3, 1),
 (51, 'Return/NOC for 52', 1, 1, 0, 0, 0, 0, 0, 51, 4, 0),
 (52, 'Loan Deposit', 0, 1, 0, 0, 1, 1, 0, 51, 4, 0),
 (55, 'Loan Debit (reversals only)', 0, 1, 0, 0, 1, 1, 0, 56, 4, 1),
 (56, 'Return/NOC for 55', 1, 1, 0, 0, 0, 0, 0, 56, 4, 1),
 (81, 'Credit for BEFTN debits originated', 0, 1, 0, 0, 0, 0, 1, 81, 5, 0),
 (82, 'Debit for BEFTN credits originated', 0, 1, 0, 0, 0, 0, 1, 82, 5, 1),
 (83, 'Credit for BEFTN credits received', 0, 1, 0, 0, 0, 0, 1, 83, 5, 0),
 (84, 'Debit for BEFTN debits received', 0, 1, 0, 0, 0, 0, 1, 84, 5, 1),
 (85, 'Credit for BEFTN credits in rejected batches', 0, 1, 0, 0, 0, 0, 1, 85, 5, 0),
 (86, 'Debit for BEFTN debits in rejected batches', 0, 1, 0, 0, 0, 0, 1, 86, 5, 1),
 (87, 'Summary credit for respondent BEFTN activity', 0, 1, 0, 0, 0, 0, 1, 87, 5, 0),
 (88, 'Summary debit for respondent BEFTN activity', 0, 1, 0, 0, 0, 0, 1, 88, 5, 1);
INSERT INTO ReturnReason (Code, Message, "Group", IsActive) VALUES
 ('R01', 'Insufficient Funds', 'RB RETURN CODES', 1),
 ('R02', 'Account Closed', 'RB RETURN CODES', 1),
 ('R03', 'No Account/Unable to Locate Account', 'RB RETURN CODES', 1),
 ('R04', 'Invalid Account Number', 'RB RETURN CODES', 1),
 ('R05', 'Unauthorized Debit to Consumer Account Using Corporate SEC Code', 'RB RETURN CODES', 1),
 ('R06', 'Returned per OB''s Request', 'RB RETURN CODES', 1),
 ('R07', 'Authorization Revoked by Customer', 'RB RETURN CODES', 1),
 ('R08', 'Payment Stopped', 'RB RETURN CODES', 1),
 ('R09', 'Uncollected Funds', 'RB RETURN CODES', 1),
 ('R10', 'Customer Advises Not Authorized', 'RB RETURN CODES', 1),
 ('R11', 'Reserved', 'RB RETURN CODES', 1),
 ('R12', 'Branch Sold to Another Bank', 'RB RETURN CODES', 1),
 ('R14', 'Representative Payee Deceased or Unable to Continue in that Capacity', 'RB RETURN CODES', 1),
 ('R15', 'Beneficiary or Account Holder Deceased', 'RB RETURN CODES', 1),
 ('R16', 'Account Frozen', 'RB RETURN CODES', 1),
 ('R17', 'File Record Edit Criteria', 'RB RETURN CODES', 1),
 ('R20', 'Non-Transaction Account', 'RB RETURN CODES', 1),
 ('R21', 'Invalid Company Identification', 'RB RETURN CODES', 1),
 ('R22', 'Invalid Individual ID Number', 'RB RETURN CODES', 1),
 ('R23', 'Credit Entry Refused by Receiver', 'RB RETURN CODES', 1),
 ('R24', 'Duplicate Entry', 'RB RETURN CODES', 1),
 ('R29', 'Corporate Customer Advises Not Authorized', 'RB RETURN CODES', 1),
 ('R13', 'RB Not Qualified to Participate', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R18', 'Improper Effective Entry Date', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R19', 'Amount Field Error', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R25', 'Addenda Error', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R26', 'Mandatory Field Error', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R27', 'Trace Number Error', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R28', 'Routing Number Check Digit Error', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R30', 'RB Not Participant in Check Truncation Program', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R32', 'RB Non-Settlement', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R34', 'Return of Improper Debit Entry', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R35', 'Return of Improper Credit Entry', 'BEFTN OPERATOR RETURN CODES', 1),
 ('R61', 'Misrouted Return', 'OB AUTOMATED DISHONOURED RETURN ENTRIES', 1),
 ('R67', 'Duplicate Return', 'OB AUTOMATED DISHONOURED RETURN ENTRIES', 1),
 ('R68', 'Untimely Return', 'OB AUTOMATED DISHONOURED RETURN ENTRIES', 1),
 ('R69', 'Field Errors', 'OB AUTOMATED DISHONOURED RETURN ENTRIES', 1),
 ('R70', 'Permissible Return Entry Not Accepted or Return Not Requested by OB', 'OB AUTOMATED DISHONOURED RETURN ENTRIES', 1),
 ('R71', 'Misrouted Dishonored Return', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1),
 ('R72', 'Untimely Dishonored Return', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1),
 ('R73', 'Timely Original Return', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1),
 ('R74', 'Corrected Return', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1),
 ('R75', 'Original Return Not a Duplicate', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1),
 ('R76', 'No Errors Found', 'RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES', 1);
INSERT INTO ChangeCode (Code, Message, "Group", IsActive) VALUES
 ('C01', 'Incorrect Account Number', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C02', 'Incorrect Routing Number', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C03', 'Incorrect Routing Number and Account Number', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C05', 'Incorrect Transaction Code', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C06', 'Incorrect Account Number and Transaction Code', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C07', 'Incorrect Routing Number, Account Number and Transaction Code', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C09', 'Incorrect Individual ID', 'NOTIFICATION OF CHANGE CODES', 1),
 ('C61', 'Misrouted NOC', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C62', 'Incorrect Trace Number', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C63', 'Incorrect Company ID', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C64', 'Incorrect Individual ID', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C65', 'Incorrectly Formatted Corrected Data', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C66', 'Incorrect Discretionary Data', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C67', 'Routing Number Not From Original Entry', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C68', 'Account Number Not From Original Entry', 'REFUSED NOTIFICATION OF CHANGE CODES', 1),
 ('C69', 'Incorrect Transaction Code', 'REFUSED NOTIFICATION OF CHANGE CODES', 1);
-- PasswordPolicy = min length;history count;validity days;required classes (L,U,N);max login attempts. Cut-off times are HH:mm
INSERT INTO EFTSetting (Name, Value) VALUES
 ('PasswordPolicy', '6;2;45;N;5'),
 ('Stop', '0'),
 ('Message', ''),
 ('EnableNotice', '0'),
 ('Notice', ''),
 ('FtpIP', '127.0.0.1:2121'),
 ('FtpUserName', 'eft'),
 ('FtpPassword', 'eft'),
 ('FtpOutEntry', '/out/'),
 ('FtpOutReturn', '/outret/'),
 ('PathOut', 'Files\Out\'),
 ('PathOutReturn', 'Files\OutReturn\'),
 ('PathComplete', 'Complete\'),
 ('IsFridayOpen', 'false'),
 ('IsSaturdayOpen', 'false'),
 ('IsBranchUserMakeOpen', 'true'),
 ('BranchOutMakeEndTime', '23:59'),
 ('BranchOutRetTime', '23:59'),
 ('AdvicePrefix', 'ADV'),
 ('SignatureCardUrlFormat', 'http://localhost/sig/{0}.jpg');
-- GlAccountType: 1 outward credit, 2 inward debit, 4 DDI, 5 inward credit; CurrencyCode 0 BDT, 1 USD; the numbers are
-- internal accounts of the core-banking stand-in (stubs/CbsServer/accounts.txt)
INSERT INTO GlAccount (RoutingNumber, GlAccountType, CurrencyCode, GlAccountNumber, CompanyId) VALUES
 ('999260001', 1, 0, 'BDT1400100010000', 'TBLHO'),
 ('999260001', 2, 0, 'BDT1400200010000', 'TBLHO'),
 ('999260001', 4, 0, 'BDT1400400010000', 'TBLHO'),
 ('999260001', 5, 0, 'BDT1400500010000', 'TBLHO'),
 ('999260001', 1, 1, 'USD1400100010000', 'TBLHO'),
 ('999260014', 1, 0, 'BDT1400100010000', 'TBLMTJ'),
 ('999260014', 2, 0, 'BDT1400200010000', 'TBLMTJ'),
 ('999260014', 4, 0, 'BDT1400400010000', 'TBLMTJ'),
 ('999260014', 5, 0, 'BDT1400500010000', 'TBLMTJ');
INSERT INTO CompanyInfo (CompanyId, CompanyName, CompanyDesc) VALUES
 ('TBLHO', 'Test Bank Ltd', 'Head office payments'),
 ('ACME01', 'Acme Garments Ltd', 'Salary');
INSERT INTO BBCharge (ActivationDate, BBChargeAndVat, BachCharge, VatInPercent) VALUES
 ('2000-01-01 00:00:00', 1.15, 1.0, 15);
INSERT INTO Holiday (DateOff) VALUES
 ('2026-12-16 00:00:00');
COMMIT;
