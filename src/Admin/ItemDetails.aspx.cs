/*
 * Renders a read-only detail view of one EFT item chosen by query-string id and type. Page_Load
 * routes the request to the outward or inward filler, which each load one transaction record and
 * turn it into name/value rows for a receiver grid and an originator grid. The inward filler also
 * builds a return panel from the branch-change log and a return-reason lookup table kept in
 * application state. All three repositories share one database context, so every lookup on a
 * request goes through the same connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Image = System.Web.UI.WebControls.Image;

namespace EFT_Proj.Admin
{
    public partial class ItemDetails : SecuredPage
    {
        /// <summary>
        /// Owns the database context; the constructor hands its DB to the other repositories, so
        /// this field must be initialised before them.
        /// </summary>
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private readonly BranchRepo _branchRepo;
        private readonly LogRepository logRepo;
        private readonly ApplicationRepository _appRepo;

        /// <summary>
        /// Builds the branch, application and log repositories on the transaction repository's DB,
        /// so their queries use the same context as the item lookups.
        /// </summary>
        protected ItemDetails()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
            logRepo = RepositoryBase.GetNew<LogRepository>(_inTrxRepo.DB);
        }

        /// <summary>
        /// PanelError is hidden on every request, and nothing is filled unless the query string
        /// carries an EDR_ID. Data is bound only on the first load, because postbacks rely on the
        /// grids' view state.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            PanelError.Visible = false;
            if (Page.Request.QueryString[Settings.EDR_ID] == null)
                return;
            if (!IsPostBack)
            {
                // Turns off response caching so a browser does not keep a stored copy of the
                // transaction details.
                Response.Cache.SetNoStore();

                var edrId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                var type = Page.Request.QueryString[Settings.TYPE];

                // Type "0" or "1" selects the outward table and "10" or "11" the inward table; any
                // other type value leaves the grids unbound and the page empty.
                if (type == "0" || type == "1")
                    FillEdrOutInfo(edrId);
                else if (type == "10" || type == "11")
                    FillEdrInInfo(edrId);
            }
        }

        /// <summary>
        /// Loads an outward item and binds its receiver and originator rows; if no record matches,
        /// each grid gets a single Error row holding the requested id. The return panel is always
        /// hidden for outward items.
        /// </summary>
        private void FillEdrOutInfo(long edrOutId)
        {
            var receiverInfo = new List<NameValue>();
            var originatorInfo = new List<NameValue>();

            var trx = _inTrxRepo.GetSingleTrxOut(edrOutId);

            if (trx==null)
            {
                receiverInfo.Add(new NameValue{Name = "Error", Value = "No Item Found; ID="+edrOutId});
                originatorInfo.Add(new NameValue{Name = "Error", Value = "No Item Found; ID="+edrOutId});
            }
            else
            {
                // Title and batch label join the record's ids and trace number; the batch label
                // holds a literal <br> so the settlement date appears on its own line.
                Title = "EFT_Outward_Item_id_" + trx.EdrOutId + "_trace_" + trx.TraceNumber;
                batchno.Text = "Batch No: "+trx.BatchNumberOut+" : ID= "+trx.BatchOutId
                    +"<br> Settlement Date: "+trx.SettlementDate.ToString("dd-MMM-yyyy");

                // An exception while the trace number and item-type labels are set is dropped, so
                // the rest of the page is still filled; a type with no matching case leaves
                // LabelItemType unchanged.
                try
                {
                    LabelTraceNumber.Text = trx.TraceNumber;
                    switch ((ItemType) trx.ItemType)
                    {
                        case ItemType.Out:
                            LabelItemType.Text = "Outward Item";
                            break;
                        case ItemType.OR:
                            LabelItemType.Text = "Generated Return for Original Inward Item";
                            break;
                        case ItemType.IDR:
                            LabelItemType.Text = "Inward Dishonoured Return Item from OB";
                            break;
                        case ItemType.OCDR:
                            LabelItemType.Text = "Generated Contested Dishonoured Return";
                            break;
                        case ItemType.ONOC:
                            LabelItemType.Text = "Generated Notification of Change";
                            break;
                        case ItemType.IRNOC:
                            LabelItemType.Text = "Generated Refused Notification of Change";
                            break;
                    }
                }
                catch (Exception) { }


                // Stores the item id in a hidden field so client script and postbacks can find
                // which item is shown.
                cheque_id.Value = edrOutId.ToString();
                // Bank details are looked up by the first three characters of the routing number;
                // for example, a routing number beginning 123 looks up bank code 123.
                BankDetail info = _branchRepo.GetBankDetailFromApplication(Application, trx.ReceivingBankRt.Substring(0, 3));
                
                receiverInfo.Add(new NameValue { Name = "Bank Name", Value = info.Name });
                receiverInfo.Add(new NameValue { Name = "Branch Name", Value = trx.BranchCommon });
                receiverInfo.Add(new NameValue { Name = "Routing No", Value = trx.ReceivingBankRt });
                receiverInfo.Add(new NameValue { Name = "Service Class", Value = trx.ServiceClassCode });
                receiverInfo.Add(new NameValue { Name = "Receiver", Value = trx.ReceiverName });
                receiverInfo.Add(new NameValue { Name = "Account No", Value = trx.DfiAccountNumber });


                BankDetail originatorBank = _branchRepo.GetBankDetailFromApplication(Application, trx.OrigBank.Substring(0, 3));

                originatorInfo.Add(new NameValue { Name = "Bank Name", Value = originatorBank.Name });
                // The originator branch comes from BranchName, while the receiver branch above
                // uses BranchCommon.
                originatorInfo.Add(new NameValue { Name = "Branch Name", Value = trx.BranchName });
                originatorInfo.Add(new NameValue { Name = "Company Name", Value = trx.CompanyName });
                originatorInfo.Add(new NameValue { Name = "CompanyId", Value = trx.CompanyId });
                originatorInfo.Add(new NameValue { Name = "Payment Info", Value = trx.PaymentInfo });
                originatorInfo.Add(new NameValue { Name = "Entry Desc", Value = trx.CompanyEntryDesc });
                originatorInfo.Add(new NameValue { Name = "Sender Name", Value = trx.SenderName });
                originatorInfo.Add(new NameValue { Name = "Acc From", Value = trx.AccountFrom });
                // Amounts are shown as their default string form with the currency suffix Tk
                // appended, beside the amount in words.
                originatorInfo.Add(new NameValue { Name = "Amount Credit", Value = trx.AmountCr + "Tk" });
                originatorInfo.Add(new NameValue { Name = "In Word", Value = trx.amountInWordCr });
                originatorInfo.Add(new NameValue { Name = "Amount Debit", Value = trx.AmountDr + "Tk" });
                originatorInfo.Add(new NameValue { Name = "In Word", Value = trx.amountInWordDr });

                panelReturn.Visible = false;
            }

            gridviewReceiver.DataSource = receiverInfo;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = originatorInfo;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Loads an inward item the same way as the outward filler and adds a return panel with any
        /// branch-change log entry and the mapped return reason.
        /// </summary>
        private void FillEdrInInfo(long edrInId)
        {
            var receiverInfo = new List<NameValue>();
            var originatorInfo = new List<NameValue>();

            var trx = _inTrxRepo.GetSingleTrx(edrInId);

            if (trx == null)
            {
                receiverInfo.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                originatorInfo.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else
            {
                Title = "EFT_Inward_Item_id_" + trx.EdrInId + "_trace_" + trx.TraceNumber;
                batchno.Text = "Batch No: " + trx.BatchNumber + " : ID= " + trx.BatchInId
                    + "<br> Business Date: " + trx.SettlementDate.ToString("dd-MMM-yyyy");

                try
                {
                    LabelTraceNumber.Text = trx.TraceNumber;
                    // This switch also has an In case, because records in the inward table can
                    // carry the inward item type.
                    switch ((ItemType)trx.ItemType)
                    {
                        case ItemType.Out:
                            LabelItemType.Text = "Outward Item";
                            break;
                        case ItemType.In:
                            LabelItemType.Text = "Inward Item";
                            break;
                        case ItemType.OR:
                            LabelItemType.Text = "Generated Return for Original Inward Item";
                            break;
                        case ItemType.IDR:
                            LabelItemType.Text = "Inward Dishonoured Return Item from OB";
                            break;
                        case ItemType.OCDR:
                            LabelItemType.Text = "Generated Contested Dishonoured Return";
                            break;
                        case ItemType.ONOC:
                            LabelItemType.Text = "Generated Notification of Change";
                            break;
                        case ItemType.IRNOC:
                            LabelItemType.Text = "Generated Refused Notification of Change";
                            break;
                    }
                }
                catch (Exception) { }



                cheque_id.Value = edrInId.ToString();
                // For an IDR item the bank is found from RoutingNumber; every other type uses
                // ReceivingBankRt. In both cases the first three characters act as the bank code.
                BankDetail info = trx.ItemType == (int)ItemType.IDR ? _branchRepo.GetBankDetailFromApplication(Application, trx.RoutingNumber.Substring(0, 3)) : _branchRepo.GetBankDetailFromApplication(Application, trx.ReceivingBankRt.Substring(0, 3));

                receiverInfo.Add(new NameValue { Name = "Bank Name", Value = info.Name });
                receiverInfo.Add(new NameValue { Name = "Branch Name", Value = trx.BranchName });
                // The routing number shown comes from the bank detail that was looked up, not from
                // the transaction record.
                receiverInfo.Add(new NameValue { Name = "Routing No", Value = info.RoutingNo });
                receiverInfo.Add(new NameValue { Name = "Service Class", Value = trx.ServiceClassCode });
                receiverInfo.Add(new NameValue { Name = "Receiver", Value = trx.ReceiverName });
                receiverInfo.Add(new NameValue { Name = "Account No", Value = trx.DfiAccountNumber });

                // info is reused for the originating bank, looked up from the first three
                // characters of OrigBank.
                info = _branchRepo.GetBankDetailFromApplication(Application, trx.OrigBank.Substring(0, 3));
                originatorInfo.Add(new NameValue { Name = "Bank Name", Value = info.Name });
                originatorInfo.Add(new NameValue { Name = "Company Name", Value = trx.CompanyName });
                originatorInfo.Add(new NameValue { Name = "CompanyId", Value = trx.CompanyId });
                originatorInfo.Add(new NameValue { Name = "Payment Info", Value = trx.PaymentInfo });
                originatorInfo.Add(new NameValue { Name = "Entry Desc", Value = trx.CompanyEntryDesc });
                originatorInfo.Add(new NameValue { Name = "Amount Credit", Value = trx.AmountCr + "Tk" });
                originatorInfo.Add(new NameValue { Name = "In Word", Value = trx.amountInWordCr });
                originatorInfo.Add(new NameValue { Name = "Amount Debit", Value = trx.AmountDr + "Tk" });
                originatorInfo.Add(new NameValue { Name = "In Word", Value = trx.amountInWordDr });

                panelReturn.Visible = false;

                var returnItems = new List<NameValue>();

                // The branch-change log is keyed by the item id as a string; a row is added only
                // when the log returns a non-empty value.
                var branchChange = logRepo.GetBenefBranchChangeLog(trx.EdrInId.ToString());

                if (!string.IsNullOrEmpty(branchChange))
                {
                    returnItems.Add(new NameValue
                    {
                        Name = "Branch Change",
                        Value = branchChange
                    });
                }

                // The return-reason map is read from application state, so it must be loaded there
                // under RETURN_REASONS before this page runs.
                var mapCodes = (Dictionary<string, ReturnReason>)this.Application[Settings.RETURN_REASONS];

                // An IDR item carries the reason it was returned with, while other inward items
                // use the reason entered by the maker.
                var code = trx.ItemType == (int)ItemType.IDR ? trx.ReturnReason : trx.MakerReturnReason;

                    
                // A blank code is replaced with "-" so it still works as a dictionary key; a
                // reason is shown only if the map holds an entry for "-".
                if (string.IsNullOrWhiteSpace(code)) code = "-"; 

                    if (mapCodes.ContainsKey(code))
                    {
                        var reason = mapCodes[code];
                        // A key mapped to null adds no row.
                        if (reason != null)
                            returnItems.Add(new NameValue
                            {
                                Name = "Return Reason",
                                Value = reason.Message
                            });
                    }

                // The panel is made visible for every inward item that was found, even when
                // returnItems is empty; in that case the grid binds an empty list.
                panelReturn.Visible = true;
                gridviewReturnGenerated.DataSource = returnItems;
                gridviewReturnGenerated.DataBind();

            }

            gridviewReceiver.DataSource = receiverInfo;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = originatorInfo;
            gridviewOriginator.DataBind();
        }


        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
