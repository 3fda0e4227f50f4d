/*
 * Result of an API call: success flag, message and batch id.
 */
namespace EFT_Proj.Helper
{
    public class ApiResponseModel
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public long BatchId { get; set; }
        
    }
}
