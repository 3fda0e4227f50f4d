/*
 * Shows one inward EFT entry to a checker and lets them accept it or mark it for return. On the
 * first GET, Page_Load reads the item ID from the query string and calls FillEdrInfo, which builds
 * the receiver and originator grids, the related return and NOC panels, and the reason list. It
 * hides the actions when checker access is refused. A later Accept or Return click runs
 * ProcessEdrItem, which reloads the item by the ID kept in the hidden cheque_id field, rejects
 * items in a finished status, then updates the status and writes a log. The three repositories are
 * built over the same DB object.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI.WebControls;
using Allavo.Bacps.CbsMiddleware.CbsProviderProxy.Types.TALLATOR;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class CheckItemProcessFinal140 : SecuredPage
    {
        /// <summary>
        /// Set at field initialisation, so its DB already exists when the constructor builds the
        /// other two repositories from it.
        /// </summary>
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private readonly BranchRepo _branchRepo;
        private readonly ApplicationRepository _appRepo;
        /// <summary>
        /// FillEdrInfo shows full details only for these two statuses; any other status gets an
        /// error row instead.
        /// </summary>
        private readonly ReadOnlyCollection<int> StatusToCheck = new ReadOnlyCollection<int>(new[] { (int)EFTInStatus.WaitingForChecker, (int)EFTInStatus.NOCSentToChecker });
        
        protected CheckItemProcessFinal140()
        {
            BypassChecking = true;
            // Passing _inTrxRepo.DB here makes branch and application reads go through the same
            // data object as the transaction reads.
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Reset on every request, so a message appears only on the request that called
            // ShowMessage.
            PanelError.Visible = false;
            // Without an ID nothing is loaded; on postbacks nothing is rebound, so the reason
            // chosen in comboRejectReasons survives until ProcessEdrItem reads it.
            if (Page.Request.QueryString[Settings.EDR_ID] == null)
                return;

            if (IsPostBack) return;
            
            // Keeps the browser from storing the page, so going back re-requests it instead of
            // showing stale status.
            Response.Cache.SetNoStore();

            // Only a default binding; FillEdrInfo rebinds this list when the item exists and has a
            // checkable status.
            comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB RETURN CODES").ToList();
            comboRejectReasons.DataBind();

            // A non-numeric ID makes Convert.ToInt64 throw; nothing in this method catches it.
            var edrInId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
            FillEdrInfo(edrInId);

            // MakerCanCheck is compared as the exact string "false"; any other value skips the
            // access test. The details stay visible and only ActionPanel is hidden.
            if (Settings.MakerCanCheck == "false" && !_inTrxRepo.IsCheckerAccessible(edrInId, UserName))
            {
                ActionPanel.Visible = false;
                ShowMessage(true, "You can't check this item.");
            }
        }
        /// <summary>
        /// Gathers rows into two lists and binds both grids at the end on every path, so a missing
        /// item still renders one error row per grid. Only an ItemType.In item keeps the action
        /// buttons.
        /// </summary>
        private void FillEdrInfo(long edrInId)
        {
            var receiver = new List<NameValue>();
            var originator = new List<NameValue>();
            chequecount.Text = "Showing ";
            var needSomeAction = false;

            var edr = _inTrxRepo.GetSingleTrxWithCBSInfo(edrInId);

            if (edr == null)
            {
                receiver.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                originator.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else if (!StatusToCheck.Any(x => x == edr.Status))
            {
                ButtonSendNOC.Visible = false;
                receiver.Add(new NameValue { Name = "Error", Value = "Invalid Status of Item. Please refresh the item list." });
            }
            else
            {
                batchno.Text = "Batch No: " + edr.BatchNumber + " ID= " + edr.BatchInId;
                try
                {
                    LabelTraceNumber.Text = edr.TraceNumber;

                    // An item type not listed here leaves LabelItemType unchanged and
                    // needSomeAction false, which hides all actions further down.
                    switch ((ItemType)edr.ItemType)
                    {
                        case ItemType.In:
                            LabelItemType.Text = "Original Inward Item";
                            needSomeAction = true;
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
                catch(Exception) { }

                // The hidden field carries the ID into the postback, where ProcessEdrItem reads it
                // instead of the query string.
                cheque_id.Value = edrInId.ToString();
                bank_code.Value = edr.BankCode;
                
                // The first three characters of the routing number select the bank, e.g.
                // "123456789" looks up "123". A value shorter than three characters makes
                // Substring throw.
                BankDetail bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.ReceivingBankRt.Substring(0, 3));

                receiver.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                receiver.Add(new NameValue { Name = "Routing No", Value = edr.ReceivingBankRt });
                receiver.Add(new NameValue { Name = "Receiver", Value = edr.ReceiverName });
                receiver.Add(new NameValue { Name = "Service Class", Value = edr.ServiceClassCode });
                receiver.Add(new NameValue { Name = "A/C Title", Value = edr.AccountTitle });
                receiver.Add(new NameValue { Name = "Account No", Value = edr.DfiAccountNumber });
                // The balance row appears only for debit items. It falls back to "N/A" when CBS
                // integration is off, when the query returns null, or when it throws.
                if (edr.AmountDr > 0)
                {
                    string balance = "N/A";
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        try
                        {
                            TallatorBalanceQueryResponse response = CbsMiddlewareRepository.QueryBalance(edr.DfiAccountNumber, edr.BranchCode);
                            if (response != null)
                                balance = response.AccountBalance.ToString();
                            else
                                balance = "N/A";
                        }
                        catch (Exception)
                        {
                            balance = "N/A";
                        }
                    }
                    receiver.Add(new NameValue { Name = "Balance", Value = balance });
                }
                
                bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.OrigBank.Substring(0, 3));
                
                originator.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                originator.Add(new NameValue { Name = "Short Name", Value = bankDetail.ShortName });
                originator.Add(new NameValue { Name = "Company Name", Value = edr.CompanyName });
                originator.Add(new NameValue { Name = "CompanyId", Value = edr.CompanyId });
                originator.Add(new NameValue { Name = "Payment Info", Value = edr.PaymentInfo });
                originator.Add(new NameValue { Name = "AmountCr", Value = edr.AmountCr + " " + edr.CurrencyStr });
                originator.Add(new NameValue { Name = "AmountDr", Value = edr.AmountDr + " " + edr.CurrencyStr });


                // An Application-level dictionary keyed by reason code; a code missing from it
                // makes the indexers below throw KeyNotFoundException.
                var returnReasons = (Dictionary<string, ReturnReason>)Application[Settings.RETURN_REASONS];


                // Items with a parent get the contested dishonoured reasons with no placeholder.
                // Other items get a "000" placeholder first, which ProcessEdrItem refuses.
                if (edr.ParentEdrIn.HasValue)
                {
                    comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
                    comboRejectReasons.DataBind();
                }
                else
                {
                    var rReasons = new List<ReturnReason> { new ReturnReason { Message = "Select a reason", Code = "000" } };
                    rReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                    comboRejectReasons.DataSource = rReasons;
                    comboRejectReasons.DataBind();
                }
                


                // Shows the maker's reason and preselects it. If the code is not in the bound
                // list, setting SelectedValue throws; the exception is swallowed and the default
                // selection stays.
                if (!string.IsNullOrEmpty(edr.MakerReturnReason))
                {
                    var rr = returnReasons[edr.MakerReturnReason]; 
                    var data = new List<NameValue>
                               {
                                   new NameValue{Name="Return Reason Code", Value=rr.Code},
                                   new NameValue{Name="Return Reason", Value=rr.Message},
                               };
                    gridviewMakerReturn.DataSource = data;
                    gridviewMakerReturn.DataBind();

                    try
                    {
                        comboRejectReasons.SelectedValue = rr.Code;
                    }
                    catch { }
                }

                // Maps each related item type to the ID of its linked entry, where 0 means none
                // exists.
                var relevantItems = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);

                // Only the OR and ONOC links load details into grids; IDR, OCDR and IRNOC only
                // make their table visible.
                if (relevantItems[ItemType.OR] != 0)
                {
                    tableReturnEntry.Visible = true;
                    var item = _inTrxRepo.GetEdrInById(relevantItems[ItemType.OR]);
                    ReturnReason rr = returnReasons[item.ReturnReason];
                    var data = new List<NameValue>
                                {
                                   new NameValue{Name="Return Reason Code", Value=rr.Code},
                                   new NameValue{Name="Transaction Type", Value=rr.Group},
                                   new NameValue{Name="Return Reason", Value=rr.Message},
                                };
                    gridviewReturnGenerated.DataSource = data;
                    gridviewReturnGenerated.DataBind();
                }
                if (relevantItems[ItemType.IDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }
                if (relevantItems[ItemType.OCDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }

                
                if (relevantItems[ItemType.ONOC] != 0)
                {
                    tableNOC.Visible = true;
                    EdrIn item = _inTrxRepo.GetEdrInById(relevantItems[ItemType.ONOC]);
                    ChangeCode cc = DALUtilities.GetChangeCodesFromApp(Application, item.ChangeCode);
                    var data = new List<NameValue>
                                {
                                   new NameValue{Name="Change Code", Value=cc.Code},
                                   new NameValue{Name="Message", Value=cc.Message},
                                };
                    gridviewNOCGenerated.DataSource = data;
                    gridviewNOCGenerated.DataBind();
                }
                if (relevantItems[ItemType.IRNOC] != 0)
                {
                    tableNOC.Visible = true;
                }


                // Generated returns and NOCs are display-only, so all three action buttons are
                // removed.
                if (!needSomeAction)
                {
                    Return.Visible = false;
                    ButtonSendNOC.Visible = false;
                    Accept.Visible = false;
                }
            }
            gridviewReceiver.DataSource = receiver;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = originator;
            gridviewOriginator.DataBind();
        }
        /// <summary>
        /// Shared click handler for Accept and Return, told apart by the button's ID. The item and
        /// the checker access are re-checked here because the state may have changed since the page
        /// was rendered.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                var button = (Button)sender;
                // A non-numeric hidden value throws here and ends up in the catch block's message.
                var id = Convert.ToInt64(cheque_id.Value);
                EdrIn edr = _inTrxRepo.GetEdrInById(id);
                if (edr == null)
                {
                    ShowMessage(true, "Item not found.");
                    return;
                }
                if (Settings.MakerCanCheck == "false" && !_inTrxRepo.IsCheckerAccessible(id, UserName))
                {
                    ShowMessage(true, "You can't check this item.");
                    return;
                }
                // Only New, Honored and ReadyForReturn block the action; StatusToCheck is not
                // re-tested, so every other status passes.
                if (edr.Status == (int)EFTInStatus.New)
                {
                    ShowMessage(true, "Item already Marked as New.");
                    return;
                }
                if (edr.Status == (int)EFTInStatus.Honored)
                {
                    ShowMessage(true, "Item already Accepted.");
                    return;
                }
                if (edr.Status == (int)EFTInStatus.ReadyForReturn)
                {
                    ShowMessage(true, "Item already marked as Return.");
                    return;
                }

                if (button.ID == "Accept")
                {
                    // The CBS authorisation runs before the status update, so a CBS failure
                    // returns with the item's status untouched.
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        try
                        {
                            CbsMiddlewareRepository.SendInwardAuthorizationRequest(edr.EdrInId.ToString(), edr.Branch.BranchCode);
                        }
                        catch (Exception exc)
                        {
                            ShowMessage(true, "Problem in CBS ::: " + exc.Message);
                            return;
                        }
                    }

                    _inTrxRepo.UpdateEdrStatus(id, EFTInStatus.InwardCheckerAccepted);
                    // The log text is the item ID followed by ": Honored".
                    _inTrxRepo.AddLog(id + ": Honored", ActionType.Inward_Check, UserName);
                    ShowMessage(true, "Item is accepted.");
                }
                else if (button.ID == "Return")
                {
                    // "000" is the "Select a reason" placeholder added in FillEdrInfo.
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    // Passes the selected reason code with DateTime.MinValue and 0 as the
                    // remaining arguments.
                    _inTrxRepo.UpdateEdrStatus(id, EFTInStatus.InwardCheckerReturnedFinal, comboRejectReasons.SelectedValue, DateTime.MinValue, 0);
                    // Logs the displayed text of the chosen reason, not its code.
                    _inTrxRepo.AddLog(id + ": " + comboRejectReasons.SelectedItem.Text, ActionType.Inward_Check, UserName);
                    ShowMessage(true, "Item marked as return.");
                }

            }
            catch (Exception exception)
            {
                // Any exception from the steps above, including repository and conversion errors,
                // is shown as its raw message in the error panel.
                ShowMessage(true, exception.Message);
            }
        }
        /// <summary>
        /// Only clears DataSource without calling DataBind, so the rendered grids keep their rows
        /// until they are bound again.
        /// </summary>
        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }
        /// <summary>
        /// The single way messages reach the user; it always sets the text, and the flag controls
        /// the panel's visibility.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }
    }
}
