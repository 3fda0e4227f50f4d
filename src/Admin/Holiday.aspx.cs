using EFT_Proj.DAL.Repo;
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using EFT_Proj.Utilities;
using EFT_Proj.DAL.EFTModel;

namespace EFT_Proj.Admin
{
    public partial class Holiday : SecuredPage
    {
        readonly HolidayRepository HolidayRepo = new HolidayRepository();
        protected Holiday()
        {

        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                // Set only on the first request. It tells browsers and proxies not to store the
                // page.
                Response.Cache.SetNoStore();
                LoadHolidaySettings();
            }
        }


        protected void btnGetHoliday_Click(object sender, EventArgs e)
        {
            GetHolidayByYear();
        }

        private void GetHolidayByYear()
        {
            lbHolidays.Text = HolidayRepo.GetHolidayList(txtYear.TrimmedText());
        }


        // Looks for date and add on holiday table if date is valid..
        // Show the result on label
        protected void btnAddHoliday_Click(object sender, EventArgs e)
        {
            // DateTime.MinValue is treated as "no valid date". Such input changes nothing, but the
            // list is still refreshed.
            DateTime date = txtDate.Text.Trim().getDateFromString();
            if (!date.Equals(DateTime.MinValue))
                HolidayRepo.AddHoliday(date);

            // Refreshes the list for the year typed in txtYear, which may differ from the year of
            // the date just added.
            GetHolidayByYear();
        }

        protected void btnDelHoliday_Click(object sender, EventArgs e)
        {

            DateTime date = txtDate.Text.Trim().getDateFromString();
            if (!date.Equals(DateTime.MinValue))
                HolidayRepo.DeleteHoliday(date);

            GetHolidayByYear();

        }

        private void LoadHolidaySettings()
        {
            string friday;
            string saturday;

            //Retrieve stored info on holiday table and show settled info on two radio buttons..
            HolidayRepo.GetWeeklyHoliday(out friday, out saturday);
            // Stored values are assigned directly, so they must equal the values of the radio
            // items.
            RadioFriday.SelectedValue = friday;
            RadioSaturday.SelectedValue = saturday;
        }

        // Fiday on and off button trigger on change method
        protected void RadioFriday_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saved immediately on every change, with no confirmation message.
            HolidayRepo.UpdateWeeklyHoliday(DALSettings.IsFridayOpen, RadioFriday.SelectedValue);
        }

        // Saturday on and off button trigger on change method
        protected void RadioSaturday_SelectedIndexChanged(object sender, EventArgs e)
        {
            HolidayRepo.UpdateWeeklyHoliday(DALSettings.IsSaturdayOpen, RadioSaturday.SelectedValue);
        }
    }
}
