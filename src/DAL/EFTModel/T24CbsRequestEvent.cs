/*
 * Logs one request: its id and date, a byte RequestType, the TraceId it concerns, whether it
 * succeeded (IsSucessful), and its Args as a string.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class T24CbsRequestEvent
    {
        public long RequestId { get; set; }
        public System.DateTime RequestDate { get; set; }
        public byte RequestType { get; set; }
        public string TraceId { get; set; }
        public bool IsSucessful { get; set; }
        public string Args { get; set; }
    }
}
