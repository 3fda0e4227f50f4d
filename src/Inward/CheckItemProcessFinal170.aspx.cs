/*
 * Shows a checker one inward transfer item, picked by the EDR id in the query string, and lets
 * them accept it or return it with a reason. On first load, Page_Load fills the reason list and
 * calls FillEdrInfo. FillEdrInfo reads the item with its CBS data and fills the receiver and
 * originator grids, plus any related return or NOC details. It also keeps the item id in the
 * hidden cheque_id field. On postback, ProcessEdrItem reads that id back, re-reads the item,
 * checks access and status again, and then branches on the clicked button's ID. With CBS
 * integration on, accepting posts a funds transfer and stores the FT number it returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;
using EFT_Proj.Mailer;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Entities.T24Entities;
using EFT_Proj.DAL.Extra;
using System.Collections.ObjectModel;

namespace EFT_Proj.Inward
{
	public class CheckItemProcessFinal170 : SecuredPage
	{
		/// <summary>
		/// Its DB context is handed to the other repositories in the constructor, so all of them
		/// work on one shared context.
		/// </summary>
		private InTransactionRepo _inTrxRepo = new InTransactionRepo();
		private BranchRepo _branchRepo;
		private BatchRepository batchRepo;
		private ApplicationRepository _appRepo;
		/// <summary>
		/// The only statuses a checker may act on. FillEdrInfo uses this list to decide what to
		/// display, and ProcessEdrItem uses it to refuse the action.
		/// </summary>
		private readonly ReadOnlyCollection<int> StatusToCheck = new ReadOnlyCollection<int>(new int[] {
			(int)EFTInStatus.EFTInwardProcessedInCBS,
			(int)EFTInStatus.OBReturnReprocessedInOB
		});

		protected HtmlForm form1;
		protected ScriptManager ScriptManager1;
		protected UpdatePanel UPCheckItem;
		protected HtmlInputHidden cheque_id;
		protected HtmlInputHidden role_type;
		protected HtmlInputHidden bank_code;
		protected Label batchno;
		protected Label chequecount;
		protected Label LabelItemType;
		protected Label Label3;
		protected Label LabelTraceNumber;
		protected Label Label4;
		protected Label LabelOriginalTraceNumber;
		protected GridView gridviewReceiver;
		protected GridView gridviewOriginator;
		protected HtmlTable tableReturnEntry;
		protected GridView gridviewReturnGenerated;
		protected GridView gridviewMakerReturn;
		protected HtmlTable tableNOC;
		protected GridView gridviewNOCGenerated;
		protected Label Label1;
		protected DropDownList comboRejectReasons;
		protected Panel PanelError;
		protected Label labelError;
		protected HtmlGenericControl ActionPanel;
		protected Button Return;
		protected Button ButtonSendNOC;
		protected Button Accept;

		protected CheckItemProcessFinal170()
		{
			BypassChecking = true;
			// GetNew is given _inTrxRepo.DB, so these repositories share the field initialiser's
			// context; the field initialiser has already run before this constructor body starts.
			_branchRepo = EFT_Proj.DAL.Repo.RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
			_appRepo = EFT_Proj.DAL.Repo.RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
			batchRepo = EFT_Proj.DAL.Repo.RepositoryBase.GetNew<BatchRepository>(_inTrxRepo.DB);
		}

		protected void Page_Load(object sender, EventArgs e)
		{
			// Hidden on every request, so a message set by ShowMessage only shows for the request
			// that set it.
			PanelError.Visible = false;
			// Without an EDR id the page renders with nothing bound.
			if (Page.Request.QueryString[Settings.EDR_ID] == null)
				return;

			if (!IsPostBack) {
				Response.Cache.SetNoStore();
				// This binding is replaced inside FillEdrInfo whenever the item is found with a
				// valid status.
				comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB RETURN CODES").ToList();
				comboRejectReasons.DataBind();
				long id = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
				FillEdrInfo(id);

				// The setting is compared as the literal string "false"; any other value skips the
				// access check. Hiding ActionPanel removes the buttons, but ProcessEdrItem repeats
				// the check on submit.
				if (Settings.MakerCanCheck == "false" && !_inTrxRepo.IsCheckerAccessible(id, UserName)) {
					ActionPanel.Visible = false;
					ShowMessage(true, "You can't check this item.");
				}
			}
		}

		private void FillEdrInfo(long edrInId)
		{
			List<NameValue> gridrow1 = new List<NameValue>();
			List<NameValue> gridrow2 = new List<NameValue>();
			chequecount.Text = "Showing ";
			bool isInward = false;
			EdrBatchInWithCBSInfo edr = _inTrxRepo.GetSingleTrxWithCBSInfo(edrInId);
			if (edr == null) {
				gridrow1.Add(new NameValue() { Name = "Error", Value = "No Item Found; ID=" + edrInId });
				gridrow2.Add(new NameValue() { Name = "Error", Value = "No Item Found; ID=" + edrInId });
			} else if (!StatusToCheck.Any(x => x == edr.Status)) {
				ButtonSendNOC.Visible = false;
				gridrow1.Add(new NameValue() { Name = "Error", Value = "Invalid Status of Item. Please refresh the item list." });
			} else {
				batchno.Text = "Batch No: " + edr.BatchNumber + " ID= " + edr.BatchInId;
				try {
					LabelTraceNumber.Text = edr.TraceNumber;
					// The cast is inside a try with an empty catch, so a failure while labelling
					// leaves the type label blank. Only ItemType.In sets isInward, which later
					// decides whether the action buttons stay visible.
					switch ((ItemType)edr.ItemType) {
						case ItemType.In:
							LabelItemType.Text = "Original Inward Item";
							isInward = true;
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
				} catch { }

				// ProcessEdrItem reads this hidden value on postback to know which item to act on.
				cheque_id.Value = edrInId.ToString();
				bank_code.Value = edr.BankCode;

				// The bank is looked up by the first three characters of the routing number, so a
				// routing number shorter than three characters throws here.
				BankDetail receivingBankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.ReceivingBankRt.Substring(0, 3));
				gridrow1.Add(new NameValue() { Name = "Bank Name", Value = receivingBankDetail.Name });
				gridrow1.Add(new NameValue() { Name = "Routing No", Value = edr.ReceivingBankRt });
				gridrow1.Add(new NameValue() { Name = "Receiver", Value = edr.ReceiverName });
				gridrow1.Add(new NameValue() { Name = "Service Class", Value = edr.ServiceClassCode });
				gridrow1.Add(new NameValue() { Name = "A/C Title", Value = edr.AccountTitle });
				gridrow1.Add(new NameValue() { Name = "Account No", Value = edr.DfiAccountNumber });

				// A balance row appears only for debit items. For example, AmountDr 0 with
				// AmountCr 500 adds no Balance row.
				if (edr.AmountDr > 0) {
					//Check balance here
					string balanceQuery = "N/A";
					// The balance shows "N/A" when CBS integration is off, when the query returns
					// null, or when it throws.
					if (Settings.NeedCBSIntegrationInward) {
						try {
							GetAccResponse accResponse170 = CbsMiddlewareRepository170.QueryBalance(edr.DfiAccountNumber, true, edr.PrivateBranchCode);
							balanceQuery = accResponse170 != null ? accResponse170.Balance.ToString() : "N/A";
						} catch (Exception) {
							balanceQuery = "N/A";
						}
					}
					gridrow1.Add(new NameValue() { Name = "Balance", Value = balanceQuery });
				}

				#region SenderTable
				BankDetail senderBankDetail = _branchRepo.GetBankDetailFromApplication(Application, edr.OrigBank.Substring(0, 3));
				gridrow2.Add(new NameValue() { Name = "Bank Name", Value = senderBankDetail.Name });
				gridrow2.Add(new NameValue() { Name = "Short Name", Value = senderBankDetail.ShortName });
				gridrow2.Add(new NameValue() { Name = "Company Name", Value = edr.CompanyName });
				gridrow2.Add(new NameValue() { Name = "CompanyId", Value = edr.CompanyId });
				gridrow2.Add(new NameValue() { Name = "Payment Info", Value = edr.PaymentInfo });
				gridrow2.Add(new NameValue() { Name = "AmountCr", Value = edr.AmountCr + " " + edr.CurrencyStr });
				gridrow2.Add(new NameValue() { Name = "AmountDr", Value = edr.AmountDr + " " + edr.CurrencyStr });
				#endregion
				// Both lookups below index this dictionary directly, so a reason code missing from
				// it throws KeyNotFoundException.
				Dictionary<string, ReturnReason> dictRetReasons = (Dictionary<string, ReturnReason>)Application[Settings.RETURN_REASONS];

				//show return reasons ddl
				if (edr.ParentEdrIn == null) {
					List<ReturnReason> reasonsCastToList = new List<ReturnReason>() { new ReturnReason() {
							Message = "Select a reason",
							Code = "000"
						}
					};
					reasonsCastToList.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES").ToList());
					comboRejectReasons.DataSource = reasonsCastToList;
					comboRejectReasons.DataBind();
				} else {
					comboRejectReasons.DataSource = _appRepo.GetReturnReasonsByGroup("RB AUTOMATED CONTESTED DISHONOURED RETURN ENTRIES");
					comboRejectReasons.DataBind();
				}

				if (!string.IsNullOrEmpty(edr.MakerReturnReason)) {
					ReturnReason reasonMaker = dictRetReasons[edr.MakerReturnReason];
					List<NameValue> gridRowMakerReturn = new List<NameValue>() {
						new NameValue() { Name = "Return Reason Code", Value = reasonMaker.Code },
						new NameValue() { Name = "Return Reason", Value = reasonMaker.Message }
					};
					gridviewMakerReturn.DataSource = gridRowMakerReturn;
					gridviewMakerReturn.DataBind();
					// Setting SelectedValue to a code that is not in the list throws; the
					// exception is swallowed, so the list keeps its default selection.
					try {
						comboRejectReasons.SelectedValue = reasonMaker.Code;
					} catch { }
				}

				// Each related item type maps to an EdrIn id, and zero means there is no such
				// item. The indexer requires every type checked below to be a key.
				Dictionary<ItemType, long> relevantItems = _inTrxRepo.GetRelevantItemsEdrIn(edrInId);
				if (relevantItems[ItemType.OR] != 0) {
					tableReturnEntry.Visible = true;
					EdrIn edrORGenByMaker = _inTrxRepo.GetEdrInById(relevantItems[ItemType.OR]);
					ReturnReason reasonGen = dictRetReasons[edrORGenByMaker.ReturnReason];
					List<NameValue> gridRowReturnGeneratedByMaker = new List<NameValue>() {
						new NameValue() { Name = "Return Reason Code", Value = reasonGen.Code },
						new NameValue() { Name = "Transaction Type", Value = reasonGen.Group },
						new NameValue() { Name = "Return Reason", Value = reasonGen.Message }
					};
					gridviewReturnGenerated.DataSource = gridRowReturnGeneratedByMaker;
					gridviewReturnGenerated.DataBind();
				}

				if (relevantItems[ItemType.IDR] != 0) {
					tableReturnEntry.Visible = true;
				}

				if (relevantItems[ItemType.OCDR] != 0) {
					tableReturnEntry.Visible = true;
				}

				if (relevantItems[ItemType.ONOC] != 0) {
					tableNOC.Visible = true;
					EdrIn edrONOCGenByMaker = _inTrxRepo.GetEdrInById(relevantItems[ItemType.ONOC]);

					ChangeCode changeCode = DALUtilities.GetChangeCodesFromApp(Application, edrONOCGenByMaker.ChangeCode);
					List<NameValue> gridRowChangeCodeGeneratedByMaker = new List<NameValue>() {
						new NameValue() { Name = "Change Code", Value = changeCode.Code },
						new NameValue() { Name = "Message", Value = changeCode.Message }
					};
					gridviewNOCGenerated.DataSource = gridRowChangeCodeGeneratedByMaker;
					gridviewNOCGenerated.DataBind();
				}

				if (relevantItems[ItemType.IRNOC] != 0) {
					tableNOC.Visible = true;
				}

				// Only original inward items keep the Return, NOC and Accept buttons.
				if (!isInward) {
					Return.Visible = false;
					ButtonSendNOC.Visible = false;
					Accept.Visible = false;
				}
			}
			gridviewReceiver.DataSource = gridrow1;
			gridviewReceiver.DataBind();
			gridviewOriginator.DataSource = gridrow2;
			gridviewOriginator.DataBind();
		}

		/// <summary>
		/// Handles both the Accept and Return buttons, telling them apart by the sender's ID. Each
		/// failed check shows a message and returns. The item is re-read from the database, so a
		/// status change made after the page was rendered is caught here. The outer catch shows
		/// only ex.Message for anything not caught further in.
		/// </summary>
		protected void ProcessEdrItem(object sender, EventArgs e)
		{
			try {
				Button submitButton = (Button)sender;
				long edrInId = Convert.ToInt64(cheque_id.Value);
				EdrIn edrItem = _inTrxRepo.GetEdrInById(edrInId);
				if (edrItem == null) {
					ShowMessage(true, "Item not found.");
					return;
				} else {
					if (Settings.MakerCanCheck == "false" && !_inTrxRepo.IsCheckerAccessible(edrInId, UserName)) {
						ActionPanel.Visible = false;
						ShowMessage(true, "You can't check this item.");
						return;
					}
					// These three terminal statuses get specific messages before the general
					// StatusToCheck test would reject them anyway.
					if (edrItem.Status == (int)EFTInStatus.NewItem) {
						ShowMessage(true, "Item already Marked as New.");
						return;
					}
					if (edrItem.Status == (int)EFTInStatus.InwardCheckerAccepted) {
						ShowMessage(true, "Item already Accepted.");
						return;
					}
					if (edrItem.Status == (int)EFTInStatus.InwardCheckerReturnedFinal) {
						ShowMessage(true, "Item already marked as Return.");
						return;
					}
					if (!StatusToCheck.Any(x => x == edrItem.Status)) {
						ShowMessage(true, "Invalid Status of Item. Please refresh the item list.");
						return;
					}
					if (submitButton.ID == "Accept") {
						// An item that the other bank reprocessed is not posted. It goes back to
						// NewItem so the maker handles it again.
						if (edrItem.Status == (int)EFTInStatus.OBReturnReprocessedInOB) {
							_inTrxRepo.UpdateEdrStatus(edrItem, EFTInStatus.NewItem);
							_inTrxRepo.AddLog(edrItem + ": marker returned item marked as new", ActionType.Inward_Check, UserName);
							ShowMessage(true, "Item Marked as New and will be sent to Maker.");
							return;
						} else {
							if (Settings.NeedCBSIntegrationInward) {
								try {
									bool isItemInward = edrItem.AmountDr > 0;
									EdrInCBSInfo edrInCBSInfo = _inTrxRepo.GetEdrInCBSInfoById(edrInId);
									// An FT number already stored means the posting went through
									// before (the maker's bulk accept posts), so Accept honours the
									// item without posting twice.
									if (edrInCBSInfo != null && !string.IsNullOrEmpty(edrInCBSInfo.FtNo)) {
										_inTrxRepo.UpdateEdrStatus(edrInId, EFTInStatus.InwardCheckerAccepted);
										_inTrxRepo.AddLog(edrInId + ": Honored", ActionType.Inward_Check, UserName);
										ShowMessage(true, "Item is accepted. FT: " + edrInCBSInfo.FtNo);
										return;
									}

									// The GL account is chosen by batch currency and direction.
									// The debit items use EntryCode.InwardCredit, and the others
									// use EntryCode.InwardDebit.
									GlAccount cbsGlAccount = CommonUtils.GetGlAccount170(edrItem.BatchIn.Currency, isItemInward ? (int)EntryCode.InwardCredit : (int)EntryCode.InwardDebit);
									if (cbsGlAccount == null || string.IsNullOrEmpty(cbsGlAccount.GlAccountNumber)) {
										ShowMessage(true, "No Gl Account found for CBS.");
										return;
									}
									
									string ravSuccessMsg = string.Empty;
									FtResponse ftResponse = null;
									try {
										
										string otherBranchName = batchRepo.GetRecvBranchName(edrItem.BatchIn.OrigBank);

										CbsFtRequestModel cbsFtRequest = new CbsFtRequestModel();
										cbsFtRequest.FtVersion = Settings.T_FtVersionMakeCheck;
										// The same request is sent twice, first with FtMode "0"
										// and then with "1". If the first call fails, the second
										// is never sent.
										cbsFtRequest.FtMode = "0";

										// The amount's side decides the legs. For example, with
										// AmountDr 1500 the customer account is debited, the GL is
										// credited, and Amount is "1500.00". With AmountDr 0 and
										// AmountCr 250.5, the GL is debited, the customer is
										// credited, and Amount is "250.50".
										cbsFtRequest.DebitAccount = isItemInward ? edrItem.DfiAccountNumber : cbsGlAccount.GlAccountNumber;
										cbsFtRequest.CreditAccount = isItemInward ? cbsGlAccount.GlAccountNumber : edrItem.DfiAccountNumber;
										cbsFtRequest.txId = edrItem.EdrInId.ToString();
										cbsFtRequest.CBSBranchOrCompanyId = cbsGlAccount.CompanyId;
										cbsFtRequest.CurrencyName = ((Currency)edrItem.BatchIn.Currency).ToString();
										cbsFtRequest.Amount = isItemInward ? edrItem.AmountDr.ToString("0.00") : edrItem.AmountCr.ToString("0.00");
										cbsFtRequest.PaymentDetailsOrInfo = edrItem.PaymentInfo;
										cbsFtRequest.t24TxId = null;
										cbsFtRequest.IncludeChargeParams = false;
										cbsFtRequest.ShouldCharge = false;

										cbsFtRequest.TraceNumber = edrItem.TraceNumber;
										cbsFtRequest.BankName = edrItem.BatchIn.OrigBankName;
										cbsFtRequest.OtherBranch = string.IsNullOrWhiteSpace(otherBranchName) ? "Truncation Point" : otherBranchName;
										cbsFtRequest.Account = edrItem.DfiAccountNumber;
										cbsFtRequest.Name = edrItem.ReceiverName;
										cbsFtRequest.IsInward = true;
										cbsFtRequest.IsOneToMany = false;

										FtResponse ftResponse0 = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsFtRequest, true, edrItem.Branch.PrivateBranchCode, isItemInward);

										if (!ftResponse0.Success) {
											ShowMessage(true, "Problem in CBS ::: " + ftResponse0.ErrorMessage);
											return;
										}
										cbsFtRequest.FtMode = "1";
										ftResponse = CbsMiddlewareRepository170.SendFtProcessOrValidaeRequest(cbsFtRequest, true, edrItem.Branch.PrivateBranchCode, isItemInward);

										if (!ftResponse.Success) {
											ShowMessage(true, "Problem in CBS ::: " + ftResponse.ErrorMessage);
											LoggerN.Logger.Debug("Problem in CBS ::: " + ftResponse.ErrorMessage);
											return;
										}

										//Update EdrIn
										edrItem.Status = (int)EFTInStatus.InwardCheckerAccepted;
										// The stored FT number is what the check above looks for,
										// so a second Accept on this item does not post again.
										_inTrxRepo.InsertOrUpdateCBSInfo(edrItem.EdrInId, ftResponse.T24TxId);
										_inTrxRepo.AddLog(edrInId + ": Honored", ActionType.Inward_Check, UserName);

										ravSuccessMsg = "Item is accepted. FT: " + ftResponse.T24TxId;
									} catch (Exception ex) {
										ShowMessage(true, "Problem in CBS ::: " + ex.MessageFull());
										LoggerN.Logger.Error(ex, "Problem in CBS ::: ");
										return;
									}
									// The success message is shown before mailing. A mail failure
									// later replaces it with the same text plus the email error,
									// but the posting stays done.
									ShowMessage(true, ravSuccessMsg);

									//Mailing new in connection with incredit
									try {
										// Only credit items send a mail. The balance query is used
										// to get the receiver's email address, and a failed query
										// goes to the email catch below.
										if (edrItem.AmountCr > 0) {
											Bank bank = _branchRepo.GetBankByRoutingNumber(edrItem.ReceivingBankRt);
											GetAccResponse accResponse170 = CbsMiddlewareRepository170.QueryBalance(edrItem.DfiAccountNumber, true, edrItem.Branch != null ? edrItem.Branch.PrivateBranchCode : "");
											if (accResponse170.Success) {
												MailDistributor.SendMailToSpecific(new MailingModel {
													TransactionId = edrItem.TraceNumber,
													BankName = bank != null ? bank.BankName : "",
													BranchName = edrItem.Branch != null ? edrItem.Branch.BranchName : "",
													TransactionReceiverName = edrItem.ReceiverName,
													TransectionAccountNumber = edrItem.DfiAccountNumber,
													TransactionReference = ftResponse.T24TxId,
													TransactionAmount = edrItem.AmountCr,
													TransactionCurrency = edrItem.BatchIn.Currency,
													TransactionPaymentInfo = edrItem.PaymentInfo,
													MailReceiverName = edrItem.ReceiverName,
													MailReceiverAccountNumber = edrItem.DfiAccountNumber,
													MailReceiverEmailAddress = accResponse170.Email
												}, this.UserId, MailingType.SenderInCredit);
											} else {
												throw new Exception("Query Balance failed for: " + edrItem.DfiAccountNumber);
											}
										}
									} catch (Exception ex) {
										ShowMessage(true, ravSuccessMsg + " Email error: " + ex.MessageFull());
										LoggerN.Logger.Error(ex, "Email error: {0}", ex.MessageFull());
									}
								} catch (Exception ex) {
									ShowMessage(true, ex.MessageFull());
									LoggerN.Logger.Error(ex, "Other error: {0}", ex.MessageFull());
									return;
								}
								// Returning here keeps the CBS message instead of the generic one
								// below.
								return;
							} else {
								// Without CBS integration, accepting only changes the status and
								// logs it; no posting is made.
								_inTrxRepo.UpdateEdrStatus(edrInId, EFTInStatus.InwardCheckerAccepted);
								_inTrxRepo.AddLog(edrInId + ": Honored", ActionType.Inward_Check, UserName);
							}
							ShowMessage(true, "Item is accepted. ");
						}
					} else if (submitButton.ID == "Return") {
						// "000" is the placeholder added for items without a parent.
						if (comboRejectReasons.SelectedValue == "000") {
							ShowMessage(true, "Please select a reason.");
							return;
						}
						_inTrxRepo.UpdateEdrStatus(edrInId, EFTInStatus.InwardCheckerReturnedFinal, comboRejectReasons.SelectedValue, DateTime.MinValue, 0);
						_inTrxRepo.AddLog(edrInId + ": " + comboRejectReasons.SelectedItem.Text, ActionType.Inward_Check, UserName);
						ShowMessage(true, "Item marked as return.");
					}
				}
			} catch (Exception ex) {
				ShowMessage(true, ex.Message);
				LoggerN.Logger.Error(ex, ex.MessageFull());
			}
		}

		private void ClearEdfInfo()
		{
			gridviewOriginator.DataSource = null;
			gridviewReceiver.DataSource = null;
		}

		/// <summary>
		/// Every call in this page passes true, so the panel shows whatever text was set last.
		/// </summary>
		private void ShowMessage(bool isVisible, string message)
		{
			PanelError.Visible = isVisible;
			labelError.Text = message;
		}
	}
}
