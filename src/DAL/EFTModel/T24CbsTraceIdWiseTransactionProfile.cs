/*
 * Tracks, per TraceId, the transaction numbers for the Ft, authorization, outward collection and
 * CC steps, along with a byte Status, the last error code and message, and when the row was
 * inserted and last processed.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class T24CbsTraceIdWiseTransactionProfile
    {
        public string TraceId { get; set; }
        public string CbsFtTxNo { get; set; }
        public string CbsAuthorizationTxNo { get; set; }
        public string CbsOutwardCollectionTxNo { get; set; }
        public string CbsOutwardCollectionAuthorizationTxNo { get; set; }
        public string CbsOutwardCCNo { get; set; }
        public byte Status { get; set; }
        public string LastErrorCode { get; set; }
        public string LastErrorMessage { get; set; }
        public System.DateTime InsertDate { get; set; }
        public System.DateTime LastProcessDate { get; set; }
    }
}
