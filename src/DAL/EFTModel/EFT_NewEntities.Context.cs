/*
 * Entity Framework 6 context that exposes one DbSet for each mapped table or view, reserves trace
 * sequence numbers with one raw SQL update, and wraps stored database functions as typed calls.
 * Every function wrapper takes the same path. It turns each nullable argument into a named
 * ObjectParameter, then passes them to ObjectContext.ExecuteFunction under the import name, which
 * maps the returned rows onto a *_Result class. The sets, the raw SQL and the function calls all
 * share the context's connection and change tracker. Like any DbContext, an instance must not be
 * used from several threads at once.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.Entity.Core.Objects;
    using System.Linq;
    
    public partial class EFT_NewEntities : DbContext
    {
        /// <summary>
        /// The "name=" form makes EF look up a connection string with this name in the application
        /// config, and it throws if that entry is missing instead of treating the text as a
        /// database name. No connection is opened here; it opens on the first query.
        /// </summary>
        public EFT_NewEntities()
            : base("name=EFT_NewEntities")
        {
        }
    
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // The model is defined by the embedded EFTModel.csdl/.ssdl/.msl, so building it from
            // code is refused; this throws if the context is ever used in Code First mode, such as
            // with a connection string lacking model metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// Each set maps to a table or view in EFTModel.csdl; renaming a property here without the
        /// model breaks the mapping at runtime.
        /// </summary>
        public virtual DbSet<AdrIn> AdrIns { get; set; }
        /// <summary>
        /// The sets are virtual, so a derived context or a mocking library can replace them. The
        /// DbContext constructor assigns every set that has a public setter, so none is null after
        /// construction.
        /// </summary>
        public virtual DbSet<AdrOut> AdrOuts { get; set; }
        public virtual DbSet<ChangeCode> ChangeCodes { get; set; }
        public virtual DbSet<EFTSetting> EFTSettings { get; set; }
        public virtual DbSet<PageE> PageEs { get; set; }
        public virtual DbSet<PagesInRole> PagesInRoles { get; set; }
        public virtual DbSet<ReturnReason> ReturnReasons { get; set; }
        public virtual DbSet<Sequence> Sequences { get; set; }
        public virtual DbSet<TransactionCategory> TransactionCategories { get; set; }
        public virtual DbSet<TransactionCode> TransactionCodes { get; set; }
        public virtual DbSet<BatchIn> BatchIns { get; set; }
        public virtual DbSet<BatchOut> BatchOuts { get; set; }
        public virtual DbSet<XmlProblem> XmlProblems { get; set; }
        public virtual DbSet<Customer> Customers { get; set; }
        public virtual DbSet<Bank> Banks { get; set; }
        public virtual DbSet<OtherBranch> OtherBranches { get; set; }
        public virtual DbSet<Role> Roles { get; set; }
        public virtual DbSet<ActionLog> ActionLogs { get; set; }
        public virtual DbSet<Zone> Zones { get; set; }
        /// <summary>
        /// These two keep the entity names unchanged as property names, unlike the pluralised sets
        /// around them, so LINQ code must use exactly these names.
        /// </summary>
        public virtual DbSet<br_rel_message> br_rel_message { get; set; }
        public virtual DbSet<branch_message> branch_message { get; set; }
        public virtual DbSet<Account> Accounts { get; set; }
        public virtual DbSet<Holiday> Holidays { get; set; }
        public virtual DbSet<testzone> testzones { get; set; }
        public virtual DbSet<BBCharge> BBCharges { get; set; }
        public virtual DbSet<Branch> Branches { get; set; }
        public virtual DbSet<EdrIn> EdrIns { get; set; }
        public virtual DbSet<EdrOut> EdrOuts { get; set; }
        public virtual DbSet<EdrBatchIn> EdrBatchIns { get; set; }
        public virtual DbSet<UserLimit> UserLimits { get; set; }
        public virtual DbSet<CbsProxySetting> CbsProxySettings { get; set; }
        public virtual DbSet<GlAccount> GlAccounts { get; set; }
        public virtual DbSet<T24CbsRequestEvent> T24CbsRequestEvent { get; set; }
        public virtual DbSet<T24CbsTraceIdWiseTransactionProfile> T24CbsTraceIdWiseTransactionProfile { get; set; }
        public virtual DbSet<CompanyInfo> CompanyInfoes { get; set; }
        public virtual DbSet<EdrBatchOut> EdrBatchOuts { get; set; }
        public virtual DbSet<DDIBatchOut> DDIBatchOuts { get; set; }
        public virtual DbSet<EdrInCBSInfo> EdrInCBSInfoes { get; set; }
        public virtual DbSet<EdrBatchInWithCBSInfo> EdrBatchInWithCBSInfoes { get; set; }
        public virtual DbSet<DDIOut> DDIOuts { get; set; }
        public virtual DbSet<EdrOutExtraData> EdrOutExtraDatas { get; set; }
        public virtual DbSet<DDIBatchOutView> DDIBatchOutViews { get; set; }
        public virtual DbSet<DDIMandateView> DDIMandateViews { get; set; }
        public virtual DbSet<EFTMail> EFTMails { get; set; }
        public virtual DbSet<ClAspUserProfile> ClAspUserProfiles { get; set; }
        public virtual DbSet<UserEFT> UserEFTs { get; set; }
        public virtual DbSet<EFTUserDetail> EFTUserDetails { get; set; }
    
        /// <summary>
        /// Reserves count numbers (1 when null) of the Sequence row named seqname in one UPDATE and
        /// puts the first number of the block into seqNum.Value; a block that would pass MaxValue
        /// restarts at 1. SQLite has no output parameters, so this runs SQL instead of a function
        /// import. A missing row throws, so the result is always 1, the rows updated.
        /// </summary>
        public virtual int GetTraceSequence(string seqname, Nullable<long> count, ObjectParameter seqNum)
        {
            // Worked example with Value 10, MaxValue 100 and count 5: 15 does not exceed 100, so
            // Value becomes 15 and the query returns 15 - 5 + 1 = 11, and the caller owns 11 to
            // 15. With Value 98, 103 exceeds 100, so Value becomes 5 and the result is 1, giving
            // the block 1 to 5. Because reading and advancing happen in one statement, two callers
            // cannot be handed the same block.
            seqNum.Value = this.Database.SqlQuery<long>(
                "UPDATE Sequence SET Value = CASE WHEN Value + @p1 > MaxValue THEN @p1 ELSE Value + @p1 END WHERE Name = @p0 RETURNING Value - @p1 + 1",
                seqname, count ?? 1).Single();
            return 1;
        }
    
        /// <summary>
        /// Each nullable argument becomes an ObjectParameter. When the argument has a value the
        /// parameter carries it. When it does not, the parameter is built from its CLR type alone,
        /// so the function receives a typed database null instead of a parameter whose type cannot
        /// be inferred. The string given to each ObjectParameter must match the function import's
        /// parameter name in the model, or the call fails at runtime.
        /// </summary>
        public virtual ObjectResult<GetDatewiseBachCharge_Result> GetDatewiseBachCharge(string ownbank, Nullable<int> type, Nullable<long> branchid, Nullable<System.DateTime> settDateFrom, Nullable<System.DateTime> settDateTo)
        {
            // A string is a reference type, so it is tested against null instead of HasValue. A
            // null ownbank goes to the database as a null string parameter.
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var typeParameter = type.HasValue ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(int));
    
            var branchidParameter = branchid.HasValue ?
                new ObjectParameter("branchid", branchid) :
                new ObjectParameter("branchid", typeof(long));
    
            var settDateFromParameter = settDateFrom.HasValue ?
                new ObjectParameter("settDateFrom", settDateFrom) :
                new ObjectParameter("settDateFrom", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            // The function runs when ExecuteFunction is called, and its rows are materialized onto
            // GetDatewiseBachCharge_Result by column name as the ObjectResult is read. An
            // ObjectResult can be enumerated only once, so callers that need the rows twice must
            // copy them, for example with ToList.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetDatewiseBachCharge_Result>("GetDatewiseBachCharge", ownbankParameter, typeParameter, branchidParameter, settDateFromParameter, settDateToParameter);
        }
    
        /// <summary>
        /// Takes the same five parameters, in the same order and with the same names, as
        /// GetDatewiseBachCharge, but calls the GetItemwiseBachCharge import and returns its
        /// per-item row shape.
        /// </summary>
        public virtual ObjectResult<GetItemwiseBachCharge_Result> GetItemwiseBachCharge(string ownbank, Nullable<int> type, Nullable<long> branchid, Nullable<System.DateTime> settDateFrom, Nullable<System.DateTime> settDateTo)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var typeParameter = type.HasValue ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(int));
    
            // branchid is a long here, so a null is sent as a typed long null.
            var branchidParameter = branchid.HasValue ?
                new ObjectParameter("branchid", branchid) :
                new ObjectParameter("branchid", typeof(long));
    
            var settDateFromParameter = settDateFrom.HasValue ?
                new ObjectParameter("settDateFrom", settDateFrom) :
                new ObjectParameter("settDateFrom", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetItemwiseBachCharge_Result>("GetItemwiseBachCharge", ownbankParameter, typeParameter, branchidParameter, settDateFromParameter, settDateToParameter);
        }
    
        /// <summary>
        /// Unlike the date-wise and item-wise charge calls, this one takes no branch argument,
        /// because the branch appears as a column of each result row instead.
        /// </summary>
        public virtual ObjectResult<GetBranchwiseBachCharge_Result> GetBranchwiseBachCharge(string ownbank, Nullable<int> type, Nullable<System.DateTime> settDateFrom, Nullable<System.DateTime> settDateTo)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var typeParameter = type.HasValue ?
                new ObjectParameter("type", type) :
                new ObjectParameter("type", typeof(int));
    
            var settDateFromParameter = settDateFrom.HasValue ?
                new ObjectParameter("settDateFrom", settDateFrom) :
                new ObjectParameter("settDateFrom", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            // Four parameters are passed, matching the four that are built above; a parameter
            // added to the import would have to be built and passed here as well.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<GetBranchwiseBachCharge_Result>("GetBranchwiseBachCharge", ownbankParameter, typeParameter, settDateFromParameter, settDateToParameter);
        }
    
        /// <summary>
        /// Settlement over a date range, filtered by the integer currency and session codes. Here
        /// the dates come before currency and session, an order that differs from the charge
        /// functions.
        /// </summary>
        public virtual ObjectResult<DatewiseSettlement_Result> DatewiseSettlement(string ownbank, Nullable<System.DateTime> settDateFrom, Nullable<System.DateTime> settDateTo, Nullable<int> currency, Nullable<int> session)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateFromParameter = settDateFrom.HasValue ?
                new ObjectParameter("settDateFrom", settDateFrom) :
                new ObjectParameter("settDateFrom", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<DatewiseSettlement_Result>("DatewiseSettlement", ownbankParameter, settDateFromParameter, settDateToParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// The range start is named settDate here, not settDateFrom, and that exact name is what
        /// reaches the SettlementBankwise import.
        /// </summary>
        public virtual ObjectResult<SettlementBankwise_Result> SettlementBankwise(string ownbank, Nullable<System.DateTime> settDate, Nullable<System.DateTime> settDateTo, Nullable<int> currency, Nullable<int> session)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementBankwise_Result>("SettlementBankwise", ownbankParameter, settDateParameter, settDateToParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// Takes one settlement date instead of a range; a null date is passed on as a typed
        /// DateTime null, and what it means is left to the database function.
        /// </summary>
        public virtual ObjectResult<SettlementSumOnly_Result> SettlementSumOnly(string ownbank, Nullable<System.DateTime> settDate, Nullable<int> currency, Nullable<int> session)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementSumOnly_Result>("SettlementSumOnly", ownbankParameter, settDateParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// Same as SettlementSumOnly, plus itemtype, which is passed between settDate and currency.
        /// </summary>
        public virtual ObjectResult<SettlementSumOnlyByType_Result> SettlementSumOnlyByType(string ownbank, Nullable<System.DateTime> settDate, Nullable<int> itemtype, Nullable<int> currency, Nullable<int> session)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var itemtypeParameter = itemtype.HasValue ?
                new ObjectParameter("itemtype", itemtype) :
                new ObjectParameter("itemtype", typeof(int));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementSumOnlyByType_Result>("SettlementSumOnlyByType", ownbankParameter, settDateParameter, itemtypeParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// The only settlement call here without ownbank; it filters by date, currency and session
        /// alone.
        /// </summary>
        public virtual ObjectResult<BatchStatusSummary_Result> BatchStatusSummary(Nullable<System.DateTime> settDate, Nullable<int> currency, Nullable<int> session)
        {
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<BatchStatusSummary_Result>("BatchStatusSummary", settDateParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// Range-based like SettlementBankwise, with settDate and settDateTo, but without ownbank.
        /// </summary>
        public virtual ObjectResult<SettlementBranchwise_Result> SettlementBranchwise(Nullable<System.DateTime> settDate, Nullable<System.DateTime> settDateTo, Nullable<int> currency, Nullable<int> session)
        {
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var settDateToParameter = settDateTo.HasValue ?
                new ObjectParameter("settDateTo", settDateTo) :
                new ObjectParameter("settDateTo", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementBranchwise_Result>("SettlementBranchwise", settDateParameter, settDateToParameter, currencyParameter, sessionParameter);
        }
    
        /// <summary>
        /// Calls the SettlementSumOnlyByTypeByBranch import but reuses
        /// SettlementSumOnlyByType_Result, so the import's columns must keep matching that class's
        /// properties.
        /// </summary>
        public virtual ObjectResult<SettlementSumOnlyByType_Result> SettlementSumOnlyByTypeByBranch(string ownbank, Nullable<System.DateTime> settDate, Nullable<int> itemtype, Nullable<int> currency, Nullable<int> session, Nullable<int> branchId)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var itemtypeParameter = itemtype.HasValue ?
                new ObjectParameter("itemtype", itemtype) :
                new ObjectParameter("itemtype", typeof(int));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            // branchId is an int here, whereas the charge functions take a long branchid. Callers
            // holding a long branch ID must convert it, and a null is sent as a typed int null.
            var branchIdParameter = branchId.HasValue ?
                new ObjectParameter("branchId", branchId) :
                new ObjectParameter("branchId", typeof(int));
    
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementSumOnlyByType_Result>("SettlementSumOnlyByTypeByBranch", ownbankParameter, settDateParameter, itemtypeParameter, currencyParameter, sessionParameter, branchIdParameter);
        }
    
        /// <summary>
        /// Branch-filtered form of SettlementSumOnly that returns the same SettlementSumOnly_Result
        /// rows, with branchId passed last.
        /// </summary>
        public virtual ObjectResult<SettlementSumOnly_Result> SettlementSumOnlyByBranch(string ownbank, Nullable<System.DateTime> settDate, Nullable<int> currency, Nullable<int> session, Nullable<int> branchId)
        {
            var ownbankParameter = ownbank != null ?
                new ObjectParameter("ownbank", ownbank) :
                new ObjectParameter("ownbank", typeof(string));
    
            var settDateParameter = settDate.HasValue ?
                new ObjectParameter("settDate", settDate) :
                new ObjectParameter("settDate", typeof(System.DateTime));
    
            var currencyParameter = currency.HasValue ?
                new ObjectParameter("currency", currency) :
                new ObjectParameter("currency", typeof(int));
    
            var sessionParameter = session.HasValue ?
                new ObjectParameter("session", session) :
                new ObjectParameter("session", typeof(int));
    
            var branchIdParameter = branchId.HasValue ?
                new ObjectParameter("branchId", branchId) :
                new ObjectParameter("branchId", typeof(int));
    
            // The import name differs from the result type name; renaming either one in the model
            // means updating this string or the generic argument.
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<SettlementSumOnly_Result>("SettlementSumOnlyByBranch", ownbankParameter, settDateParameter, currencyParameter, sessionParameter, branchIdParameter);
        }
    }
}
