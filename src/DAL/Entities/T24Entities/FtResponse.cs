namespace EFT_Proj.DAL.Entities.T24Entities
{
    /// <summary>
    /// T24 FundsTransfer Response
    /// </summary>
    public class FtResponse:ResponseBase
    {                      
        /// <summary>
        /// T24 Tx Id (In decimal points !)
        /// </summary>
        public string T24TxId { get; set; }


        /// <summary>
        /// Means is Bridge error
        /// </summary>
        public bool BridgeError { get; set; }              


      
    }
}
