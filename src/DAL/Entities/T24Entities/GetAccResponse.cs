namespace EFT_Proj.DAL.Entities.T24Entities
{
    /// <summary>
    /// Result of getACC from Cbs
    /// </summary>
    public class GetAccResponse:ResponseBase
    {
       

        /// <summary>
        /// Account number
        /// </summary>
        public string AccNo {get; set;}


        /// <summary>
        /// Account balance in this acc no
        /// </summary>
        public string Balance { get; set; }


        /// <summary>
        /// Account Status 
        /// </summary>
        public string Status { get; set; }


        /// <summary>
        /// Account name in CBS
        /// </summary>
        public string Name { get; set; }


        /// <summary>
        /// Account's currency in Cbs.
        /// </summary>
        public string Currency { get; set; }                       

       
        /// <summary>
        /// Gets or sets the customer address.
        /// </summary>
        /// <value>
        /// The customer address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the customer’s mobile number.
        /// </summary>
        /// <value>
        /// The customer’s mobile number.
        /// </value>
        public string MobileNo { get; set; }

        /// <summary>
        /// Gets or sets the customer’s email.
        /// </summary>
        /// <value>
        /// The customer’s email.
        /// </value>
        public string Email { get; set; }
      
    }
}
