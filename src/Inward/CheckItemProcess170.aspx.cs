/*
 * Shows one inward item, chosen by the id in the query string, and lets a maker accept it or mark
 * it as returned with a reason. Page_Load fills the reason list and calls FillEdrInfo on the first
 * request. FillEdrInfo loads the item, binds receiver and originator name/value grids, shows any
 * related return or NOC entries, and hides the action buttons unless the item is an original
 * inward item. Button clicks go to ProcessEdrItem, which reads the id back from the hidden
 * cheque_id field, reloads the item, checks its status again, then updates it and writes a log.
 * All three repositories work on the same DB object, taken from _inTrxRepo.
 */
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Entities.T24Entities;
using EFT_Proj.Utilities;
namespace EFT_Proj.Inward
{
    public partial class CheckItemProcess170 : SecuredPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this repository already exists
        /// when the constructor passes its DB to the other two.
        /// </summary>
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;
        /// <summary>
        /// Statuses an item may have to be shown with actions or processed. Only 0 is listed. Both
        /// FillEdrInfo and ProcessEdrItem test against this list.
        /// </summary>
        private readonly ReadOnlyCollection<int> StatusToCheck = new ReadOnlyCollection<int>
                                                                     (new[]
                                                                     {
                                                                         0
                                                                     });

        #region Constructor

        /// <summary>
        /// GetNew builds the branch and application repositories on _inTrxRepo.DB, so all data
        /// access on the page shares one DB object.
        /// </summary>
        protected CheckItemProcess170()
            : base()
        {
            BypassChecking = true;
            this._branchRepo = RepositoryBase.GetNew<BranchRepo>(this._inTrxRepo.DB);
            this._appRepo = RepositoryBase.GetNew<ApplicationRepository>(this._inTrxRepo.DB);
        }

        #endregion

        #region Form Events

        protected void Page_Load(object sender, EventArgs e)
        {
            // Hidden at the start of every request, so a message from an earlier postback
            // disappears unless ShowMessage sets it again.
            PanelError.Visible = false;

            // Without an id in the query string the page renders with nothing bound.
            if (Page.Request.QueryString[Settings.EDR_ID] != null)
            {
                // Runs only on the first request. On postbacks the dropdown and hidden fields are
                // not rebound here and keep their posted state.
                if (!IsPostBack)
                {
                    List<ReturnReason> source = new List<ReturnReason>()
                    {
                        new ReturnReason()
                        {
                            // The "000" code marks the placeholder. ProcessEdrItem rejects a
                            // return while it is still selected.
                            Message = "Select a reason",
                            Code = "000"
                        }
                    };
                    source.AddRange((IEnumerable<ReturnReason>)this._appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                    comboRejectReasons.DataSource = source;
                    comboRejectReasons.DataBind();
                    // Convert.ToInt64 throws on a non-numeric id, and Page_Load has no catch
                    // around it.
                    long edrId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                    // FillEdrInfo binds comboRejectReasons again, so that binding replaces the one
                    // just made.
                    FillEdrInfo(edrId);
                    return;
                }
            }
            else
            {
                return;
            }
        }

        #endregion

        #region Private Methods

        private void FillEdrInfo(long edrInId)
        {
            List<NameValue> receiverList = new List<NameValue>();
            List<NameValue> names = new List<NameValue>();
            chequecount.Text = "";
            bool isInwardOriginal = false;
            EdrBatchInWithCBSInfo edr = _inTrxRepo.GetSingleTrxWithCBSInfo(edrInId);
            // With no item, both grids get a single error row and every label and hidden field is
            // left unset.
            if (edr == null)
            {
                receiverList.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
                names.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrInId });
            }
            else if (!StatusToCheck.Any((int x) => x == edr.Status))
            {
                // For an item in the wrong status only the NOC button is hidden here. Only the
                // receiver grid gets the error row, so the originator grid binds empty.
                ButtonSendNOC.Visible = false;
                receiverList.Add(new NameValue { Name = "Error", Value = "Invalid Status of Item. Please refresh the item list." });
            }
            else
            {
                batchno.Text = "Batch No: " + edr.BatchNumber + " ID= " + edr.BatchInId;

                // Application-wide lookup from a return-reason code to its details. It is indexed
                // at the maker return reason and at the generated return below.
                Dictionary<string, ReturnReason> dict = (Dictionary<string, ReturnReason>)this.Application[Settings.RETURN_REASONS];
                try
                {
                    LabelTraceNumber.Text = edr.TraceNumber;
                    // An unknown ItemType value falls to default and leaves LabelItemType with its
                    // existing text.
                    switch ((ItemType)edr.ItemType)
                    {
                        case ItemType.In:
                            LabelItemType.Text = "Original Inward Item";
                            // This flag alone decides, at the end of the method, whether the
                            // Accept, Return and NOC buttons stay visible.
                            isInwardOriginal = true;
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
                        default:
                            break;
                    }
                }
                catch (Exception)
                {
                }

                // Later postbacks read the item id back from this hidden field. ProcessEdrItem
                // depends on it.
                cheque_id.Value = edrInId.ToString();
                bank_code.Value = edr.BankCode;

                // The first three characters of the routing number are the bank key. For example,
                // "123456789" looks up "123". Substring throws if the string is shorter than three
                // characters.
                BankDetail bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.ReceivingBankRt.Substring(0, 3));

                receiverList.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                receiverList.Add(new NameValue { Name = "Routing No", Value = edr.ReceivingBankRt });
                receiverList.Add(new NameValue { Name = "Receiver", Value = edr.ReceiverName });
                receiverList.Add(new NameValue { Name = "Service Class", Value = edr.ServiceClassCode });

                receiverList.Add(new NameValue { Name = "A/C Title", Value = edr.AccountTitle });
                receiverList.Add(new NameValue { Name = "Account No", Value = edr.DfiAccountNumber });
                // The Balance row appears only for debit items. custcode holds the balance text.
                if (edr.AmountDr > 0)//debit item
                {
                    string custcode = "";
                    // When CBS integration is off, custcode stays empty and the row shows "N/A". A
                    // null response or any exception also gives "N/A".
                    if (Settings.NeedCBSIntegrationInward)
                    {
                        try
                        {
                            GetAccResponse cbsResponse = CbsMiddlewareRepository170.QueryBalance(edr.DfiAccountNumber, true, edr.PrivateBranchCode);
                            custcode = cbsResponse != null ? cbsResponse.Balance.ToString() : "N/A";
                        }
                        catch (Exception) { custcode = "N/A"; }
                    }
                    receiverList.Add(new NameValue { Name = "Balance", Value = string.IsNullOrEmpty(custcode) ? "N/A" : custcode });

                }
                bankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.OrigBank.Substring(0, 3));
                names.Add(new NameValue { Name = "Bank Name", Value = bankDetail.Name });
                names.Add(new NameValue { Name = "Short Name", Value = bankDetail.ShortName });
                names.Add(new NameValue { Name = "Company Name", Value = edr.CompanyName });
                names.Add(new NameValue { Name = "CompanyId", Value = edr.CompanyId });
                names.Add(new NameValue { Name = "Payment Info", Value = edr.PaymentInfo });
                names.Add(new NameValue { Name = "AmountCr", Value = edr.AmountCr + " " + edr.CurrencyStr });
                names.Add(new NameValue { Name = "AmountDr", Value = edr.AmountDr + " " + edr.CurrencyStr });


                // Shows the return reason already recorded on this item. The code must exist in
                // dict, or the indexer throws.
                if (!string.IsNullOrEmpty(edr.MakerReturnReason))//Show the reason for return.
                {
                    ReturnReason returnReason = dict[edr.MakerReturnReason];
                    List<NameValue> grid = new List<NameValue>()
                                                {
                                                    new NameValue { Name = "Return Reason Code", Value = returnReason.Code },
                                                    new NameValue { Name = "Transaction Type", Value = returnReason.Group },
                                                    new NameValue { Name = "Return Reason", Value = returnReason.Message }
                                                };
                    gridviewMakerReturn.DataSource = grid;
                    gridviewMakerReturn.DataBind();
                }
                // Items with a parent use a different reason group. It is bound directly, with no
                // "000" placeholder entry.
                if (edr.ParentEdrIn.HasValue)
                {

                    comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
                    comboRejectReasons.DataBind();
                }
                else
                {
                    List<ReturnReason> source = new List<ReturnReason>()
                    {
                        new ReturnReason()
                        {
                            Message = "Select a reason",
                            Code = "000"
                        }
                    };
                    source.AddRange((IEnumerable<ReturnReason>)this._appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
                    comboRejectReasons.DataSource = source;
                    comboRejectReasons.DataBind();
                }

                // The indexers below read the OR, IDR, OCDR, ONOC and IRNOC keys without checking,
                // so the result must contain all five. A value of 0 means no related item of that
                // type.
                Dictionary<ItemType, long> releventItems = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);

                // A generated return exists. Its reason details are loaded from that item and
                // looked up in dict.
                if (releventItems[ItemType.OR] != 0)
                {
                    tableReturnEntry.Visible = true;
                    EdrIn OR_in = _inTrxRepo.GetEdrInById(releventItems[ItemType.OR]);

                    ReturnReason returnReason2 = dict[OR_in.ReturnReason];
                    List<NameValue> reasonBoxList2 = new List<NameValue>()
                                                {
                                                    new NameValue { Name = "Return Reason Code", Value = returnReason2.Code },
                                                    new NameValue { Name = "Transaction Type", Value = returnReason2.Group },
                                                    new NameValue { Name = "Return Reason", Value = returnReason2.Message }
                                                };
                    gridviewReturnGenerated.DataSource = reasonBoxList2;
                    gridviewReturnGenerated.DataBind();
                }
                // Inward dishonoured returns and contested dishonoured returns only reveal the
                // return table. No grid is bound for them.
                if (releventItems[ItemType.IDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }
                if (releventItems[ItemType.OCDR] != 0)
                {
                    tableReturnEntry.Visible = true;
                }

                if (releventItems[ItemType.ONOC] != 0)
                {
                    tableNOC.Visible = true;

                    EdrIn ONOC_in = _inTrxRepo.GetEdrInById(releventItems[ItemType.ONOC]);
                    // Turns the NOC item's change code into a code and message, using data stored
                    // at application level.
                    ChangeCode cc = DALUtilities.GetChangeCodesFromApp(Application, ONOC_in.ChangeCode);


                    List<NameValue> nocBoxList = new List<NameValue>()
                                                {
                                                    new NameValue { Name = "Change Code", Value = cc.Code },
                                                    new NameValue { Name = "Message", Value = cc.Message }
                                                };
                    gridviewNOCGenerated.DataSource = nocBoxList;
                    gridviewNOCGenerated.DataBind();

                }
                if (releventItems[ItemType.IRNOC] != 0)
                {
                    tableNOC.Visible = true;

                }
                // Every item type other than In loses all three action buttons. ProcessEdrItem
                // enforces the same rule on the server side.
                if (!isInwardOriginal)
                {
                    Return.Visible = false;
                    ButtonSendNOC.Visible = false;
                    Accept.Visible = false;
                }
            }

            // Bound after every branch, so the error rows added above are shown too.
            gridviewReceiver.DataSource = receiverList;
            gridviewReceiver.DataBind();
            gridviewOriginator.DataSource = names;
            gridviewOriginator.DataBind();
        }

        #endregion

        #region Events

        /// <summary>
        /// Shared click handler for the Accept and Return buttons, told apart by the sender's ID.
        /// The item is reloaded from the database, not taken from page state, so a change made
        /// since the page rendered is caught before any update.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                Button tkrDecision = (Button)sender;
                long edrInId = Convert.ToInt64(cheque_id.Value);
                EdrIn itemIn = _inTrxRepo.GetEdrInById(edrInId);
                if (itemIn == null)
                {
                    ShowMessage(true, "Item not found.");
                    return;
                }
                // The already-accepted and already-returned checks come before the generic status
                // test, so those cases get their own message.
                if (itemIn.Status == (int)EFTInStatus.InwardMakerAccepted)
                {
                    ShowMessage(true, "Item already Accepted.");
                    return;
                }
                if (itemIn.Status == (int)EFTInStatus.InwardMakerReturned)
                {
                    ShowMessage(true, "Item already marked as Return.");
                    return;
                }
                // Requires an allowed status and ItemType.In, the same conditions under which
                // FillEdrInfo leaves the buttons visible.
                if (!StatusToCheck.Any((int x) => x == itemIn.Status) || (ItemType)itemIn.ItemType != ItemType.In)
                {
                    ShowMessage(true, "Invalid Status of Item. Please refresh the item list.");
                    return;
                }
                if (tkrDecision.ID == "Accept")
                {
                    // This overload takes the loaded entity. The return path below passes the id.
                    _inTrxRepo.UpdateEdrStatus(itemIn, EFTInStatus.InwardMakerAccepted);
                    _inTrxRepo.AddLog(edrInId + ": Honored", ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item is accepted.");
                }
                else if (tkrDecision.ID == "Return")
                {
                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }
                    // DateTime.MinValue doubles as the failure value of getDateFromString. For
                    // reasons other than R14 and R15 it is passed on unchanged as the date.
                    DateTime dod = DateTime.MinValue;
                    // R14 and R15 need a date of death. These codes must match those in
                    // ddlRejectChanged, which shows the date panel.
                    if (comboRejectReasons.SelectedValue.Equals("R14") || comboRejectReasons.SelectedValue.Equals("R15"))
                    {
                        dod = dod.getDateFromString(txtDod.Text);
                        if (dod == DateTime.MinValue)
                        {
                            ShowMessage(true, "Date of Death Required");
                            return;
                        }
                    }
                    // adviceNo is fixed at 1 and passed through to UpdateEdrStatus.
                    int adviceNo = 1;//define adviceNo here				
                    bool isNumeric = true;
                    if (!isNumeric || adviceNo < 1)
                    {
                        ShowMessage(true, "Invalid Advice No.");
                        return;
                    }
                    _inTrxRepo.UpdateEdrStatus(edrInId, EFTInStatus.InwardMakerReturned, comboRejectReasons.SelectedValue, dod, adviceNo);
                    // The log records the text shown for the selected reason, not its code.
                    _inTrxRepo.AddLog(edrInId + ": " + comboRejectReasons.SelectedItem.Text, ActionType.Inward_Make, UserName);
                    ShowMessage(true, "Item marked as return.");
                }
            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including a non-numeric cheque_id, is shown to
                // the user as its message text.
                ShowMessage(true, ex.Message);
            }
        }

        /// <summary>
        /// Only clears the data sources. The grids keep their rendered rows until DataBind is
        /// called.
        /// </summary>
        private void ClearEdfInfo()
        {
            gridviewOriginator.DataSource = null;
            gridviewReceiver.DataSource = null;
        }

        /// <summary>
        /// Every caller here passes true. false would hide the panel but still set the label text.
        /// </summary>
        private void ShowMessage(bool isVisible, string message)
        {
            PanelError.Visible = isVisible;
            labelError.Text = message;
        }

        /// <summary>
        /// Shows the date-of-death panel only for R14 and R15. ProcessEdrItem checks the same pair.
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
        #endregion
    }
}
