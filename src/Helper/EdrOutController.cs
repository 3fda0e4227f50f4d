/*
 * A Web API endpoint that takes a JSON payload describing one outward batch and its list of items,
 * validates it and, unless the payload asks only for validation, stores the batch and its items
 * and closes the batch. CreateItems resolves the configured inserting branch and authenticates a
 * maker and a distinct checker. It works out the effective entry date from the day-closing time,
 * checks the batch-level fields, then checks each item field by field against bank, branch,
 * transaction-code and user-limit data. Every failure is thrown as an exception, and one catch
 * turns it into the returned ApiResponseModel, so the first failing check decides the message.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http.Headers;
using System.Net.Mail;
using System.Web.Http;

namespace EFT_Proj.Helper
{
    public class EdrOutController : ApiController
    {
        /// <summary>
        /// Created by the field initializer, which runs before the constructor body, so its DB is
        /// already available when the constructor builds the holiday repository.
        /// </summary>
        private readonly BatchRepository _batchRepo = new BatchRepository();
        /// <summary>
        /// Given the batch repository's DB in the constructor, so holiday lookups run against the
        /// same DB object as the batch work.
        /// </summary>
        private readonly HolidayRepository _holidayRepo;

        public EdrOutController()
        {
            _holidayRepo = new HolidayRepository() { DB = _batchRepo.DB };
        }

        /// <summary>
        /// Returns a response in every case: Success stays false for any thrown failure except
        /// validate-only mode, and BatchId is non-zero only when a batch was created and closed
        /// with a non-empty out list.
        /// </summary>
        [HttpPost]
        public ApiResponseModel CreateItems([FromBody] object jsonObj)
        {
            // Starts as a failure, so any exception that reaches the catch without setting Success
            // leaves the call reported as failed.
            ApiResponseModel response = new ApiResponseModel() { Success = false, Message = "" };
            try
            {
                // The branch whose routing number is set in Settings.ApiDataInsertingBranchRt owns
                // the batch; a missing branch or BranchId 0 stops the call before the body is
                // read.
                Branch branch = _batchRepo.GetOwnBranchByRt(Settings.ApiDataInsertingBranchRt);
                if (branch == null || branch.BranchId == 0)
                {
                    throw new Exception("Invalid Data Inserting Branch set in the server config.");
                }
                // Used twice below: stored as the originating bank, and matched as a prefix to
                // reject items that target the branch's own bank.
                string defaultRoutingNo = branch.Bank.DefaultRoutingNo;
                string bankShortName = branch.Bank.ShortName;


                JObject body;
                try
                {
                    // The body usually arrives as a JSON object; if it cannot be converted, it is
                    // treated as a raw JSON string and parsed instead.
                    body = JObject.FromObject(jsonObj);
                }
                catch (Exception)
                {

                    // If jsonObj is neither convertible nor a string holding valid JSON, this
                    // throws and the outer catch reports the parse error.
                    body = JObject.Parse((string)jsonObj);
                }
                // Validate-only mode is on only for the value "true", ignoring case; a missing key
                // or any other value means the batch is really created.
                bool isValidate = body[JsonKeys.Isvalidate] != null ? ((string)body[JsonKeys.Isvalidate]).ToLower().Equals("true") : false;
                JArray parsedJArray = (JArray)body[JsonKeys.EdroutItems];
                // The same setting caps the item count below, so a payload with more items than
                // MaxOutExcel is refused before any credentials are checked.
                int maxOutExcelValue = Convert.ToInt32(Settings.MaxOutExcel);

                if (parsedJArray == null || parsedJArray.Count == 0)
                {
                    throw new Exception("No item found.");
                }
                else if (parsedJArray.Count > Convert.ToInt32(Settings.MaxOutExcel))
                {
                    throw new Exception(String.Format("Max {0} items allowed in a batch", maxOutExcelValue));
                }

                //Maker Checker start
                string makerUserName = body[JsonKeys.MakerUserName] != null ? (string)body[JsonKeys.MakerUserName] : "";
                // Both maker fields are required; an empty or missing one gives the same "Invalid
                // Maker." as a wrong password, so the response does not show which part failed.
                string makerPassword = body[JsonKeys.MakerPassword] != null ? (string)body[JsonKeys.MakerPassword] : "";
                if (String.IsNullOrEmpty(makerUserName) || String.IsNullOrEmpty(makerPassword))
                {
                    throw new Exception("Invalid Maker.");
                }
                // The stored Password bytes are compared with the bytes GetPasswordByteArray
                // derives from the supplied password, so the password is never compared as a
                // string.
                UserEFT makerUser = _batchRepo.GetUserByUserName(makerUserName);
                if (makerUser == null ||
                   !DALUtilities.CompareBytes(makerUser.Password, DALUtilities.GetPasswordByteArray(makerPassword)))
                {
                    throw new Exception("Invalid Maker.");
                }

                string checkerUserName = body[JsonKeys.CheckerUserName] != null ? (string)body[JsonKeys.CheckerUserName] : "";
                string checkerPassword = body[JsonKeys.CheckerPassword] != null ? (string)body[JsonKeys.CheckerPassword] : "";
                if (String.IsNullOrEmpty(checkerUserName) || String.IsNullOrEmpty(checkerPassword))
                {
                    throw new Exception("Invalid Checker.");
                }
                UserEFT checkerUser = _batchRepo.GetUserByUserName(checkerUserName);
                if (checkerUser == null ||
                   !DALUtilities.CompareBytes(checkerUser.Password, DALUtilities.GetPasswordByteArray(checkerPassword)))
                {
                    throw new Exception("Invalid Checker.");
                }

                // A maker and checker that both authenticate but resolve to the same UserID are
                // refused, so two different accounts are needed for every batch.
                if (makerUser.UserID == checkerUser.UserID)
                {
                    throw new Exception("Maker & Checker can't be same.");
                }
                //Maker Checker end

                DateTime effectiveEntryDate = DateTime.Now.Date;
                // The closing time must match the "h:mmtt" pattern in en-US, for example "3:30PM",
                // which parses to 15:30, or 15.5 hours. A value that does not parse stops the
                // call.
                if (DateTime.TryParseExact(Settings.DayClosingTime, "h:mmtt",
                                     new CultureInfo("en-US"),
                                     DateTimeStyles.None,
                                     out DateTime interimStart))
                {
                    // Example: at 16:00, 16 > 15.5, so offset 1 is passed to
                    // GetAvailableWorkingDay. At exactly 15:30 the comparison is false, so the
                    // request still counts as before closing.
                    if ((DateTime.Now.TimeOfDay.TotalHours) > interimStart.TimeOfDay.TotalHours)
                    {
                        effectiveEntryDate = _holidayRepo.GetAvailableWorkingDay(effectiveEntryDate, 1);
                    }
                    else
                    {
                        effectiveEntryDate = _holidayRepo.GetAvailableWorkingDay(effectiveEntryDate, 0);
                    }
                }
                else
                {
                    // Thrown only when the setting fails to parse, so a bad config blocks every
                    // call rather than falling back to today.
                    throw new Exception("Invalid closing time set in server config.");
                }

                #region verify Parameter and get valid data

                string ddlCurrencyStr = body[JsonKeys.Currency] != null ? (string)body[JsonKeys.Currency] : "";
                if (string.IsNullOrWhiteSpace(ddlCurrencyStr))
                {
                    throw new Exception("Mandatory Field Missing: Currency.");
                }

                // The currency must match an allowed name exactly, with case counted; the matching
                // entry's numeric value is what gets stored on the batch.
                List<Enum2NameValue> currencyList = EFT_Proj.Utilities.CommonUtils.GetAllowedCurrencyListForAPI();
                if (currencyList == null || currencyList.Count == 0)
                {
                    throw new Exception("No valid currency found in config.");
                }
                if (!currencyList.Any(x => x.name.Equals(ddlCurrencyStr)))
                {
                    throw new Exception("Invalid currency.");
                }
                // Cannot return null here because the Any check above has already proved a
                // matching entry exists.
                int ddlCurrency = currencyList.FirstOrDefault(x => x.name.Equals(ddlCurrencyStr)).value;

                string ddlApplicationType = body[JsonKeys.EftApplicationType] != null ? (string)body[JsonKeys.EftApplicationType] : "";
                if (string.IsNullOrWhiteSpace(ddlApplicationType))
                {
                    throw new Exception("Mandatory Field Missing: Payment Type.");
                }
                // The payment type must be a name from EftSecCode, case-sensitive. It is kept as a
                // string for the batch's Secc field and later passed to ValidateTransactionCode.
                if (!Enum.GetNames(typeof(EftSecCode)).Contains(ddlApplicationType))
                {
                    throw new Exception("Invalid Payment Type.");
                }

                string ddlServiceClassStr = body[JsonKeys.ServiceClass] != null ? (string)body[JsonKeys.ServiceClass] : "";
                if (string.IsNullOrWhiteSpace(ddlServiceClassStr))
                {
                    throw new Exception("Mandatory Field Missing: Service Class.");
                }
                if (!(Enum.GetNames(typeof(Constants.Service_Class_Codes_Used))).Contains(ddlServiceClassStr))
                {
                    throw new Exception("Invalid Service Class.");
                }
                // The service class is checked by name against Service_Class_Codes_Used, then
                // stored as the enum's integer value turned into a string.
                int ddlServiceClass = (int)Enum.Parse(typeof(Constants.Service_Class_Codes_Used), ddlServiceClassStr);

                string txtCompanyId = body[JsonKeys.CompanyId] != null ? (string)body[JsonKeys.CompanyId] : "";
                if (string.IsNullOrWhiteSpace(txtCompanyId))
                {
                    throw new Exception("Mandatory Field Missing: CompanyId");
                }

                string txtCompanyName = body[JsonKeys.CompanyName] != null ? (string)body[JsonKeys.CompanyName] : "";
                if (string.IsNullOrWhiteSpace(txtCompanyName))
                {
                    throw new Exception("Mandatory Field Missing: CompanyName");
                }

                string txtCompanyEntryDesc = body[JsonKeys.BatchDesc] != null ? (string)body[JsonKeys.BatchDesc] : "";
                if (string.IsNullOrWhiteSpace(txtCompanyEntryDesc))
                {
                    throw new Exception("Mandatory Field Missing: Company Description");
                }

                // Optional, unlike the fields above; an empty or whitespace value is stored as an
                // empty string.
                string paymentDetails = body[JsonKeys.DiscData] != null ? (string)body[JsonKeys.DiscData] : "";
                #endregion

                #region  Save Batch

                // Built in memory only; it is not saved until every item has passed validation and
                // validate-only mode is off. The lengths passed to subStringOurs (10, 16, 10, 9,
                // 20) match the batch columns they fill.
                BatchOut newEntity = new BatchOut()
                {
                    EffectiveEntryDate = effectiveEntryDate,
                    Currency = ddlCurrency,
                    Secc = ddlApplicationType,
                    ServiceClassCode = ddlServiceClass.ToString(),
                    CompanyId = txtCompanyId.subStringOurs(10),
                    CompanyName = txtCompanyName.subStringOurs(16),
                    CompanyEntryDesc = txtCompanyEntryDesc.subStringOurs(10),
                    OperationDate = DateTime.Now,
                    OrigStatusCode = 1,
                    OrigBank = defaultRoutingNo.subStringOurs(9),
                    OrigBankName = bankShortName,
                    BatchNumber = " ",
                    Status = 10,
                    BranchIdFK = branch.BranchId,
                    UserName = makerUserName,
                    Locked = true,
                    CompanyDiscretionaryData = string.IsNullOrWhiteSpace(paymentDetails) ? "" : paymentDetails.subStringOurs(20)   //Payment Details
                };

                #endregion

                // Items are collected here so that nothing is written if any item fails; each
                // error message gives the 1-based item number.
                List<EdrOut> list = new List<EdrOut>();
                for (int i = 0; i < parsedJArray.Count; i++)
                {
                    var item = parsedJArray[i];
                    string senderAcc = item[JsonKeys.SenderAcc] != null ? (string)item[JsonKeys.SenderAcc] : "";
                    if (string.IsNullOrEmpty(senderAcc))
                    {
                        throw new Exception("Sender A/C no is empty ::: for item number " + (i + 1));
                    }
                    // The sender account length limit comes from Settings.OutSenderAcc, and a
                    // value longer than that is refused, not shortened.
                    if (senderAcc.Length > Convert.ToInt32(Settings.OutSenderAcc))
                    {
                        throw new Exception("Invalid Sender A/C no. A/C length mitch-match ::: for item number " + (i+1));
                    }

                    string senderName = item[JsonKeys.SenderName] != null ? (string)item[JsonKeys.SenderName] : "";
                    if (string.IsNullOrEmpty(senderName))
                    {
                        throw new Exception("Sender Name is empty ::: for item number " + (i + 1));
                    }
                    senderName = senderName.subStringOurs(50); // max length 50

                    string paymentInfo = item[JsonKeys.PaymentInfo] != null ? (string)item[JsonKeys.PaymentInfo] : "";
                    if (string.IsNullOrEmpty(paymentInfo))
                    {
                        throw new Exception("Payment info is empty ::: for item number " + (i + 1));
                    }
                    paymentInfo = paymentInfo.subStringOurs(80);

                    string senderEmail = item[JsonKeys.SenderEmail] != null ? (string)item[JsonKeys.SenderEmail] : "";
                    // Email is optional; only a non-empty value that fails IsValidEmail is
                    // refused.
                    if (!string.IsNullOrEmpty(senderEmail) && !IsValidEmail(senderEmail))
                    {
                        throw new Exception("Sender Email Id is invalid ::: for item number " + (i + 1));
                    }

                    string receivingBankRt = item[JsonKeys.ReceiverBranchCode] != null ? (string)item[JsonKeys.ReceiverBranchCode] : "";
                    if (string.IsNullOrWhiteSpace(receivingBankRt))
                    {
                        throw new Exception("Receiving Bank is empty ::: for item number " + (i + 1));
                    }

                    // The receiving routing number is padded to nine digits, so "12345" becomes
                    // "000012345" before the prefix, check-digit and bank-code checks.
                    string _receivingBankRt = receivingBankRt.PadLeft(9, '0');
                    // Items whose routing number starts with the inserting branch's default
                    // routing number are refused, so every item must go to another bank.
                    if (_receivingBankRt.StartsWith(defaultRoutingNo))
                    {
                        throw new Exception("Please select another Bank ::: for item number " + (i + 1));
                    }
                    else if (!DALUtilities.VerifyCheckDigit(_receivingBankRt))
                    {
                        // The error shows the routing number as sent, not the padded form that
                        // failed VerifyCheckDigit.
                        throw new Exception("Invalid Receiver Routing No: " + receivingBankRt + " ::: for item number " + (i + 1));
                    }

                    // An empty or null branch name means the padded routing number is unknown to
                    // the repository, and the item is refused.
                    string receivingBranchName = _batchRepo.GetRecvBranchName(_receivingBankRt);
                    if (String.IsNullOrEmpty(receivingBranchName))
                    {
                        throw new Exception("Receiver Branch not found ::: for item number " + (i + 1));
                    }
                    receivingBranchName = receivingBranchName.subStringOurs(100);   // max length 100

                    // A missing transaction code becomes 0, which the next check refuses, so an
                    // absent code is reported the same way as an invalid one.
                    int transactionCode = item[JsonKeys.TransactionCode] != null ? (int)item[JsonKeys.TransactionCode] : 0;
                    // The code must belong to the set the repository lists for this payment type
                    // and for the debit/credit direction derived from the service class name.
                    if (transactionCode <= 0 || !ValidateTransactionCode(ddlApplicationType, ddlServiceClassStr, transactionCode))
                    {
                        throw new Exception("Invalid Transaction code ::: for item number " + (i + 1));
                    }

                    string accountTo = item[JsonKeys.ReceiverAccNum] != null ? (string)item[JsonKeys.ReceiverAccNum] : "";
                    if (string.IsNullOrEmpty(accountTo))
                    {
                        throw new Exception("Receiver A/C no is empty ::: for item number " + (i + 1));
                    }
                    // Receiver accounts longer than OutReceiverAccLen are refused rather than
                    // shortened; the limit is shown in the message.
                    if (accountTo.Length > Convert.ToInt32(Settings.OutReceiverAccLen))
                    {
                        throw new Exception("Receiver A/C no length shouldn't be greater than " + Settings.OutReceiverAccLen + " ::: for item number " + (i + 1));
                    }

                    // The amount is read as a string and parsed with the server's current culture
                    // by Double.TryParse.
                    string avlBalStr = item[JsonKeys.Amount] != null ? (string)item[JsonKeys.Amount] : "";
                    Double avlBalDouble = 0;
                    if (!Double.TryParse(avlBalStr, out avlBalDouble))
                    {
                        throw new Exception("Invalid Amount ::: for item number " + (i + 1));
                    }
                    // Any comma in the double's string form is turned into a point, so the decimal
                    // count below works when the culture uses a comma separator.
                    string amts = avlBalDouble.ToString().Replace(',', '.');
                    // Counts digits after the point: 12.345 gives "345", length 3, and is refused;
                    // 12.5 gives 1 and 12 gives 0.
                    int amtscnt = (amts.Split('.').Count() <= 1) ? 0 : amts.Split('.').ToList().ElementAt(1).Length;
                    if (amtscnt > 2)
                    {
                        throw new Exception("Amount More Than 2 Decimal Places:" + amts);
                    }
                    // Checked after the decimal test, so zero or negative amounts with too many
                    // decimals get the decimal message instead.
                    if (avlBalDouble <= 0)
                    {
                        throw new Exception("Invalid Amount: must be > 0 ::: for item number " + (i + 1));
                    }

                    string receiverId = item[JsonKeys.ReceiverId] != null ? (string)item[JsonKeys.ReceiverId] : "";
                    if (string.IsNullOrEmpty(receiverId))
                    {
                        throw new Exception("ReceiverId is empty ::: for item number " + (i + 1));
                    }
                    receiverId = receiverId.subStringOurs(15); // Max length 15

                    string receiverName = item[JsonKeys.ReceiverName] != null ? (string)item[JsonKeys.ReceiverName] : "";
                    if (string.IsNullOrEmpty(receiverName))
                    {
                        throw new Exception("ReceiverName is empty ::: for item number " + (i + 1));
                    }

                    string receiverEmail = item[JsonKeys.ReceiverEmail] != null ? (string)item[JsonKeys.ReceiverEmail] : "";
                    if (!string.IsNullOrEmpty(receiverEmail) && !IsValidEmail(receiverEmail))
                    {
                        throw new Exception("Receiver Email Id is invalid ::: for item number " + (i + 1));
                    }

                    // The bank is looked up by the first three digits of the padded routing
                    // number, for example "000" from "000012345".
                    Bank receiverBank = _batchRepo.GetBankByBankCode(_receivingBankRt.Substring(0, 3));
                    if (receiverBank == null)
                    {
                        throw new Exception("Receiver Bank not found ::: for item number " + (i + 1));
                    }
                    // A bank found with an empty name is stored with an empty name rather than
                    // refused.
                    string receiverBankName = !string.IsNullOrEmpty(receiverBank.BankName) ? receiverBank.BankName.subStringOurs(20) : ""; //max 20

                    string ftNo = item[JsonKeys.FtNo] != null ? (string)item[JsonKeys.FtNo] : "";
                    if (string.IsNullOrEmpty(ftNo))
                    {
                        throw new Exception("FtNo is invalid/empty ::: for item number " + (i + 1));
                    }
                    ftNo = ftNo.subStringOurs(50);  // Max length 50


                    #region Electronic Remittance Advice

                    // Payment info is already required above, so for every item that gets here the
                    // count and indicator both end up 1.
                    int adrCount = 0;
                    int adrIndicator = 0;
                    if (!string.IsNullOrEmpty(paymentInfo))
                    {
                        adrCount = 1;
                        adrIndicator = 1;
                    }

                    #endregion


                    // Status 1 and a SettlementDate equal to the batch's effective entry date are
                    // stored on each item; BatchOutIdFK is filled in only after the batch row
                    // exists.
                    EdrOut edrOut = new EdrOut()
                    {
                        AccountFrom = senderAcc,
                        SenderName = senderName,
                        PaymentInfo = paymentInfo,   //Additinal info
                        SenderEmail = senderEmail,   //Additinal info
                        RecvBankName = receiverBankName,
                        RecvBranchName = receivingBranchName,
                        ReceivingBankRt = _receivingBankRt,
                        TransactionCode = transactionCode,
                        DfiAccountNumber = accountTo,
                        ReceiverId = receiverId,
                        ReceiverName = receiverName,
                        ReceiverEmail = receiverEmail,
                        AdrCount = adrCount,
                        AdrIndicator = adrIndicator,
                        BranchIdFK = branch.BranchId,
                        Status = 1,
                        CreationDate = DateTime.Now,
                        SettlementDate = effectiveEntryDate,
                        AdviceNo = 1,
                        FtNo = ftNo
                    };

                    // The repository decides the direction from the transaction code, and only one
                    // of AmountDr or AmountCr is set, which the limit checks below rely on.
                    bool isDebit = _batchRepo.GetIsDebitByTransactionCode(transactionCode);

                    if (isDebit)
                        edrOut.AmountDr = avlBalDouble;
                    else
                        edrOut.AmountCr = avlBalDouble;


                    #region Limit check for Maker and Checker

                    // When the setting is on, each item's amount is compared, per currency name,
                    // with the maker's MakerLimit and the checker's CheckerLimit. The limits apply
                    // to each item, not to the batch total.
                    if (Settings.MakerCheckerLimit)
                    {
                        //check limit, currency wise
                        string currency = ((Currency)ddlCurrency).ToString();

                        #region check maker limit
                        // A maker with no limit row for this currency cannot submit any item once
                        // limits are turned on.
                        var userMakerLimit = _batchRepo.GetUserLimitByUserIdAndCurrency(makerUser.UserID, currency);

                        if (userMakerLimit == null)
                        {
                            throw new Exception("Maker limit not found ::: for item number " + (i + 1));
                        }
                        // Whichever of AmountDr or AmountCr was set is the value compared; an
                        // amount equal to the limit passes.
                        if (edrOut.AmountDr > (double)userMakerLimit.MakerLimit ||
                            edrOut.AmountCr > (double)userMakerLimit.MakerLimit)
                        {
                            throw new Exception("Make Limit Exceeded! Limit: " + userMakerLimit.MakerLimit + " ::: for item number " + (i + 1));
                        }
                        #endregion

                        #region check checker limit
                        // The checker's row is read separately and compared with its CheckerLimit
                        // column, not its MakerLimit.
                        var userCheckerLimit = _batchRepo.GetUserLimitByUserIdAndCurrency(checkerUser.UserID, currency);

                        if (userCheckerLimit == null)
                        {
                            throw new Exception("Checker limit not found ::: for item number " + (i + 1));
                        }
                        if (edrOut.AmountDr > (double)userCheckerLimit.CheckerLimit ||
                            edrOut.AmountCr > (double)userCheckerLimit.CheckerLimit)
                        {
                            throw new Exception("Checker Limit Exceeded! Limit: " + userCheckerLimit.CheckerLimit + " ::: for item number " + (i + 1));
                        }
                        #endregion
                    }

                    #endregion
                    // Added only after every check for this item has passed.
                    list.Add(edrOut);
                }
                // In validate-only mode nothing is written; the batch and items above were built
                // just to run the checks.
                if (!isValidate)
                {
                    // The batch row goes first because the items need its id; an id of 0 is
                    // treated as failure before any item is written.
                    long createdBatchId = _batchRepo.CreateBatchOutwardForApiParser(newEntity, branch.BranchCode);
                    if (createdBatchId == 0)
                    {
                        throw new Exception("Batch creation failed.");
                    }
                    // Links every validated item to the new batch before the items are saved.
                    list.ForEach(x => x.BatchOutIdFK = createdBatchId);

                    // The maker and checker user ids are passed to the repository with the items.
                    if (!_batchRepo.CreateEdrOutwardListWithExtraData(list, defaultRoutingNo, makerUser.UserID, checkerUser.UserID))
                    {
                        // If item creation fails, the new batch and any items linked to it are
                        // removed, so no batch is left half-filled.
                        _batchRepo.DeleteBatchWithEdrOutItemList(createdBatchId);
                        throw new Exception("Item Creation Failed.");
                    }
                    // Success requires both a true result from the close call and a non-empty out
                    // list; an empty list is reported as "Empty Batch Deleted." with Success
                    // false.
                    if (_batchRepo.CloseOutwardBatchForApiparser(createdBatchId, out List<EdrOut> deleted_edrList))
                    {
                        response.Success = true;
                        if (deleted_edrList != null && deleted_edrList.Count > 0)
                        {
                            response.Message = "Items Successfully created.";
                            response.BatchId = createdBatchId;
                        }
                        else
                        {
                            response.Success = false;
                            throw new Exception("Empty Batch Deleted.");
                        }
                    }
                    else
                    {
                        response.Success = false;
                        throw new Exception("Batch Closing Error.");
                    }
                }
                else
                {
                    // Success is set before the throw, so the catch keeps it true and returns
                    // "Validation Success." as the message with BatchId 0.
                    response.Success = true;
                    throw new Exception("Validation Success.");
                }
            }
            catch (Exception ex)
            {
                // The inner exception's message is preferred when present, so repository errors
                // show their underlying cause. BatchId is reset so a failure never returns an id.
                response.Message = ex.InnerException != null ? ex.InnerException.Message : ex.Message;
                response.BatchId = 0;
            }

            return response;
        }

        /// <summary>
        /// The MailAddress constructor throws on malformed input, which is reported as invalid.
        /// </summary>
        private bool IsValidEmail(string email)
        {
            try
            {
                MailAddress address = new MailAddress(email);
                return address.Address == email;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true only when both names resolve to enum values and the repository's code list
        /// for that pair contains the code.
        /// </summary>
        private bool ValidateTransactionCode(string applicationType, string serviceClass, int transactionCode)
        {
            int drCr = -1;
            // The service class name is matched by name against TransactionType to get the
            // debit/credit value; a name with no match there leaves -1, and the method returns
            // false.
            if (Enum.IsDefined(typeof(TransactionType), serviceClass))
            {
                drCr = Convert.ToInt32(Enum.Parse(typeof(TransactionType), serviceClass));
            }

            int _applicationType = -1;
            // Looks up the payment type's numeric value from EftSecCode's name/value list; an
            // unknown name leaves -1.
            var list = DALUtilities.getNameValueFromEnum(typeof(EftSecCode));
            if (list != null && list.Count > 0)
            {
                var selectedEnum = list.Where(x => x.name.Equals(applicationType)).FirstOrDefault();
                if (selectedEnum != null)
                {
                    _applicationType = selectedEnum.value;
                }
            }
            // Created on the batch repository's DB, so code lookups share the same DB object as
            // the rest of the request.
            var applicationRepo = DAL.Repo.RepositoryBase.GetNew<ApplicationRepository>(_batchRepo.DB);

            if (_applicationType != -1 && drCr != -1)
            {
                var list1 = applicationRepo.GetTransactionCodesByApplicationTypeNDrCr((EftSecCode)_applicationType, drCr);

                if (list1.Any(x => x.Code == transactionCode))
                {
                    return true;
                }
            }
            // Reached when either lookup failed or no listed code matches.
            return false;
        }
    }
}
