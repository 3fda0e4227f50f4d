/*
 * Shapes settlement item data. ItemEntity is a single item row, and the other three classes hold
 * Cr/Dr counts and amounts per bank or per code. Those aggregate classes keep raw nullable values
 * in public Temp fields and expose read-only getters that turn null into zero, so a row with
 * missing data still sums. ItemEntityBankwiseBB also negates two amounts and derives NetAmount
 * from all four.
 */
using System;

using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.DAL.Entities
{
    /// <summary>
    /// One item with its trace number, settlement date, Debit and Credit as doubles, routing,
    /// account, company and operating-branch data, and int Currency and Session codes.
    /// </summary>
    public class ItemEntity
    {
        public long ID { get; set; }
        public string TraceNumber { get; set; }
        public int ItemTypeInt { get; set; }

        /// <summary>
        /// Casts ItemTypeInt to the ItemType enum and returns the member name; a value with no
        /// matching member prints as the number itself.
        /// </summary>
        public string ItemTypeString { get { return ((ItemType)ItemTypeInt).ToString(); } }

        public DateTime SettlementDate { get; set; }
        public double Debit { get; set; }
        public double Credit { get; set; }
        public string FROM { get; set; }
        public string ToRoutingNo { get; set; }
        public string Branch { get; set; }
        public int TransactionCode { get; set; }
        public string SECC { get; set; }
        public string Account { get; set; }
        public string CompanyName { get; set; }
        public string CompanyId { get; set; }

        public string BankName { get; set; }

        public long OperBranchId { get; set; }
        public string OperBranchName { get; set; }
        public int Currency { get; set; }
        public int Session { get; set; }

    }
   
    /// <summary>
    /// Settlement sums keyed by NameStr and Code, with ZoneCode, ZoneName and Details alongside.
    /// </summary>
    public class ItemEntityBankwiseBB
{
    public string NameStr { get; set; }
    public string Code { get; set; }

    public long ZoneCode { get; set; }
    public string ZoneName { get; set; }

    public string Details { get; set; }

    /// <summary>
    /// Each count getter returns its Temp field, or 0 when that field is null.
    /// </summary>
    public int OriginCrItem { get { return OriginCrItemTemp ?? 0; } }
    /// <summary>
    /// returns as negative amount. so, for positive value, multiply by (-1)
    /// </summary>
    public double OriginCrAmount { get { return OriginCrAmountTemp.HasValue ? -1 * OriginCrAmountTemp.Value : 0; } }
    public int OriginDrItem { get { return OriginDrItemTemp ?? 0; } }
    public double OriginDrAmount { get { return OriginDrAmountTemp ?? 0; } }
    public int RecptCrItem { get { return RecptCrItemTemp ?? 0; } }
    public double RecptCrAmount { get { return RecptCrAmountTemp ?? 0; } }
    public int RecptDrItem { get { return RecptDrItemTemp ?? 0; } }
    /// <summary>
    /// Like OriginCrAmount, RecptDrAmount is negated, while OriginDrAmount and RecptCrAmount keep
    /// their stored sign.
    /// </summary>
    public double RecptDrAmount { get { return RecptDrAmountTemp.HasValue ? -1 * RecptDrAmountTemp.Value : 0; } }

    /// <summary>
    /// Sums the four signed amounts: Temp values of OriginCr 100, OriginDr 40, RecptCr 70 and
    /// RecptDr 20 give -100 + 40 + 70 - 20 = -10, and a null amount counts as 0.
    /// </summary>
    public double NetAmount { get { return OriginCrAmount + OriginDrAmount + RecptCrAmount + RecptDrAmount; } }

    

        /// <summary>
        /// Raw nullable values behind the read-only getters; code that fills a row must set these
        /// fields, since the properties have no setters.
        /// </summary>
        public int? OriginCrItemTemp;
        public double? OriginCrAmountTemp;
        public int? OriginDrItemTemp;
        public double? OriginDrAmountTemp;
        public int? RecptCrItemTemp;
        public double? RecptCrAmountTemp;
        public int? RecptDrItemTemp;
        public double? RecptDrAmountTemp;
    }

    /// <summary>
    /// Per-bank Dr and Cr counts and totals, with the same again for Ret, keyed by the
    /// routing-style Name.
    /// </summary>
    public class ItemEntityBankwise
    {
        public string NameStr { 
            
            // Looks up the name on every read from the application-wide bank list through
            // DALUtilities, passing subStringOurs(3) of Name; it depends on HttpContext.Current,
            // so reading it outside a web request throws.
            get 
            {
                return DALUtilities.GetBankNameFromAppBankList(System.Web.HttpContext.Current.Application, this.Name.subStringOurs(3));
            } 
        }
        /// <summary>
        /// This is routing of bank. Except first 3 char all other is 0
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Each count and total returns its Temp field, or 0 when null, with no sign change, unlike
        /// ItemEntityBankwiseBB.
        /// </summary>
        public int CountDr { get { return CountDrTemp ?? 0; } }

        public double TotalDr { get { return TotalDrTemp ?? 0; } }

        public int CountCr { get { return CountCrTemp ?? 0; } }

        public double TotalCr { get { return TotalCrTemp ?? 0; } }

        public int CountDrRet { get { return CountDrRetTemp ?? 0; } }

        public double TotalDrRet { get { return TotalDrRetTemp ?? 0; } }

        public int CountCrRet { get { return CountCrRetTemp ?? 0; } }

        public double TotalCrRet { get { return TotalCrRetTemp ?? 0; } }

        public int? CountDrTemp;
        public double? TotalDrTemp;
        public int? CountCrTemp;
        public double? TotalCrTemp;

        public int? CountDrRetTemp;
        public double? TotalDrRetTemp;
        public int? CountCrRetTemp;
        public double? TotalCrRetTemp;

    }

    /// <summary>
    /// Same counts and totals as ItemEntityBankwise, but NameStr is a settable property instead of
    /// an HttpContext lookup, so it works outside a web request; GlAcc is carried alongside.
    /// </summary>
    public class ItemEntityBankwiseWithGlAcc
    {
        public string NameStr { get; set; }

        public string GlAcc { get; set; }

        /// <summary>
        /// This is routing of bank. Except first 3 char all other is 0
        /// </summary>
        public string Name { get; set; }

        public int CountDr { get { return CountDrTemp ?? 0; } }

        public double TotalDr { get { return TotalDrTemp ?? 0; } }

        public int CountCr { get { return CountCrTemp ?? 0; } }

        public double TotalCr { get { return TotalCrTemp ?? 0; } }

        public int CountDrRet { get { return CountDrRetTemp ?? 0; } }

        public double TotalDrRet { get { return TotalDrRetTemp ?? 0; } }

        public int CountCrRet { get { return CountCrRetTemp ?? 0; } }

        public double TotalCrRet { get { return TotalCrRetTemp ?? 0; } }

        public int? CountDrTemp;
        public double? TotalDrTemp;
        public int? CountCrTemp;
        public double? TotalCrTemp;

        public int? CountDrRetTemp;
        public double? TotalDrRetTemp;
        public int? CountCrRetTemp;
        public double? TotalCrRetTemp;

    }
}
