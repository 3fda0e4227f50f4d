/*
 * Creates a notification of change for one inward item whose id comes from the EDR_ID query value.
 * The first GET fills the change-code list and stores the id in a hidden field. The submit handler
 * reads that id back and passes it, with the chosen code and the corrected data, to
 * CreateNoCEntry, then shows either success or the error text.
 */
using System;
using System.Linq;
using EFT_Proj.DAL;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class NoCProcess : SecuredPage
    {
        private long edrId = -1;

        private ApplicationRepository _appRepo;
        private InTransactionRepo _inTrxRepo;

        protected NoCProcess()
        {
            BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            // Repositories are created on every request, before the id check, so the click
            // handler, which runs after Page_Load, has them available; InTransactionRepo is built
            // from the application repository's DB.
            _appRepo = new ApplicationRepository();
            _inTrxRepo = RepositoryBase.GetNew<InTransactionRepo>(_appRepo.DB);

            if (this.Page.Request.QueryString[Settings.EDR_ID] == null)
                return;

            if (!IsPostBack)
            {
                comboNoC.DataSource = _appRepo.GetNoCByGroup("NOTIFICATION OF CHANGE CODES").ToList();
                comboNoC.DataBind();

                edrInId.Value = Convert.ToInt64(this.Page.Request.QueryString[Settings.EDR_ID]).ToString();
            }
        }

        protected void ProcessEdrItem(object sender, EventArgs e)
        {
            edrId = Convert.ToInt64(edrInId.Value);
            try
            {
                _inTrxRepo.CreateNoCEntry(edrId, comboNoC.SelectedValue, textCorrectedData.Text, this.Application);
                ShowMessage(true, "NOC is generated successfully.");
            }
            catch (EftException ex)
            {
                // Only EftException is turned into a message here; an inner exception's text is
                // appended after an HTML line break, e.g. "Failed<br>Timeout".
                string strExc = ex.InnerException == null ? ex.Message : ex.Message + "<br>" + ex.InnerException.Message;
                ShowMessage(true, strExc);
            }
        }
        private void ShowMessage(bool isVisible, string message)
        {
            this.PanelError.Visible = isVisible;
            this.labelError.Text = message;
        }

    }
}
