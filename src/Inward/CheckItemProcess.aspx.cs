/*
 * Shows one inward EFT item, chosen by the EDR_ID query value, so a maker can accept it or mark it
 * as returned. On the first GET, FillEdrInfo loads the item once. It fills the receiver and
 * originator grids, shows any return or notification-of-change items already linked to it, and
 * stores its id in the hidden cheque_id field. Postbacks rebuild none of this. ProcessEdrItem
 * reads the hidden id back and updates the item's status and log, while ddlRejectChanged shows or
 * hides the date-of-death input for the reasons that need it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class CheckItemProcess : SecuredPage
    {
        /// <summary>
        /// Only items whose Status equals this value are shown for checking; any other status gets
        /// an error row instead of the item's details.
        /// </summary>
        private const int StatusToCheck = 0;

        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;

        protected CheckItemProcess()
        {
            BypassChecking = true;
            // The branch and application repositories are built from the DB of _inTrxRepo, so all
            // three repositories work through the same object.
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden on every request so that an error or confirmation appears only on the
            // postback whose handler calls ShowMessage.
            PanelError.Visible = false;

            // Without an item id the page renders with empty grids and an unbound reasons list.
            if (this.Page.Request.QueryString[Settings.EDR_ID] == null)
                return;

            // Runs only on the first GET; on postbacks the grids, labels and hidden id keep their
            // values through view state.
            if (!IsPostBack)
            {
                // A placeholder with code 000 heads the list, and ProcessEdrItem refuses a Return
                // while 000 is selected. FillEdrInfo rebinds this list for a found item, so this
                // binding stays only when the item is missing or has the wrong status.
                var lstReturnReasons = new List<ReturnReason>() { new ReturnReason() { Message = "Select a reason", Code = "000" } };
                lstReturnReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                comboRejectReasons.DataSource = lstReturnReasons;
                comboRejectReasons.DataBind();

                long edrId = Convert.ToInt64(this.Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(edrId);
            }
        }
        /// <summary>
        /// Handles three cases. If no item is found, both grids get an error row. If the status is
        /// wrong, only the receiver grid gets one. Otherwise the full details are shown, and the
        /// grids are bound at the end in every case.
        /// </summary>
        private void FillEdrInfo(long edrInId)
        {
            List<NameValue> lstReceiver = new List<NameValue>();
            List<NameValue> lstOrignator = new List<NameValue>();

            chequecount.Text = "";

            // Set only for an Original Inward item; every other type hides the Accept, Return and
            // Send NOC buttons further down.
            bool isMainItem = false;

            EdrBatchIn trx = _inTrxRepo.GetSingleTrx(edrInId);

            if (trx == null)
            {
                lstReceiver.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                lstOrignator.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else if (trx.Status != StatusToCheck)
            {
                lstReceiver.Add(new NameValue { Name = "Error", Value = "Invalid Status of Item. Please refresh the item list." });
            }
            else
            {
                batchno.Text = "Batch No: " + trx.BatchNumber + " ID= " + trx.BatchInId;

                try
                {
                    LabelTraceNumber.Text = trx.TraceNumber;
                    // Casts the stored number to ItemType; a value outside the listed cases leaves
                    // LabelItemType unchanged.
                    switch ((ItemType)trx.ItemType)
                    {
                        case ItemType.In:
                            LabelItemType.Text = "Original Inward Item";
                            isMainItem = true;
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

                // ProcessEdrItem takes the item id from this hidden field on postback rather than
                // from the query string.
                cheque_id.Value = edrInId.ToString();

                #region FILL RECEIVER LIST
                // The first three characters of the routing number select the bank, e.g. 123456789
                // looks up 123.
                BankDetail bd = _branchRepo.GetBankDetailFromApplication(this.Application, trx.ReceivingBankRt.Substring(0, 3));

                lstReceiver.Add(new NameValue { Name = "Bank Name", Value = bd.Name });
                lstReceiver.Add(new NameValue { Name = "Routing No", Value = trx.ReceivingBankRt });
                lstReceiver.Add(new NameValue { Name = "Receiver", Value = trx.ReceiverName });
                lstReceiver.Add(new NameValue { Name = "Service Class", Value = trx.ServiceClassCode });
                lstReceiver.Add(new NameValue { Name = "Account No", Value = trx.DfiAccountNumber });
                #endregion

                #region FILL ORIGINATOR LIST
                bd = _branchRepo.GetBankDetailFromApplication(this.Application, trx.OrigBank.Substring(0, 3));

                lstOrignator.Add(new NameValue { Name = "Bank Name", Value = bd.Name });
                lstOrignator.Add(new NameValue { Name = "Short Name", Value = bd.ShortName });

                lstOrignator.Add(new NameValue { Name = "Company Name", Value = trx.CompanyName });
                lstOrignator.Add(new NameValue { Name = "CompanyId", Value = trx.CompanyId });
                lstOrignator.Add(new NameValue { Name = "Payment Info", Value = trx.PaymentInfo });
                lstOrignator.Add(new NameValue { Name = "AmountCr", Value = trx.AmountCr + " " + trx.CurrencyStr });
                lstOrignator.Add(new NameValue { Name = "AmountDr", Value = trx.AmountDr + " " + trx.CurrencyStr });
                #endregion

                //return code
                var returnReasons = (Dictionary<string, ReturnReason>)this.Application[Settings.RETURN_REASONS];
                // The Application-state dictionary is keyed by reason code; a maker's earlier
                // return reason is looked up by its code and shown as code, group and message.
                if (!string.IsNullOrEmpty(trx.MakerReturnReason))
                {
                    ReturnReason reason = returnReasons[trx.MakerReturnReason];
                    var lstResult = new List<NameValue>
                {
                    new NameValue {Name = "Return Reason Code", Value = reason.Code},
                    new NameValue {Name = "Transaction Type", Value = reason.Group},
                    new NameValue {Name = "Return Reason", Value = reason.Message}
                };
                    gridviewMakerReturn.DataSource = lstResult;
                    gridviewMakerReturn.DataBind();
                }

                //rtr item, drops contested return reason
                if (trx.ParentEdrIn.HasValue)
                {
                    // An item with a parent may only be returned with contested dishonoured codes,
                    // and this list has no 000 placeholder.
                    comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
                    comboRejectReasons.DataBind();
                }
                else
                {
                    // Items without a parent get the same placeholder-headed list that Page_Load
                    // binds.
                    List<ReturnReason> lstCodes = new List<ReturnReason>() { new ReturnReason() { Message = "Select a reason", Code = "000" } };
                    lstCodes.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                    comboRejectReasons.DataSource = lstCodes;
                    comboRejectReasons.DataBind();

                }

                // Maps each related item type to the id of the linked item, where zero means no
                // item of that type exists; every type checked below is indexed directly.
                Dictionary<ItemType, long> relevantTrx = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);

                // A generated return is loaded so its reason can be shown, looked up in the same
                // reason dictionary by its ReturnReason code.
                if (relevantTrx[ItemType.OR] != 0)
                {
                    tableReturnEntry.Visible = true;

                    EdrIn etOR = _inTrxRepo.GetEdrInById(relevantTrx[ItemType.OR]);
                    ReturnReason rOR = returnReasons[etOR.ReturnReason];

                    var lstResult = new List<NameValue>
                {
                    new NameValue {Name = "Return Reason Code", Value = rOR.Code},
                    new NameValue {Name = "Transaction Type", Value = rOR.Group},
                    new NameValue {Name = "Return Reason", Value = rOR.Message}
                };
                    gridviewReturnGenerated.DataSource = lstResult;
                    gridviewReturnGenerated.DataBind();
                }
                // Dishonoured and contested returns only reveal the return table; no grid is
                // filled for them.
                if (relevantTrx[ItemType.IDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }
                if (relevantTrx[ItemType.OCDR] != 0)
                {
                    tableReturnEntry.Visible = true;


                }


                // A generated notification of change is shown by code and message, resolved from
                // application data by its ChangeCode.
                if (relevantTrx[ItemType.ONOC] != 0)
                {
                    tableNOC.Visible = true;

                    EdrIn etONOC = _inTrxRepo.GetEdrInById(relevantTrx[ItemType.ONOC]);
                    ChangeCode rONOC = Utilities.DALUtilities.GetChangeCodesFromApp(this.Application, etONOC.ChangeCode);
                    var lstResult = new List<NameValue>
                {
                    new NameValue {Name = "Change Code", Value = rONOC.Code},
                    new NameValue {Name = "Message", Value = rONOC.Message}
                };
                    gridviewNOCGenerated.DataSource = lstResult;
                    gridviewNOCGenerated.DataBind();
                }
                // A refused notification only reveals the NOC table.
                if (relevantTrx[ItemType.IRNOC] != 0)
                {
                    tableNOC.Visible = true;
                }

                if (!isMainItem)
                {
                    Return.Visible = false;
                    ButtonSendNOC.Visible = false;
                    Accept.Visible = false;

                }
            }//else


            // Bound outside the if chain so that the error rows from the first two cases are
            // displayed too.
            gridviewReceiver.DataSource = lstReceiver;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = lstOrignator;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Shared click handler for Accept and Return, told apart by the sender's ID; a sender with
        /// any other ID does nothing. Any exception raised along the way is shown as its message in
        /// the error panel.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                Button newBtn = (Button)sender;

                long edrId = Convert.ToInt64(cheque_id.Value);
                if (newBtn.ID == "Accept")
                {
                    // Accepting sets the item to NewItem and logs its id with Honored under the
                    // current user's name.
                    this._inTrxRepo.UpdateEdrStatus(edrId, EFTInStatus.NewItem);
                    this._inTrxRepo.AddLog(edrId + ": Honored", ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item is accepted.");
                }
                else if (newBtn.ID == "Return")
                {
                    // 000 is the placeholder's code, so no real reason has been chosen yet.
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    // Stays MinValue unless the reason is R14 or R15. For those two codes, a
                    // MinValue result from parsing counts as a missing or unreadable date and
                    // stops the return.
                    DateTime dob = DateTime.MinValue;
                    if (comboRejectReasons.SelectedValue.Equals("R14") || comboRejectReasons.SelectedValue.Equals("R15"))
                    {
                        dob = dob.getDateFromString(txtDod.Text);

                        if (dob == DateTime.MinValue)
                        {
                            ShowMessage(true, "Date of Death Required");
                            return;
                        }
                    }

                    int advNo = 1; //temp value
                    bool IsAsrvNum = true; //temp value

                    if (!IsAsrvNum || advNo < 1)
                    {
                        ShowMessage(true, "Invalid Advice No.");
                        return;
                    }

                    // The return stores the reason code, the date of death and the advice number
                    // along with the status; the log records the reason's display text rather than
                    // its code.
                    this._inTrxRepo.UpdateEdrStatus(edrId, EFTInStatus.InwardMakerReturned, comboRejectReasons.SelectedValue, dob, advNo);
                    this._inTrxRepo.AddLog(edrId + ": " + comboRejectReasons.SelectedItem.Text, ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item marked as return.");
                }
            }
            catch (Exception exc)
            {
                ShowMessage(true, exc.Message);
            }
        }

        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        /// <summary>
        /// Every caller in this page passes true, so each call shows the panel with the given text.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

        /// <summary>
        /// Keeps the date-of-death panel in step with the reason list; the R14 and R15 codes here
        /// must match the check in ProcessEdrItem.
        /// </summary>
        protected void ddlRejectChanged(object sender, EventArgs e)
        {
            if (comboRejectReasons.SelectedValue.Equals("R14") || comboRejectReasons.SelectedValue.Equals("R15"))
            {
                PanelDod.Visible = true;
            }
            else
            {
                PanelDod.Visible = false;
            }
        }
    }
}
