/*
 * Builds a one-day advice summary for the logged-in branch and sends it back as a PDF download.
 * The button handler parses the date, fetches summary rows for the session's branch, binds them to
 * the grid, writes the formatted date to the label and then renders the same rows through a local
 * report. The grid's row-bound handler adds each row's NetAmount to a field and writes the total
 * into the footer. The report takes its date parameter from the label text, so the label must be
 * set before rendering.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.Reporting.WebForms;

using EFT_Proj.Utilities;
using EFT_Proj.DAL.Entities;
using EFT_Proj.DAL.Repo;
using EFT_Proj.DAL;

namespace EFT_Proj.Admin
{
    public partial class Advice : SecuredPage
    {

        BranchRepo branchRepo = new BranchRepo();
        ReportRepository repRepo;

        double NetAmount;

        protected Advice() 
        {
            // The report repository is created on the branch repository's DB, so both read through
            // the same context.
            repRepo = RepositoryBase.GetNew<ReportRepository>(branchRepo.DB);
            BypassChecking = true;
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            if(!IsPostBack)
            {
                tbFromDate.Text = DateTime.Now.ToString("dd/MM/yyyy");

            }
        }



        protected void btnGenReport_Click(object sender, EventArgs e)
        {
            GetAcdviceSummary();
        }

        void GetAcdviceSummary()
        {
            // Cleared before binding because the row-bound handler adds to it for each data row.
            NetAmount = 0;
            DateTime sDate;
            sDate = default(DateTime).getDateFromString(tbFromDate.TrimmedText());
            // A MinValue result is treated as an unparsable date: the grid is emptied and nothing
            // is rendered.
            if (sDate == DateTime.MinValue)
            {
                label.Text = "Date Error.";
                gridviewItems.DataBindShortcut(null);
                return;
            }

            string ownBank = EFT_Proj.Utilities.Settings.GetOwnBank();

            // With no own bank code configured, the method returns without touching the grid or
            // the label.
            if (string.IsNullOrEmpty(ownBank))
            {
                return;
            }

            // The same date is passed as start and end, which gives a single-day summary. Session
            // branch_id must hold a number: a missing entry throws NullReferenceException and a
            // non-numeric one throws FormatException.
            var mySummaryData = repRepo.GetSummaryReportByBranch(sDate, sDate, branchRepo.GetOwnBranches(), SettlementReportType.All, ownBank, 0, 0, long.Parse(Session["branch_id"].ToString()));

            gridviewItems.DataBindShortcut(mySummaryData);

            label.Text = sDate.ToString("dd MMM yyyy");

            GeneratePDF("EdrBatchInList", mySummaryData);
        }

        protected void PrintAdvice(object sender, EventArgs e)
        {
            try
            {
                Control row = ((LinkButton)sender).Parent.Parent;
            }
            catch (Exception ex)
            {
                label.Text = ex.Message + (ex.InnerException == null ? "" : ex.InnerException.Message);
            }
        }


        private void GeneratePDF(string dataSourceName, object dataList)
        {
            LocalReport localReport = new LocalReport();
            string deviceInfo =
            "<DeviceInfo>" +
                "  <OutputFormat>EMF</OutputFormat>" +
                "  <PageWidth>8.27in</PageWidth>" +
                "  <PageHeight>11.69in</PageHeight>" +
                "  <MarginTop>0.0in</MarginTop>" +
                "  <MarginLeft>0in</MarginLeft>" +
                "  <MarginRight>0in</MarginRight>" +
                "  <MarginBottom>0in</MarginBottom>" +
                "</DeviceInfo>";
            localReport.ReportPath = @"Admin\AdviceCr.rdlc";


            Warning[] warnings;
            string[] streams;
            string mimeType, encoding, extension;

            //Parameters
            List<ReportParameter> param = new List<ReportParameter>();
            param.Add(new ReportParameter("Bank", Settings.OwnBankName));
            param.Add(new ReportParameter("ReportName", "Advice"));
            // Takes the formatted date text that GetAcdviceSummary writes to the label just before
            // it calls here.
            param.Add(new ReportParameter("Date", label.Text));

            param.Add(new ReportParameter("acc", "180-XBNK-LPO"));

            localReport.SetParameters(param.ToArray());



            // The name must match the dataset name the report definition expects; the caller
            // passes EdrBatchInList.
            ReportDataSource reportDataSource = new ReportDataSource(dataSourceName);
            reportDataSource.Value = dataList;

            localReport.DataSources.Add(reportDataSource);
            byte[] pdfRendered = localReport.Render(
            "PDF", deviceInfo, out mimeType, out encoding, out extension, out streams, out warnings);

            // The buffered page output is replaced with the PDF bytes, and Response.End stops
            // further processing, so this request returns only the file.
            Response.Clear();
            Response.ContentType = mimeType;
            Response.AddHeader("Content-Disposition",
                               "attachment; filename=" + "Advice" + "." + extension);
            Response.OutputStream.Write(pdfRendered, 0, pdfRendered.Length);
            Response.End();
        }


        protected void gridviewItems_RowDataBound(object sender, GridViewRowEventArgs e)
        {
            if (e.Row.RowType == DataControlRowType.DataRow)
            {
                // Rows are expected to be ItemEntityBankwiseBB; any other item type yields null
                // and the next line throws.
                ItemEntityBankwiseBB myData = e.Row.DataItem as ItemEntityBankwiseBB;
                NetAmount += myData.NetAmount;
            }
            else if (e.Row.RowType == DataControlRowType.Footer)
            {
                e.Row.Cells[0].Text = "Total";
                // The footer is bound after all data rows, so it holds the full sum, e.g. rows of
                // 150.5 and 200 give 350.5, written with default double formatting.
                e.Row.Cells[2].Text = NetAmount + "";
            }
        }
    }
}
