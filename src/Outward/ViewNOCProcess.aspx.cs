/*
 * Shows a NOC item beside the transaction it refers to, chosen by the EDR_ID query value.
 * FillEdrInfo loads the item and follows its ParentEdrOut link to the main transaction. It then
 * fills the labels and three name/value grids. Receiver and originator details come from the main
 * transaction, with bank names looked up from application data. The change code, its message and
 * the corrected data come from the item itself.
 */
using System;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Entities;
using System.Collections.Generic;

namespace EFT_Proj.Outward
{
    public partial class ViewNOCProcess : SecuredPage
    {
        private readonly InTransactionRepo _inTrxRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _appRepo;
        /// <summary>
        /// Sets BypassChecking as Help does and builds both repositories over _inTrxRepo's DB
        /// object.
        /// </summary>
        protected ViewNOCProcess()
        {
            BypassChecking = true;
            _branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTrxRepo.DB);
            _appRepo = RepositoryBase.GetNew<ApplicationRepository>(_inTrxRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // The error panel is hidden on every request, postbacks included, before the id is
            // checked.
            PanelError.Visible = false;
            if (Page.Request.QueryString[Settings.EDR_ID] == null)
            {
                return;
            }
            if (!IsPostBack)
            {
                long id = Convert.ToInt64(Page.Request.QueryString[Settings.EDR_ID]);
                FillEdrInfo(id);
            }
        }

        private void FillEdrInfo(long nocId)
        {
            var _receiverInfoList = new List<NameValue>();
            var _originatorInfoList = new List<NameValue>();
            
            
            var nocItem = _inTrxRepo.GetSingleEdrOut(nocId);
            // The main transaction is the one the NOC item's ParentEdrOut points to. If that
            // lookup returns null, each detail grid gets one Error row naming the NOC id and
            // nothing else is filled.
            var mainItem = _inTrxRepo.GetSingleTrxOut(nocItem.ParentEdrOut.Value); //mainedr
            if (mainItem == null)
            {
                _receiverInfoList.Add(new NameValue() { Name = "Error", Value = "Main Item Not Found; NOC ID=" + nocId });
                _originatorInfoList.Add(new NameValue() { Name = "Error", Value = "Main Item Not Found; NOC ID=" + nocId });
                gridviewOriginator.DataSource = _originatorInfoList;
                gridviewOriginator.DataBind();
                gridviewReceiver.DataSource = _receiverInfoList;
                gridviewReceiver.DataBind();
                return;
            }

            LabelOriginalTraceNumber.Text = mainItem.TraceNumber + " : " + mainItem.EdrOutId;
            LabelTraceNumber.Text = nocItem.TraceNumber + " : " + nocItem.EdrOutId;
            LabelItemType.Text = "NOC Item";
            // The hidden field carries the NOC id into the rendered page.
            cheque_id.Value = nocId.ToString();

            // The first three characters of a routing number select the bank, so "123456789" looks
            // up "123". The receiver's bank comes from ReceivingBankRt and the originator's from
            // OrigBank.
            var bank = _branchRepo.GetBankDetailFromApplication(Application, mainItem.ReceivingBankRt.Substring(0, 3));
            _receiverInfoList.Add(new NameValue() { Name = "Bank Name", Value = bank.Name });
            _receiverInfoList.Add(new NameValue() { Name = "Routing No", Value = mainItem.ReceivingBankRt });
            _receiverInfoList.Add(new NameValue() { Name = "Receiver Name", Value = mainItem.ReceiverName });
            _receiverInfoList.Add(new NameValue() { Name = "Receiver ID", Value = mainItem.ReceiverId });
            _receiverInfoList.Add(new NameValue() { Name = "Service Class", Value = mainItem.ServiceClassCode });
            _receiverInfoList.Add(new NameValue() { Name = "Account No", Value = mainItem.DfiAccountNumber });

            bank = _branchRepo.GetBankDetailFromApplication(Application, mainItem.OrigBank.Substring(0, 3));
            _originatorInfoList.Add(new NameValue() { Name = "Bank Name", Value = bank.Name });
            _originatorInfoList.Add(new NameValue() { Name = "Short Name", Value = bank.ShortName });
            _originatorInfoList.Add(new NameValue() { Name = "Company Name", Value = mainItem.CompanyName });
            _originatorInfoList.Add(new NameValue() { Name = "CompanyId", Value = mainItem.CompanyId });
            _originatorInfoList.Add(new NameValue() { Name = "Payment Info", Value = mainItem.PaymentInfo });
            // Concatenating with "" turns each amount into text, and a null would give an empty
            // string.
            _originatorInfoList.Add(new NameValue() { Name = "AmountCr", Value = mainItem.AmountCr + "" });
            _originatorInfoList.Add(new NameValue() { Name = "AmountDr", Value = mainItem.AmountDr + "" });

            gridviewOriginator.DataSource = _originatorInfoList;
            gridviewOriginator.DataBind();

            gridviewReceiver.DataSource = _receiverInfoList;
            gridviewReceiver.DataBind();

            // The change code and message come from application-level data keyed by the item's
            // ChangeCode; Corrected Data is the item's own field.
            var cg = DALUtilities.GetChangeCodesFromApp(Application, nocItem.ChangeCode);
            var _nocGenerated = new List<NameValue>
            {
                new NameValue() { Name = "Change Code", Value = cg.Code },
                new NameValue() { Name = "Message", Value = cg.Message },
                new NameValue() { Name = "Corrected Data", Value = nocItem.CorrectedData }
            };

            gridviewNOCGenerated.DataSource = _nocGenerated;
            gridviewNOCGenerated.DataBind();
        }

        /// <summary>
        /// Only clears the data sources; the grids keep their rows until they are bound again.
        /// </summary>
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
