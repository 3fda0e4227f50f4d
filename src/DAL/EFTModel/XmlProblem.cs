/*
 * Records a problem with an XML file: its name, file name and path, a message, and its settlement
 * date.
 */
namespace EFT_Proj.DAL.EFTModel
{
    using System;
    
    public partial class XmlProblem
    {
        public long XmlProblemId { get; set; }
        public string XmlName { get; set; }
        public string Filename { get; set; }
        public string Message { get; set; }
        public System.DateTime SettlementDate { get; set; }
        public string XmlPath { get; set; }
    }
}
