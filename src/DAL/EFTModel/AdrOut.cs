/*
 * Addenda record for one outward entry: edr_out_idFK holds its key and EdrOut is the linked
 * object. Its columns match AdrIn one for one, except the key names and addenda_outformation,
 * which takes the place of addenda_information.
 */
using System;

namespace EFT_Proj.DAL.EFTModel
{
    public class AdrOut
    {
        public long adr_out_id { get; set; }
        public long edr_out_idFK { get; set; }
        public string return_reason { get; set; }
        public string dishonoured_return_reason { get; set; }
        /// <summary>
        /// As in AdrIn, the trace, bank and date fields are nullable and stay null when an addenda
        /// fills only the return, dishonour or change fields.
        /// </summary>
        public Nullable<int> original_trace_number { get; set; }
        public Nullable<int> original_receiving_bank { get; set; }
        public Nullable<System.DateTime> date_of_death { get; set; }
        public string addenda_outformation { get; set; }
        public Nullable<int> trace_number { get; set; }
        public Nullable<int> return_trace_number { get; set; }
        public Nullable<System.DateTime> return_settlement_date { get; set; }
        public Nullable<System.DateTime> original_return_date { get; set; }
        public Nullable<System.DateTime> original_settlement_date { get; set; }
        public string contested_dishonoured_rrc { get; set; }
        public Nullable<int> dishonoured_rtn { get; set; }
        public Nullable<int> dishonoured_rsd { get; set; }
        public string dishonoured_rrc { get; set; }
        public string change_code { get; set; }
        public Nullable<int> original_entry_tn { get; set; }
        public string corrected_data { get; set; }
        public string refused_cor_code { get; set; }
        public Nullable<int> cor_trace_seq_num { get; set; }
    
        public virtual EdrOut EdrOut { get; set; }
    }
}
