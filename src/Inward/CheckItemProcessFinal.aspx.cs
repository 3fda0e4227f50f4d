/*
 * Shows one inward entry, picked by an id in the query string, so a checker can accept or return
 * it. On the first request Page_Load binds the return reasons. FillEdrInfo then loads the item,
 * fills the receiver and originator grids, rebinds the reason list to suit the item, and shows any
 * maker reason and any related return or notification-of-change items. The id reaches postbacks
 * through the hidden cheque_id field. There ProcessEdrItem reloads the item, checks its status,
 * type and checker access again, then updates its status and writes a log entry. Results and
 * errors all go to one panel through ShowMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using System.Web.UI;
using System.Web;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class CheckItemProcessFinal : SecuredPage
    {
        /// <summary>
        /// The other two repositories are obtained from this repository's DB member in the
        /// constructor, so it must exist first, and the field initialiser runs before the
        /// constructor body.
        /// </summary>
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;

        protected CheckItemProcessFinal()
        {
            BypassChecking = true;
            _branchRepo = _inTrxRepo.DB.GetNew<BranchRepo>();
            _appRepo = _inTrxRepo.DB.GetNew<ApplicationRepository>();

        }
        /// <summary>
        /// Items are shown and processed only while their Status equals this value, and both
        /// FillEdrInfo and ProcessEdrItem compare against it.
        /// </summary>
        private const int StatusToCheck = 14;


        protected void Page_Load(object sender, EventArgs e)
        {
            // This resets on every request, so a message set through ShowMessage lasts for one
            // response only.
            PanelError.Visible = false;
            // Without the id in the query string the page stops here and leaves every grid
            // unbound.
            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            // Only the first request fills the view; the button postbacks rely on view state and
            // the hidden cheque_id field instead.
            if (!IsPostBack)
            {
                Response.Cache.SetNoStore();
                // FillEdrInfo replaces this binding whenever the item passes the status check, so
                // this list stands only when the item is missing or has the wrong status.
                comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB RETURN CODES").ToList();
                comboRejectReasons.DataBind();
                long edrInId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(edrInId);
                // The setting is compared as a string, so any value other than exactly "false"
                // skips the access check.
                if (Settings.MakerCanCheck == "false")
                {
                    if (!_inTrxRepo.IsCheckerAccessible(edrInId, UserName))
                    {
                        ActionPanel.Visible = false;
                        ShowMessage(true, "You can't check this item.");
                    }
                }
            }
        }

        private void FillEdrInfo(long edrInId)
        {
            // Both lists are bound to their grids at the end whatever the outcome, so error rows
            // appear in the same grids as the normal details.
            var rowsReceiver = new List<NameValue>();
            var rowsOriginator = new List<NameValue>();
            chequecount.Text = "Showing " + "";
            bool isOriginal = false;
            var edrIn = _inTrxRepo.GetSingleTrx(edrInId);
            if (edrIn == null)
            {
                rowsReceiver.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                rowsOriginator.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else
            {
                if (edrIn.Status != StatusToCheck)
                {
                    // Only the receiver grid gets this error, and the originator grid is bound
                    // empty.
                    rowsReceiver.Add(new NameValue { Name = "Error", Value = "Invalid Status of Item. Please refresh the item list." });
                }
                else
                {
                    batchno.Text = "Batch No: " + edrIn.BatchNumber + " ID= " + edrIn.BatchInId;
                    // A type with no case leaves LabelItemType as it was, and the empty catch lets
                    // the remaining details load even if the cast or property reads throw.
                    try
                    {
                        LabelTraceNumber.Text = edrIn.TraceNumber;
                        switch ((ItemType)edrIn.ItemType)
                        {
                            case ItemType.In:
                                LabelItemType.Text = "Original Inward Item";
                                // Only original inward items keep the action buttons; the
                                // !isOriginal check near the end hides them for every other type.
                                isOriginal = true;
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
                    catch (Exception)
                    {
                    }
                    // The id is stored in the hidden field so ProcessEdrItem can read it on
                    // postback, where the query string is not consulted.
                    cheque_id.Value = edrInId.ToString();
                    // Bank details are found by the first three characters of the routing number,
                    // so "1234567" looks up "123".
                    var bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edrIn.ReceivingBankRt.Substring(0, 3));
                    rowsReceiver.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                    rowsReceiver.Add(new NameValue { Name = "Routing No", Value = edrIn.ReceivingBankRt });
                    rowsReceiver.Add(new NameValue { Name = "Receiver", Value = edrIn.ReceiverName });
                    rowsReceiver.Add(new NameValue { Name = "Service Class", Value = edrIn.ServiceClassCode });
                    rowsReceiver.Add(new NameValue { Name = "Account No", Value = edrIn.DfiAccountNumber });
                    bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edrIn.OrigBank.Substring(0, 3));
                    rowsOriginator.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                    rowsOriginator.Add(new NameValue { Name = "Short Name", Value = bankDetail.ShortName });
                    rowsOriginator.Add(new NameValue { Name = "Company Name", Value = edrIn.CompanyName });
                    rowsOriginator.Add(new NameValue { Name = "CompanyId", Value = edrIn.CompanyId });
                    rowsOriginator.Add(new NameValue { Name = "Payment Info", Value = edrIn.PaymentInfo });
                    rowsOriginator.Add(new NameValue { Name = "AmountCr", Value = edrIn.AmountCr + " " + edrIn.CurrencyStr });
                    rowsOriginator.Add(new NameValue { Name = "AmountDr", Value = edrIn.AmountDr + " " + edrIn.CurrencyStr });
                    // This application-wide dictionary is keyed by return reason code, and the
                    // lookups below index it directly, so a code it lacks raises
                    // KeyNotFoundException.
                    var reasons =
                        (Dictionary<string, ReturnReason>)
                        Application[Settings.RETURN_REASONS];
                    // Items with a parent get the contested dishonoured reason group with no
                    // placeholder. All others get the standard return codes headed by a "000"
                    // placeholder, which ProcessEdrItem refuses.
                    if (edrIn.ParentEdrIn != null)
                    {
                        comboRejectReasons.DataSource =
                            _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
                        comboRejectReasons.DataBind();
                    }
                    else
                    {
                        var listR = new List<ReturnReason> { new ReturnReason { Message = "Select a reason", Code = "000" } };
                        listR.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                        comboRejectReasons.DataSource = listR;
                        comboRejectReasons.DataBind();
                    }
                    // A reason chosen by the maker is shown in its own grid and preselected. The
                    // empty catch keeps the page loading when that code is not among the bound
                    // options.
                    if (!string.IsNullOrEmpty(edrIn.MakerReturnReason))
                    {
                        var rr = reasons[edrIn.MakerReturnReason];
                        var l = new List<NameValue>
                                 { new NameValue { Name = "Return Reason Code", Value = rr.Code },
                                   new NameValue { Name = "Return Reason", Value = rr.Message }
                                 };
                        gridviewMakerReturn.DataSource = l;
                        gridviewMakerReturn.DataBind();
                        try
                        {
                            comboRejectReasons.SelectedValue = rr.Code;
                        }
                        catch
                        {
                        }
                    }

                    // The result maps each related ItemType to an id, where 0 means no such item;
                    // a non-zero id is loaded to show its return reason or change code.
                    var relevantItemsEdrIn = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);

                    if (relevantItemsEdrIn[ItemType.OR] != 0)
                    {
                        tableReturnEntry.Visible = true;
                        var edrInOR = _inTrxRepo.GetEdrInById(relevantItemsEdrIn[ItemType.OR]);
                        var reasonOR = reasons[edrInOR.ReturnReason];
                        var lOR = new List<NameValue>
                                 { new NameValue { Name = "Return Reason Code", Value = reasonOR.Code },
                                   new NameValue { Name = "Transaction Type", Value = reasonOR.Group },
                                   new NameValue { Name = "Return Reason", Value = reasonOR.Message }
                                 };
                        gridviewReturnGenerated.DataSource = lOR;
                        gridviewReturnGenerated.DataBind();

                    }
                    // Dishonoured and contested dishonoured returns only reveal the return table;
                    // no grid is bound for them here.
                    if (relevantItemsEdrIn[ItemType.IDR] != 0)
                    {
                        tableReturnEntry.Visible = true;
                    }
                    if (relevantItemsEdrIn[ItemType.OCDR] != 0)
                    {
                        tableReturnEntry.Visible = true;
                    }
                    if (relevantItemsEdrIn[ItemType.ONOC] != 0)
                    {
                        tableNOC.Visible = true;
                        var edrInONOC = _inTrxRepo.GetEdrInById(relevantItemsEdrIn[ItemType.ONOC]);
                        var changeCode = DALUtilities.GetChangeCodesFromApp(Application, edrInONOC.ChangeCode);
                        var lOR = new List<NameValue>
                                 { new NameValue { Name = "Change Code", Value = changeCode.Code },
                                   new NameValue { Name = "Message", Value = changeCode.Message },
                                 };
                        gridviewNOCGenerated.DataSource = lOR;
                        gridviewNOCGenerated.DataBind();

                    }
                    // A refused notification of change only reveals the NOC table, without binding
                    // its grid.
                    if (relevantItemsEdrIn[ItemType.IRNOC] != 0)
                    {
                        tableNOC.Visible = true;
                    }
                    // Accept, Return and Send NOC are hidden for any type other than an original
                    // inward item, which matches the type check in ProcessEdrItem.
                    if (!isOriginal)
                    {
                        Return.Visible = false;
                        ButtonSendNOC.Visible = false;
                        Accept.Visible = false;
                    }
                }
            }
            gridviewReceiver.DataSource = rowsReceiver;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = rowsOriginator;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// The Accept and Return buttons share this handler and are told apart by the sender's ID.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
				var btn = (Button)sender;
                long edrInID = Convert.ToInt64(cheque_id.Value);
                var edrIn = _inTrxRepo.GetSingleTrx(edrInID);
                // The item is reloaded and checked again on the click because its status may have
                // changed since the page was rendered. Only an original inward item at the checked
                // status goes on.
                if (edrIn == null || edrIn.Status != StatusToCheck || (ItemType)edrIn.ItemType != ItemType.In)
                {
                    ShowMessage(true, "Invalid Status of Item. Please refresh the item list.");
                    return;
                }
                // This repeats the page-load access rule, since a postback still reaches this
                // handler whether or not the actions were hidden.
                if (Settings.MakerCanCheck == "false" && !_inTrxRepo.IsCheckerAccessible(edrInID, UserName))
                {
                    ShowMessage(true, "You can't check this item.");
                    return;
                }
                if (btn.ID == "Accept")
                {
                    // Accepting moves the item to NewItem and logs text such as "42: Honored"
                    // under Inward_Check.
                    _inTrxRepo.UpdateEdrStatus(edrInID, EFTInStatus.NewItem);
                    _inTrxRepo.AddLog(edrInID + ": Honored", ActionType.Inward_Check, UserName);
                    ShowMessage(true, "Item is accepted.");
                }
                else if (btn.ID == "Return")
                {
                    // The "000" placeholder is bound only for items without a parent, so those
                    // items must have a real reason chosen.
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }
                    // The return stores the selected reason code and passes DateTime.MinValue and
                    // 0 for the remaining arguments.
                    _inTrxRepo.UpdateEdrStatus(edrInID, EFTInStatus.InwardCheckerReturnedFinal, comboRejectReasons.SelectedValue, DateTime.MinValue, 0);
                    // The log records the id followed by the visible text of the chosen reason
                    // rather than its code.
                    _inTrxRepo.AddLog(edrInID + ": " + comboRejectReasons.SelectedItem.Text, ActionType.Inward_Check, UserName);
                    ShowMessage(true, "Item marked as return.");
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a hidden id that is not numeric, is shown in the message
                // panel instead of propagating.
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Detaches both detail grids from their data sources without calling DataBind.
        /// </summary>
        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        /// <summary>
        /// A single panel carries both errors and confirmations such as "Item is accepted.", and
        /// Page_Load hides it again on the next request.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

    }



}
