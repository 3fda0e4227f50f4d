namespace EFT_Proj.Utilities
{
    // EdrIn.Status
    public enum EFTInStatus
    {
        Default = -1, // filler for "no optional status": no row has it
        NewItem = 0, // Xml2DB writes 0; CheckItemProcess acts on 0
        New = NewItem,
        InwardMakerReturned = 14, // CheckItemProcessFinal acts on 14, CheckItemFinal lists InwardMakerReturned
        NOCSentToChecker = InwardMakerReturned, // CheckItemProcessFinal140 acts on the pair CheckItemFinal140 lists
        InwardMakerRejected = InwardMakerReturned, // counted as "returned" by the maker bulk pages
        OBReturnReprocessedInOB = InwardMakerReturned, // accept logs "marker returned item marked as new", as CheckItemFinal170 does
        BatchResponseAccepted = 15,
        InwardNoCReady = 16,
        Checker_NoC_Generated = InwardNoCReady, // NoCProcess writes it, NOC.aspx lists InwardNoCReady
        InwardCheckerAccepted = 20,
        Honored = InwardCheckerAccepted, // guard "already Accepted", as in CheckItemProcessFinal170
        InwardCheckerReturnedFinal = 25,
        ReadyForReturn = InwardCheckerReturnedFinal, // guard "already marked as Return"
        RejectedFromV = InwardCheckerReturnedFinal, // counted as returned by the checker bulk pages
        InwardConfirmationReturned = InwardCheckerReturnedFinal,
        Checker_Return_Not_Originated = 26,
        ReturnXmlFileGenerated = 27, // XMLBuilderReturn writes 27
        Checker_Return_Generated = ReturnXmlFileGenerated, // ReturnItemFinal builds the XML when a new return has ReturnXmlFileGenerated
        ReturnXmlFileSent = 28,
        InwardMakerAccepted = 51, // Download170 writes 51; the 170 checker list shows InwardMakerAccepted, its item page acts on EFTInwardProcessedInCBS
        EFTInwardProcessedInCBS = InwardMakerAccepted,
        WaitingForChecker = InwardMakerAccepted, // see NOCSentToChecker
    }

    // EdrIn/EdrOut.ItemType
    public enum ItemType
    {
        Out = 0,
        IR = 1, // Xml2DB.ParseInwardReturn(.., 1)
        In = 10,
        IN = In,
        OR = 11,
        ORC = OR, // RepairIn: "Not Outward Return Type"
        IDR = 12,
        OCDR = 13, // follows In/OR/IDR as EdrOut 0/1/2(OUTDIS)/3(contested)
        INOC = 30,
        ONOC = 31,
        IRNOC = 32,
    }

    // BatchOut.Status
    public enum BatchOutStatus
    {
        MakerNew = 10,
        MakerRemake = 11,
        Remake = MakerRemake, // Repair.aspx: "11 // Remake"
        CheckerReady = 20,
        CheckerReadyOneToMany = 21, // = Status.OutwardProcessingQueue, the one-to-many upload status
        ReadyToSend = 30,
        Sent = ReadyToSend, // a status-30 batch with a file name is sent (CreateOutwardXmlAll, ParseAckAll)
        OpenedForActions = ReadyToSend, // DDI debit batches go to XML export, then ProcssPendingDDI after the ACK
        Finalized = 31,
        Final = Finalized,
        ReadyForTransaction = Finalized, // DDI debit batches after the ACK (DDI honoured report passes 31)
    }

    // EdrOut.Status (values <= 100)
    public enum EDROutStatus
    {
        Unprocessed = 0, // inward returns are written with 0
        IRNew = Unprocessed, // CheckIRItem lists IRNew, CheckIRItemProcess wants Unprocessed
        MakerNew = 1,
        Finalized = 2, // remake edit: OutwardRemake writes 2, OutwardRemake170 Finalized
        MakerRemake = 3,
        Remake = MakerRemake,
        IRDoshonored = 4,
        ATTEMTPED_OUTWARD_DISHONOR = 5,
        CbsError = (int)EdrEntryStatus.CoreError,
        MakerPosted = 22, // OutwardChecker170: 22 = "already sent to CBS"
    }

    // EdrOut.Status, 170 checker CBS posting
    public enum EdrEntryStatus
    {
        CoreError = 21,
        CheckerFullyApproved = 22, // OutwardChecker170: 22 = "already sent to CBS"
    }

    public enum EdrStatus
    {
        ReadyForExport = (int)EdrEntryStatus.CheckerFullyApproved, // state of items in a ReadyToSend batch
    }

    // DDIOut.Status (values > 100)
    public enum DDIOutStatus
    {
        MakerNew = 101,
        MakerRemake = 102,
        CheckerRemake = MakerRemake, // DDI171 marks MakerRemake, FinalizeCheckerBatchDDI170 tests CheckerRemake
        Out_Process = 104,
    }

    // DDIBatchOut.Status
    public enum DDIBatchOutStatus
    {
        MakerNew = 101,
        MakerRemake = 102,
        CheckerReady = 103, // DDI170: "Sent to Checker for authorization"
        Batchprocessed = CheckerReady, // CloseOutwardBatchDDI170: "status 103 (processed)"
        ReadyForTransaction = 104, // Report.aspx passes 104 to the mandate-setup report
    }

    public enum OutwordBatchStatus
    {
        Outward_CBS_Process = (int)DDIBatchOutStatus.CheckerReady, // DDI Excel batch goes to the DDI checker
    }

    // ActionLog.Type
    public enum ActionType
    {
        Outward_XML = 3, // ShowLog batch types 20, 21, 3; Outward_XML details hold "ID: <batch>"
        Inward_Make = 10,
        Inward_Check = 11,
        Outward_Make = 20,
        Outward_Check = 21,
        Outward_DDIMake = 22,
        Outward_DDICheck = 23,
        Outward_Return = 30,
        Inward_Print = 31, // LogRepository.GetLogOfInwardPrint reads 31
        User_Login = 40,
        User_Logout = 42,
        Repair_Outward = 50,
        Repair_Inward = 51, // ItemDetails reads inward branch changes as type 51
        Inward_Parsing_Error = 101, // Xml2DB writes 100 itself; About170 shows 100/101
    }

    public enum LogTypes
    {
        ItemReIssue = 1, // About.aspx mirrors About170's literals
        ItemDraft = 2,
        ItemRepair = 41,
        XmlRejected = 100,
        XmlParsingError = 101,
    }

    public enum Logs
    {
        UpdateUser = 41, // UserRepository writes user changes as type 41
    }

    public enum ItemStatusOut
    {
        WaitForBpcLiteGeneration = (int)BatchOutStatus.ReadyToSend, // About170 passes 30
    }

    public enum OutType
    {
        NotBatched = (int)BatchOutStatus.ReadyToSend, // About170 passes 30
    }

    public enum BatchStatus
    {
        Created = (int)BatchOutStatus.MakerNew,
    }

    public enum ItemStatusUser
    {
        Created = (int)EDROutStatus.MakerNew,
    }

    public enum OutwardStatus
    {
        Waiting_For_Make_Approval = (int)BatchOutStatus.CheckerReady, // OutwardEftExcel140: batchStatus = 20
    }

    // EdrOutExcel.Status
    public enum OutwardCreditStatus
    {
        WaitingForCreate = 11, // OutwardEftExcel140 writes 11
    }

    public enum Status
    {
        OutExcelWaiting = (int)OutwardCreditStatus.WaitingForCreate,
        OutwardProcessingQueue = (int)BatchOutStatus.CheckerReadyOneToMany,
    }

    // BatchOut/DDIBatchOut.OrigStatusCode: the parallel sites write 1
    public enum OriginatorStatusCode
    {
        SameDayProcessing = (int)Constants.Originator_Status_Codes.Bank,
    }

    public enum O_STATUS_CODE
    {
        OriginatingDepositoryFinancialInstitution = (int)Constants.Originator_Status_Codes.Bank,
    }

    public enum BatchInfoOrigStatusCodes
    {
        Reserved = (int)Constants.Originator_Status_Codes.Bank,
    }

    public enum Account_Type
    {
        Saving = (int)Constants.Originator_Status_Codes.Bank,
    }

    public enum ServiceClassCodes
    {
        Debits = (int)Constants.Service_Class_Codes.Debit,
    }

    public enum OutwardInsertionType
    {
        OneToMany = 1,
        ManyToMany = 2,
    }

    // DDIBatchOut.Frequency
    public enum DDITransactionFrequency
    {
        Report = 0,
        Weekly = 1,
        Fortnightly = 2,
        Motnthly = 3,
        HalfYearly = 4,
        Yearly = 5,
    }

    // GlAccount.GlAccountType: tnxType of CommonUtils.GetGlAccount170
    public enum GLAccTxnType
    {
        OutwardCredit = 1, // outward credit posting passes 1
        InwardDebit = 2, // inward pages pass AmountDr > 0 ? 5 : 2
        OutwardDebit = 4, // ProcssPendingDDI passes 4
        InwardCredit = 5,
    }

    public enum GLType
    {
        GenericCredit = (int)GLAccTxnType.InwardDebit,
        HonorCredit = (int)GLAccTxnType.InwardCredit,
    }

    public enum EntryCode
    {
        InwardDebit = (int)GLAccTxnType.InwardDebit,
        InwardCredit = (int)GLAccTxnType.InwardCredit,
    }

    public enum BranchType
    {
        Inward = (int)GLAccTxnType.OutwardCredit, // used for the outward credit posting (sender -> GL)
    }

    // EdrIn.Status, as used by the NoCProcess140/170 guards
    public enum PosStatus
    {
        New = (int)EFTInStatus.NewItem,
        PaidAdmin = (int)EFTInStatus.InwardMakerAccepted, // role 0 (maker): "already Accepted"
        PaidLocal = (int)EFTInStatus.InwardCheckerAccepted, // role 1 (checker)
    }

    // Session SecStatus holds ErrorCode.PasswordChangeRequired (3) or PasswordChangeSuggested (4)
    public enum SecurityStatus
    {
        Expired = 3,
        Locked = 4,
    }

    // UserEFT.ActivityStatus
    public enum UserStatus
    {
        Active = 0, // login requires 0
        ActiveUser = Active,
        Inactive = 1,
        PendingActiveInsert = 10, // UserRepository writes 10, 11, 20, 21; >= PendingActiveInsert is pending
        NewUserPending = PendingActiveInsert, // also a reset request (ResetPasswordRequest writes 10): approval sets a new password
        PendingInactiveInsert = 11,
        ResetUserPending = PendingInactiveInsert, // UserApprove lists these four names, so together they cover 10, 11, 20, 21
        PendingActiveUpdate = 20,
        UpdatedAciveAllPending = PendingActiveUpdate, // approved as Active
        PendingInactiveUpdate = 21,
        UpdatedPending = PendingInactiveUpdate,
    }

    // BatchOut.Secc holds the name
    public enum EftSecCode
    {
        CIE = 0,
        CCD = 1,
        CTX = 2,
        PPD = 3,
        ADV = 4, // the create pages drop the 5th and 6th values
        TRX = 5,
    }

    public enum TransactionType
    {
        Debit = 1, // GetTransactionCodesByApplicationTypeNDrCr: 1 = debit, 0 = any
        Credit = 2,
    }

    public enum SettlementReportType
    {
        Items = 0, // default: SettlementReportBranch skips the returns
        Payments = Items, // Items reports read only items
        OutwardCredit = Items,
        Returns = 1,
        All = 2,
    }

    // EFTMail.MailType (byte)
    public enum MailingType
    {
        SenderOutCredit = 1,
        SenderOutDebit = 2,
        SenderInCredit = 3,
        SenderInRetCredit = 4,
        SenderInRetDebit = 5,
        ReceiverOutCredit = 6,
        ReceiverOutDebit = 7,
        ReceiverInRetDebit = 8,
        EFTUserCreate = 9,
        EFTUserUpdate = 10,
        EFTUserPasswordReset = 11,
        EFTUserUnlock = 12,
        ApprovedUserCreation = EFTUserCreate, // UserApprove: the password "goes through CREATE USER"
        ApprovedUserModification = EFTUserUpdate,
    }

    public enum Currency
    {
        BDT = 0, // non-AD branches get only value 0
        USD = 1,
        GBP = 2,
        EUR = 3,
        JPY = 4,
        CAD = 5,
    }

    public enum CurrencyBACH1
    {
        BDT = (int)Currency.BDT, // About.aspx shows only BDT under BACH1
    }

    // EdrOutExcel.AdviceNo
    public enum InwardAddenda
    {
        PaymentRelatedInfo = 1, // the other Excel pages write AdviceNo = 1
    }
}
