/*
 * Lets a branch user search inward items by trace number and settlement date and lists the matches
 * in a grid. On the first GET, non-admin users are sent to the unauthorized page once the cut-off
 * time held in settings has passed. The search button and the refresh postback both reload the
 * grid the same way.
 */
using System;
using System.Linq;
using EFT_Proj.DAL.Repo;
using EFT_Proj.Utilities;

namespace EFT_Proj.Inward
{
    public partial class CheckSingleItem : SecuredPage
    {
        private readonly InTransactionRepo _inTransactionRepo = new InTransactionRepo();
        private BranchRepo _branchRepo;
        private ApplicationRepository _applicationRepository;

        protected CheckSingleItem()
        {
            this._branchRepo = RepositoryBase.GetNew<BranchRepo>(_inTransactionRepo.DB);
            this._applicationRepository = RepositoryBase.GetNew<ApplicationRepository>(_inTransactionRepo.DB);
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack && !IsAdmin())
            {
                CheckOperationPermission();
            }
        }

        /// <summary>
        /// Reads the cut-off as hours:minutes, e.g. 15:30 gives h=15 and m=30, so at 15:31 the
        /// current time of day is later and the user is redirected. Only time of day is compared,
        /// so the date used to build tx plays no part.
        /// </summary>
        private void CheckOperationPermission()
        {
            var settingsRepo = new SettingsRepository
            {
                DB = this._inTransactionRepo.DB
            };

            string outwardCutOffTime = settingsRepo.GetSettingsValue(DALSettings.BranchOutRetTime);
            try
            {
                int h = Convert.ToInt32(outwardCutOffTime.Split(':')[0]);
                int m = Convert.ToInt32(outwardCutOffTime.Split(':')[1]);

                DateTime tx = new DateTime(1, 1, 1, h, m, 0);
                if (DateTime.Now.TimeOfDay > tx.TimeOfDay)
                {
                    Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
                }
            }
            catch (Exception)
            {
                // A missing setting, one without a colon, or one with non-numeric parts also ends
                // in this redirect.
                Response.Redirect("/UnAuthorized.aspx?type=" + DALSettings.BranchOutRetTime);
            }
        }

        protected void buttonSearch_Click(object sender, EventArgs e)
        {
            LoadItemsGridView();
        }

        protected void refreshList(object sender, EventArgs e)
        {
            LoadItemsGridView();
        }

        private void LoadItemsGridView()
        {
            // The search is limited to the current page's BranchId, with the settlement date
            // parsed from the trimmed text.
            var txProcessDate = textSettlementDate.TrimmedText().getDateFromString();
            var lstItems = this._inTransactionRepo.GetItemsByTraceNoAndSettlementDate(textTraceNo.TrimmedText(), BranchId, txProcessDate, 0)
                .ToList();
            gridviewTxList.DataBindShortcut(lstItems);
        }
    }
}
