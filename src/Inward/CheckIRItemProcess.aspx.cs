/*
 * Shows one inward return (IR) item, chosen by the EDR id in the query string, and lets the user
 * mark it as a dishonored return. On the first request Page_Load fills the reason dropdown and
 * calls FillEdrInfo. FillEdrInfo loads the item and its parent, fills the receiver and originator
 * grids, rebinds the reasons and stores the item id in the cheque_id hidden field. On postback the
 * Return button runs ProcessEdrItem, which reads that hidden id, re-checks the item's state,
 * validates the reason, field errors and advice number, and then updates the status. Choosing
 * reason R69 reveals the checkboxes that GetFieldErrors reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;
using Settings = EFT_Proj.Utilities.Settings;

namespace EFT_Proj.Inward
{
    public partial class CheckIRItemProcess : SecuredPage
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this repository's DB is ready
        /// when the other two repositories are built from it.
        /// </summary>
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;

        /// <summary>
        /// Builds the branch and application repositories on the same DB object as _inTrxRepo, so
        /// all three work through it.
        /// </summary>
        protected CheckIRItemProcess()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }
        protected void Page_Load(object sender, EventArgs e)
        {
            // Reset on every request. Page_Load runs before the button handlers, so only a message
            // set by ShowMessage during this request is shown.
            PanelError.Visible = false;

            if (Page.Request.QueryString[Settings.EDR_ID] == null) return;
            // On postback the controls keep their bound values, so the grids, dropdown and hidden
            // id are bound only on the first request.
            if (IsPostBack) return;


            // The placeholder with code 000 comes first, so an untouched dropdown posts 000, which
            // ProcessEdrItem rejects. This list stays only when FillEdrInfo finds no item;
            // otherwise FillEdrInfo replaces it.
            var returnReasons = new List<ReturnReason>{ new ReturnReason { Message = "Select a reason", Code = "000" } };
            returnReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("RB RETURN CODES"));
            comboRejectReasons.DataSource = returnReasons;
            comboRejectReasons.DataBind();
            

            var edrOutId = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
            FillEdrInfo(edrOutId);
        }


        /// <summary>
        /// Builds a receiver list and an originator list of name/value rows and binds them to the
        /// two grids. If the item is missing, each grid gets a single Error row instead.
        /// </summary>
        private void FillEdrInfo(long edrOutId)
        {
            var infos = new List<NameValue>();
            var originatorInfos = new List<NameValue>();

            chequecount.Text = "";
            var edrOut = _inTrxRepo.GetSingleTrxOut(edrOutId);
            EdrBatchOut edfOriginal=null;

            // The parent record is used only for the Original Settlement Date row below.
            if (edrOut != null && edrOut.ParentEdrOut!=null)
                edfOriginal = _inTrxRepo.GetSingleTrxOut(edrOut.ParentEdrOut.Value);
            

            if (edrOut == null)
            {
                infos.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrOutId });
                originatorInfos.Add(new NameValue { Name = "Error", Value = "No Item Found; ID=" + edrOutId });
            }
            else
            {
                batchno.Text = "Batch No: " + edrOut.BatchNumberOut + " ID= " + edrOut.BatchOutId;
                try
                {
                    LabelTraceNumber.Text = edrOut.TraceNumber;
                    var itemType = (ItemType)edrOut.ItemType;
                    if (itemType == ItemType.IR)
                    {
                        LabelItemType.Text = "Inward Return Item";
                    }
                    else
                    {
                        LabelItemType.Text = "Unknown";
                    }
                }
                catch (Exception)
                {
                }

                // The id goes into the hidden field so that ProcessEdrItem can read it on postback
                // without the query string.
                cheque_id.Value = edrOutId.ToString();

                // The first three characters of the routing number select the bank. A routing
                // number shorter than three characters makes Substring throw.
                var detailFromApplication = _branchRepo.GetBankDetailFromApplication(Application, edrOut.ReceivingBankRt.Substring(0,3));
                infos.Add(new NameValue { Name = "Bank Name", Value = detailFromApplication.Name });
                infos.Add(new NameValue { Name = "Routing No", Value = edrOut.ReceivingBankRt });
                infos.Add(new NameValue { Name = "Receiver", Value = edrOut.ReceiverName });
                infos.Add(new NameValue { Name = "Service Class", Value = edrOut.ServiceClassCode});
                infos.Add(new NameValue { Name = "Account No", Value = edrOut.DfiAccountNumber });
                if (edfOriginal!=null)
                    infos.Add(new NameValue { Name = "Original Settlement Date", Value = edfOriginal.SettlementDate.ToString("dd-MMM-yyyy") });

                detailFromApplication = _branchRepo.GetBankDetailFromApplication(Application, edrOut.OrigBank.Substring(0, 3));
                originatorInfos.Add(new NameValue { Name = "Bank Name", Value = detailFromApplication.Name });
                originatorInfos.Add(new NameValue { Name = "Short Name", Value = detailFromApplication.ShortName });
                originatorInfos.Add(new NameValue { Name = "Company Name", Value = edrOut.CompanyName });
                originatorInfos.Add(new NameValue { Name = "CompanyId", Value = edrOut.CompanyId });

                originatorInfos.Add(new NameValue { Name = "Payment Info", Value = edrOut.PaymentInfo });
                originatorInfos.Add(new NameValue { Name = "AmountCr", Value = edrOut.AmountCr +"" });
                originatorInfos.Add(new NameValue { Name = "AmountDr", Value = edrOut.AmountDr + "" });

                // Replaces the list bound in Page_Load with the dishonoured-return group and keeps
                // the 000 placeholder first.
                var returnReasons = new List<ReturnReason> { new ReturnReason { Message = "Select a reason", Code = "000" } };
                returnReasons.AddRange(_appRepo.GetReturnReasonsByGroupList("OB AUTOMATED DISHONOURED RETURN ENTRIES"));
                comboRejectReasons.DataSource = returnReasons;
                comboRejectReasons.DataBind();
            }

            gridviewReceiver.DataSource = infos;
            gridviewReceiver.DataBind();

            gridviewOriginator.DataSource = originatorInfos;
            gridviewOriginator.DataBind();
        }

        /// <summary>
        /// Acts only when the sender's ID is "Return". Any exception, such as a non-numeric hidden
        /// id or a repository failure, is caught and its message is shown.
        /// </summary>
        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            try
            {
                var control = (Button)sender;
                var chequeId = Convert.ToInt64(cheque_id.Value);

                if (control.ID == "Return")
                {
                    // Re-reads the item at click time, so a page left open after the item changed
                    // status cannot mark it a second time.
                    var item = _inTrxRepo.GetSingleTrxOut(chequeId);
                    if (item == null || item.ItemType != (int)ItemType.IR || item.Status != (int)EDROutStatus.Unprocessed)
                    {
                        ShowMessage(true, "Item already processed. Please refresh item list.");
                        return;
                    }

                    if (comboRejectReasons.SelectedValue == "000")
                    {
                        ShowMessage(true, "Please select a reason.");
                        return;
                    }

                    var fieldErrors = "";

                    // Only R69 requires field errors. For any other reason an empty string is
                    // passed to the update.
                    if (comboRejectReasons.SelectedValue == "R69")
                    {
                        fieldErrors = GetFieldErrors();
                        if (string.IsNullOrWhiteSpace(fieldErrors))
                        {
                            ShowMessage(true, "Please select at least one Field Error.");
                            return;
                        }
                    }

                    int autoDishonorAdvice;
                    // The advice number must parse as an int and be at least 1: "12" passes, while
                    // "0", "-3" and "abc" are rejected.
                    var isValidAdvice = int.TryParse(tbAdviceNo.TrimmedText(), out autoDishonorAdvice);
                    if (!isValidAdvice || autoDishonorAdvice<1)
                    {
                        ShowMessage(true, "Invalid Advice No.");
                        return;
                    }

                    _inTrxRepo.UpdateEdrOutStatus(chequeId, EDROutStatus.IRDoshonored, comboRejectReasons.SelectedValue, fieldErrors, autoDishonorAdvice);
                    ShowMessage(true, "IR Item marked as 'Dishonored return'.");
                }
            }
            catch (Exception ex)
            {
                ShowMessage(true, ex.Message);
            }
        }
        /// <summary>
        /// Collects the codes of the checked boxes in box order and joins them with '*'. Boxes 1
        /// and 4 checked give "01*04"; no boxes checked gives an empty string, which ProcessEdrItem
        /// refuses for R69.
        /// </summary>
        private string GetFieldErrors()
        {
            var errors = new List<string>();

            if (CheckBox1.Checked)
                errors.Add("01");
            if (CheckBox2.Checked)
                errors.Add("02");
            if (CheckBox3.Checked)
                errors.Add("03");
            if (CheckBox4.Checked)
                errors.Add("04");
            if (CheckBox5.Checked)
                errors.Add("05");
            if (CheckBox6.Checked)
                errors.Add("06");
            if (CheckBox7.Checked)
                errors.Add("07");

            return string.Join("*", errors.ToArray());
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

        /// <summary>
        /// Shows the field-error checkbox block only while R69 is the selected reason.
        /// </summary>
        protected void comboRejectReasons_OnSelectedIndexChanged(object sender, EventArgs e)
        {
            FieldErrors.Visible = comboRejectReasons.SelectedValue == "R69";
        }
    }
}
