namespace EFT_Proj.DAL.Entities.T24Entities
{
    /// <summary>
    /// Base class for T24 Responses
    /// </summary>
    public class ResponseBase
    {
        /// <summary>
        /// Gets or sets a value indicating whether success.
        /// </summary>
        /// <value>
        /// <c>true</c> if success; otherwise, <c>false</c>.
        /// </value>
        public bool Success { get; set; }
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public string ErrorCode { get; set; }
        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string ErrorMessage { get; set; }
       
    }
}
