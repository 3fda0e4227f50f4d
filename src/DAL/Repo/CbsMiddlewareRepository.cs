/*
 * Thin static gateway that forwards fund-transfer, authorization, collection and balance requests
 * to the MBL core-banking provider proxy and returns its answer. Every method builds a new
 * MBLCbsProviderProxy, makes one call on it and drops it, so calls share no state. No call order
 * is enforced here; the outward and inward transfer flows are sequenced by callers. Request
 * objects and trace and branch identifiers pass through unchanged.
 */
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.ProxyBL;
using Commlink.Bacps.CbsMiddleware.CbsProviderProxy.Types.MBL;

namespace EFT_Proj.DAL.Repo
{
    public class CbsMiddlewareRepository
    {
        /// <summary>
        /// The provider's response comes back as is, with no check on the request or the result at
        /// this layer.
        /// </summary>
        public static MblCbsFtResponse SendFtRequest(MblCbsFtRequest mblCbsFtRequest)
        {
            var proxy = new MBLCbsProviderProxy();
            return proxy.SendOutwardFundTransferRequest(mblCbsFtRequest);
        }
        public static MblCbsFtResponse SendFtEditRequest(MblCbsFtRequest mblCbsFtRequest)
        {
            var proxy = new MBLCbsProviderProxy();
            return proxy.SendOutwardFundTransferEditRequest(mblCbsFtRequest);
        }
        public static MblCbsFtResponse SendFtValidateRequest(MblCbsFtRequest mblCbsFtRequest)
        {
            var proxy = new MBLCbsProviderProxy();
            return proxy.SendOutwardFundTransferValidateRequest(mblCbsFtRequest);
        }
        /// <summary>
        /// The delete, authorization and collection calls return nothing, so any failure can only
        /// surface as an exception from the proxy, which this layer neither catches nor reports.
        /// </summary>
        public static void SendFtDeleteRequest(string CallerTraceIdId, string InternalBranchCode)
        {
            var proxy = new MBLCbsProviderProxy();
            proxy.SendOutwardDeleteRequest(CallerTraceIdId, InternalBranchCode);
        }
        public static void SendAuthorizationRequest(string CallerTraceIdId, string InternalBranchCode)
        {
            var proxy = new MBLCbsProviderProxy();
            proxy.SendOutwardAuthorizationRequest(CallerTraceIdId, InternalBranchCode);
        }
        /// <summary>
        /// IsCleared is forwarded untouched to the proxy's collection call.
        /// </summary>
        public static void SendCollectionRequest(string CallerTraceIdId, string InternalBranchCode, bool IsCleared)
        {
            var proxy = new MBLCbsProviderProxy();
            proxy.SendOutwardCollectionRequest(CallerTraceIdId, InternalBranchCode, IsCleared);
        }
        public static void SendCollectionAuthorizationRequest(string CallerTraceIdId, string InternalBranchCode)
        {
            var proxy = new MBLCbsProviderProxy();
            proxy.SendOutwardCollectionAuthorizationRequest(CallerTraceIdId, InternalBranchCode);
        }
        
        public static MblCbsFtResponse SendInwardFtRequest(MblCbsFtRequest mblCbsFtRequest)
        {
            var proxy = new MBLCbsProviderProxy();
            return proxy.SendInwardFundTransferRequest(mblCbsFtRequest);
        }
        public static void SendInwardAuthorizationRequest(string CallerTraceIdId, string InternalBranchCode)
        {
            var proxy = new MBLCbsProviderProxy();
            proxy.SendInwardAuthorizationRequest(CallerTraceIdId, InternalBranchCode);
        }

        public static MblBalanceQueryResponse QueryBalance(string accountNumber, string internalBranchCode)
        {
            var proxy = new MBLCbsProviderProxy();
            return proxy.QueryBalance(accountNumber, internalBranchCode);
        }
    }
}
