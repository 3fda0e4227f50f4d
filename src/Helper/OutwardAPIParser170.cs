/*
 * Turns a JSON request for an outward EFT batch into one BatchOut header and a list of EdrOut
 * items, validates every item, and stores them through BatchRepository. Batch and item fields come
 * from the JSON, while branch, user, bank list, GL accounts and maker limits come from the current
 * HTTP session and application state. All items are checked before anything is written, and the
 * header is inserted first so its id can be stamped on the items. When outward CBS integration is
 * on, each credit item is then posted to the core system, and any posting failure reverses the
 * recorded postings and deletes the batch. The method returns nothing and every path ends by
 * throwing an exception, including success.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Extra;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using Newtonsoft.Json.Linq;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL;

namespace EFT_Proj.Helper
{
    public class OutwardAPIParser170
    {
        /// <summary>
        /// One repository instance serves the receiver branch check, the batch and item inserts,
        /// the rollback delete and the maker extra-data insert.
        /// </summary>
        private readonly BatchRepository _batchRepo = new BatchRepository();

        /// <summary>
        /// Takes the raw request text, builds the header, loops over the items with per-item checks
        /// that name the failing 1-based item number, saves everything, then optionally posts
        /// credits to CBS and rolls back on failure.
        /// </summary>
        private void CreateItem(string jsonObj)
        {
            JObject inputObj = JObject.Parse(jsonObj);
            // If the item array key is absent, edrOutList is null and the count check below fails
            // with a NullReferenceException.
            JArray edrOutList = (JArray)inputObj[JsonKeys.EdroutItems];

            // With MaxOutExcel set to "500", a request of 501 items is rejected and one of 500
            // passes.
            int hardMaxOut = Convert.ToInt32(Settings.MaxOutExcel);
            if (edrOutList.Count > Convert.ToInt32(Settings.MaxOutExcel))
                throw new Exception(string.Format("Max {0} items allowed in a batch", hardMaxOut));

            // Convert.ToInt64 and Convert.ToString turn a missing session value into 0 or an empty
            // string rather than throwing.
            long branchId = Convert.ToInt64(System.Web.HttpContext.Current.Session["branch_id"]);
            string by = Convert.ToString(System.Web.HttpContext.Current.Session["user_name"]);
            Dictionary<string, BankDetail> banks = DALUtilities.GetBankListFromApplication(HttpContext.Current.Application);
            // A missing own-bank key in the bank dictionary throws KeyNotFoundException before any
            // item is read.
            string OwnBankRt = banks[Settings.GetOwnBank()].RoutingNo;
            string OwnBankName = banks[Settings.GetOwnBank()].ShortName;
            string batchDesc = inputObj[JsonKeys.BatchDesc] != null ? (string)inputObj[JsonKeys.BatchDesc] : "";
            string companyId = inputObj[JsonKeys.CompanyId] != null ? (string)inputObj[JsonKeys.CompanyId] : "";
            string companyName = inputObj[JsonKeys.CompanyName] != null ? (string)inputObj[JsonKeys.CompanyName] : "";
            // Without the key the current time is used; the item loop rejects a parsed result
            // equal to DateTime.MinValue.
            DateTime effEntryDate = inputObj[JsonKeys.EffEntryDate] != null ? CommonExtensions.getDateFromString(DateTime.MinValue, (string)inputObj[JsonKeys.EffEntryDate]) : DateTime.Now;
            string eftAppType = inputObj[JsonKeys.EftApplicationType] != null ? (string)inputObj[JsonKeys.EftApplicationType] : "";
            string serviceClass = inputObj[JsonKeys.ServiceClass] != null ? (string)inputObj[JsonKeys.ServiceClass] : "";
            string discData = inputObj[JsonKeys.DiscData] != null ? (string)inputObj[JsonKeys.DiscData] : "";
            // The currency integer is later cast to the Currency enum, both to pick the maker
            // limit by name and to name the currency in CBS requests.
            int currency = inputObj[JsonKeys.Currency] != null ? (int)inputObj[JsonKeys.Currency] : 0;

            // The header starts locked, with status Created and a single-space batch number;
            // OrigBank is the own routing number passed through subStringOurs with 9.
            BatchOut batch = new BatchOut()
            {
                CompanyEntryDesc = batchDesc, CompanyId = companyId, CompanyName = companyName,
                EffectiveEntryDate = effEntryDate, OperationDate = DateTime.Now, Secc = eftAppType, 
                ServiceClassCode = serviceClass, OrigStatusCode = 1,
                OrigBank = CommonExtensions.subStringOurs(OwnBankRt, 9), OrigBankName = OwnBankName,
                BatchNumber = " ", Status = (int)BatchStatus.Created, BranchIdFK = branchId, UserName = by, Locked = true,
                CompanyDiscretionaryData = discData, Currency = currency
            };
            // Items are only collected here; nothing reaches the database until every item passes,
            // so one bad item aborts the whole request. An empty item array skips the loop and
            // still leads to the header insert.
            List<EdrOut> edrOutListArr = new List<EdrOut>(); int i;
            for (i = 0; i < edrOutList.Count; i++)
            {
                JToken edrout = edrOutList[i];
                string paymentInfo = edrout[JsonKeys.PaymentInfo] != null ? (string)edrout[JsonKeys.PaymentInfo] : "";
                string receiverId = edrout[JsonKeys.ReceiverId] != null ? (string)edrout[JsonKeys.ReceiverId] : "";
                string receiverName = edrout[JsonKeys.ReceiverName] != null ? (string)edrout[JsonKeys.ReceiverName] : "";
                string senderName = edrout[JsonKeys.SenderName] != null ? (string)edrout[JsonKeys.SenderName] : "";
                string senderAcc = edrout[JsonKeys.SenderAcc] != null ? (string)edrout[JsonKeys.SenderAcc] : "";
                string amount = edrout[JsonKeys.Amount] != null ? (string)edrout[JsonKeys.Amount] : "";
                string receiverAcNo = edrout[JsonKeys.ReceiverAccNum] != null ? (string)edrout[JsonKeys.ReceiverAccNum] : "";
                int txCode = edrout[JsonKeys.TransactionCode] != null ? (int)edrout[JsonKeys.TransactionCode] : 0;
                string recvAcNoCbs = edrout[JsonKeys.DfiAccountNumber] != null ? (string)edrout[JsonKeys.DfiAccountNumber] : "";
                string recvBranch = edrout[JsonKeys.ReceiverBranch] != null ? (string)edrout[JsonKeys.ReceiverBranch] : "";
                string recvRouting = edrout[JsonKeys.ReceiverRoutingNum] != null ? (string)edrout[JsonKeys.ReceiverRoutingNum] : "";

                // The date belongs to the whole batch, so a bad date always fails on item number
                // 1.
                if (effEntryDate == DateTime.MinValue)
                    throw new Exception("Effective Entry Date Error ::: for item number " + (i + 1));
                if (string.IsNullOrEmpty(recvBranch) || string.IsNullOrEmpty(recvRouting))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No ::: for item number " + (i + 1));
                if (string.IsNullOrWhiteSpace(recvRouting) || string.IsNullOrWhiteSpace(recvBranch))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No ::: for item number " + (i + 1));
                // Items whose receiver routing number begins with the own-bank key are refused, so
                // only other banks can be receivers.
                if (recvRouting.StartsWith(Settings.GetOwnBank()))
                    throw new Exception("Please select another Bank ::: for item number " + (i + 1));
                // Order matters: the check digit is verified locally before the repository is
                // asked whether the branch name matches the routing number.
                if (!DALUtilities.VerifyCheckDigit(recvRouting))
                    throw new Exception("Invalid Receiver Routing No: " + recvRouting + " ::: for item number " + (i + 1));
                if (!_batchRepo.CheckRecvBranch(recvRouting, recvBranch))
                    throw new Exception("Invalid Receiver Branch Name and/or Routing No ::: for item number " + (i + 1));
                // The receiving bank is looked up by the first three characters of the routing
                // number; a prefix missing from the dictionary throws KeyNotFoundException.
                string bankName = ((Dictionary<string, BankDetail>)System.Web.HttpContext.Current.Application["bank_details"])[recvRouting.Substring(0, 3)].ShortName;

                // A non-empty payment info marks the item as carrying one addenda record;
                // otherwise both values stay 0.
                int isAdr = 0, adrCount = 0;
                if (!string.IsNullOrEmpty(paymentInfo))
                {
                    isAdr = 1;
                    adrCount = 1;
                }

                if (txCode == 0)
                    throw new Exception("Transaction code is not set ::: for item number " + (i + 1));
                int adviceId = 1;
                bool found = true;
                if (!found || adviceId < 1)
                    throw new Exception("Invalid Advice No ::: for item number " + (i + 1));
                // The stored payment info is "Sender " plus the sender name and the entered text,
                // passed through subStringOurs with 80.
                var paymentInfoNew = CommonExtensions.subStringOurs("Sender " + senderName + " " + paymentInfo, 80);

                EdrOut edrOutListItem = new EdrOut()
                {
                    DfiAccountNumber = recvAcNoCbs, ReceivingBankRt = recvRouting, 
                    AdrCount = adrCount, AdrIndicator = isAdr, BranchIdFK = branchId, Status =(int) ItemStatusUser.Created,
                    TransactionCode = txCode, ReceiverId = receiverId, ReceiverName = receiverName,  
                    PaymentInfo = paymentInfoNew, CreationDate = DateTime.Now, SettlementDate = effEntryDate,
                    RecvBankName = bankName, RecvBranchName = recvBranch, SenderName = senderName, AccountFrom= senderAcc,
                    AdviceNo = adviceId
                };

                // Payment limit check
                string currencyText = ((Currency)currency).ToString();
                // The limit row whose Currency equals the enum name is used; a currency integer
                // with no enum name formats as digits, finds no row and fails here.
                var user_limit = ((List<UserLimitEntity>)HttpContext.Current.Session["UserLimitList"]).FirstOrDefault(a => a.Currency == currencyText);
                if (user_limit == null)
                    throw new Exception("Maker limit not found ::: for item number " + (i + 1));

                // The transaction code decides which single amount field is filled: AmountDr for
                // debits, AmountCr otherwise, leaving the other at its default.
                bool isDebit = DALUtilities.IsDebit(txCode, HttpContext.Current.Application);
                if (isDebit)
                {
                    // parse and check amount
                    try
                    {
                        edrOutListItem.AmountDr = Convert.ToDouble(amount);
                        if(edrOutListItem.AmountDr <= 0)
                            throw new Exception("Invalid Amount: must be > 0 ::: for item number " + (i + 1));
                        // decimal places check
                        string amountS = edrOutListItem.AmountDr.ToString().Replace(',', '.');
                        // The amount is rendered back to text with commas turned into dots, so
                        // 12.345 becomes "12.345", splits into "12" and "345", counts 3 places and
                        // is rejected, while 1234.5 counts 1.
                        int amountDecimalPlaces = amountS.Split('.').Count() <= 1 ? 0 : amountS.Split('.').ToList().ElementAt(1).Length;
                        if (amountDecimalPlaces > 2)
                            throw new Exception("Amount More Than 2 Decimal Places:" + amountS + " ::: for item number " + (i + 1));
                        // Payment limit check
                        if (Settings.MakerCheckerLimit && edrOutListItem.AmountDr > (double)user_limit.MakerLimit)
                            throw new Exception("Make Limit Exceeded! Limit: " + user_limit.MakerLimit + " " + currencyText + "  ::: for item number " + (i + 1));
                    }
                    catch
                    {
                        throw new Exception("Amount was not in a correct format ::: for item number " + (i + 1));
                    }
                }
                else
                {
                    // parse and check amount
                    try
                    {
                        edrOutListItem.AmountCr = Convert.ToDouble(amount);
                        if (edrOutListItem.AmountCr <= 0)
                            throw new Exception("Invalid Amount: must be > 0 ::: for item number " + (i + 1));
                        // decimal places check
                        string amountS = edrOutListItem.AmountCr.ToString().Replace(',', '.');
                        int amountDecimalPlaces = amountS.Split('.').Count() <= 1 ? 0 : amountS.Split('.').ToList().ElementAt(1).Length;
                        if (amountDecimalPlaces > 2)
                            throw new Exception("Amount More Than 2 Decimal Places: " + amountS + " ::: for item number " + (i + 1));
                        // Payment limit check
                        if (Settings.MakerCheckerLimit && edrOutListItem.AmountCr > (double)user_limit.MakerLimit)
                            throw new Exception("Make Limit Exceeded! Limit: " + user_limit.MakerLimit + " " + currencyText + " ::: for item number " + (i + 1));
                    }
                    catch
                    {
                        throw new Exception("Amount was not in a correct format ::: for item number " + (i + 1));
                    }
                }

                // Required receiver fields are checked only after the amount, so an item with both
                // problems reports the amount error.
                if (string.IsNullOrWhiteSpace(receiverAcNo))
                    throw new Exception("Required Field Missing: Receiver Account No ::: for item number " + (i + 1));
                if (string.IsNullOrWhiteSpace(receiverName))
                    throw new Exception("Required Field Missing: Receiver Name ::: for item number " + (i + 1));
                if (string.IsNullOrWhiteSpace(receiverId))
                    throw new Exception("Required Field Missing: Receiver ID ::: for item number " + (i + 1));
                edrOutListArr.Add(edrOutListItem);
            }

            // The header is inserted first because its id is needed as the items' foreign key; an
            // id of 0 is treated as failure.
            long batchId = _batchRepo.CreateBatchOutward(batch);
            if (batchId == 0)
                throw new Exception("Batch creation failed.");
            edrOutListArr.ForEach(x => { x.BatchOutIdFK = batchId; });
            // If the item insert fails, the already-saved header is deleted together with any
            // items so no empty batch is left behind.
            bool saveStatus = _batchRepo.CreateEdrOutwardList(edrOutListArr, OwnBankRt);
            if (!saveStatus)
            {
                // remove Batch and ItemList - else data will remain in db - they will be saved without itemlist
                _batchRepo.DeleteBatchWithEdrOutItemList(batchId);
                throw new Exception("Item Creation Failed.");
            }

            // CBS integration - FT Posting
            bool noGl = false; string cbserrmsg = "";
            bool isError_CbsPosting = false;
            // Maps each posted item's trace number to the T24 id returned by CBS, and is the list
            // of postings to reverse if a later step fails.
            Dictionary<string, string> ftTxIds = new Dictionary<string, string>();
            long user_id = (long)System.Web.HttpContext.Current.Session["user_id"];
                // With integration off, the items stay saved and control goes straight to the
                // final throw.
                if (Settings.NeedCBSIntegrationOutward)
                {
                    // A missing GL dictionary in the session becomes an empty one, which then
                    // yields no head-office account for the currency.
                    Dictionary<int, GlAccountDetail> gl_accounts = (Dictionary<int, GlAccountDetail>)(System.Web.HttpContext.Current.Session["gl_accounts"] ?? new Dictionary<int, GlAccountDetail>());
                    var inCurrency = Convert.ToInt32(currency);
                    var myHOAccount = CommonUtils.GetAccountNumberByCurrency(inCurrency, gl_accounts);
                    bool error_AccToHoParking = false;
                    try
                    {
                    foreach (EdrOut edrout in edrOutListArr)
                    {
                        // Only credit items are posted to CBS; debit items pass through the loop
                        // untouched.
                        bool is_Debit = DALUtilities.IsDebit(edrout.TransactionCode, HttpContext.Current.Application);
                        if (!is_Debit)
                        {
                            if (!error_AccToHoParking)
                            {
                                // The flag makes the GL account check run once, on the first
                                // credit item; without an account the loop stops and noGl triggers
                                // the rollback.
                                error_AccToHoParking = true;
                                if (myHOAccount == null || string.IsNullOrEmpty(myHOAccount.AccountNumber))
                                {
                                    cbserrmsg += "No Gl Account found for CBS:: for ItemId " + edrout.EdrOutId + ". ";
                                    noGl = true;
                                    break;
                                }
                            }
                            // Each request debits the sender account and credits the head-office
                            // account for the batch currency, using the item's trace number as the
                            // transaction id.
                            var ftreq = new CbsFtRequestModel();
                            ftreq.FtVersion = Settings.T_FtVersionAuth;
                            ftreq.FtMode = "0";
                            ftreq.DebitAccount = edrout.AccountFrom; // CBS AC & IB Ac Number is the same
                            ftreq.CreditAccount = myHOAccount.AccountNumber;
                            ftreq.txId = edrout.TraceNumber;
                            ftreq.CBSBranchOrCompanyId = myHOAccount.CompanyId;
                            ftreq.CurrencyName = ((Currency)inCurrency).ToString();
                            // The credit amount is sent with two fixed decimals, so 1500.5 becomes
                            // "1500.50".
                            ftreq.Amount = edrout.AmountCr.ToString("0.00");
                            ftreq.PaymentDetailsOrInfo = edrout.PaymentInfo;
                            ftreq.t24TxId = null;
                            ftreq.IncludeChargeParams = false;
                            ftreq.ShouldCharge = false;
                            ftreq.TraceNumber = edrout.TraceNumber;  // Ext Reference ID
                            ftreq.BankName = edrout.RecvBankName;
                            ftreq.OtherBranch = edrout.RecvBranchName;
                            ftreq.Account = edrout.DfiAccountNumber;
                            ftreq.Name = edrout.ReceiverName;
                            ftreq.IsInward = false; // Important:: For Inward isInward parameter will be true
                            var ftresp = EFT_Proj.DAL.Repo.CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(ftreq);
                            if (!ftresp.Success)
                            {
                                cbserrmsg += "Acc to Ho Parking-1 Failed for ItemId " + edrout.EdrOutId + ":: " + ftresp.ErrorMessage + ". ";
                                isError_CbsPosting = true;
                                break;
                            }

                            // The same request is resent with mode "1" only after mode "0"
                            // succeeds; the T24 id from this second response is what gets
                            // recorded.
                            ftreq.FtMode = "1";
                            ftresp = EFT_Proj.DAL.Repo.CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(ftreq);
                            if (!ftresp.Success)
                            {
                                cbserrmsg += "Acc to Ho Parking-1 Failed for ItemId " + edrout.EdrOutId + ":: " + ftresp.ErrorMessage + ". ";
                                isError_CbsPosting = true;
                                break;
                            }
                            // Two credit items with the same trace number make Add throw, which
                            // the outer catch turns into a posting error and a rollback.
                            ftTxIds.Add(edrout.TraceNumber, ftresp.T24TxId);
                        }
                    }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while posting stops the remaining items and is folded into
                        // the error text.
                        cbserrmsg += "CBS posting error:: " + ex.Message + ". ";
                        isError_CbsPosting = true;
                    }
                    if (isError_CbsPosting || noGl)
                    {
                        // Every recorded posting is reversed with a "D" request; a failed reversal
                        // is added to the message and the loop goes on with the rest.
                        foreach (var ftref in ftTxIds)
                        {
                            try
                            {
                                CbsMiddlewareRepository170.SendFtDelRevAuthRequest("D", ftref.Key, myHOAccount.CompanyId, ftref.Value);
                            }
                            catch (Exception ex)
                            {
                                cbserrmsg += "Reversal failed for TraceNumber " + ftref.Key + ", T24TxId " + ftref.Value + ":: " + ex.Message + ". ";
                            }
                        }
                        // clear everything ..
                        _batchRepo.DeleteBatchWithEdrOutItemList(batchId);
                        // The reported item number counts successful credit postings only: after
                        // two credits post and the third fails, the message says item number 3.
                        if (isError_CbsPosting)
                            throw new Exception("Problem in CBS transection ::: for item number " + (ftTxIds.Count + 1) + " " + cbserrmsg);
                        else
                            throw new Exception("Gl Account not found ::: for item number " + (ftTxIds.Count + 1) + " " + cbserrmsg);
                    }
                    // After all credits post, extra maker data is added for every item id in the
                    // batch, debits included, tagged with the session user id.
                    _batchRepo.AddMultipleEdrOutExtraDataForMaker(edrOutListArr.Select(x => x.EdrOutId).ToList(), user_id);
                }

                // The success message is delivered as an exception, so callers receive every
                // outcome of this method, good or bad, through a thrown exception.
                throw new Exception("Items Successfully created.");
            
        }

    }
}
