/*
 * Unit checks of helpers that run without the site: the routing-number check digit, the
 * amount-in-words text, parsing an inward EFT XML file into batches, items and addenda, and the
 * AES round trip used for stored core-banking passwords. The parser tests write their input to a
 * temp file, because XmlParser.parseXML takes a path and reports its outcome through an out
 * message as well as its return value.
 */
using System;
using System.IO;
using EFT_Proj.Parser;
using EFT_Proj.Utilities;
using Xunit;

namespace EFT_Proj.Tests
{
    public class RuleTests
    {
        [Fact]
        public void RoutingNumberCheckDigitIsComputedAndVerified()
        {
            // The check digit is worked out from the eight leading digits alone; appending it
            // gives the nine-digit routing number verified below.
            Assert.Equal("6", DALUtilities.CalculateCheckDigit("12345678"));
            Assert.True("123456786".VerifyCheckDigit());
            // Same eight digits with a different ninth digit, so only the check digit decides the
            // result.
            Assert.False("123456787".VerifyCheckDigit());
            // A value too short to be a routing number must fail rather than throw.
            Assert.False("1234".VerifyCheckDigit());
        }

        [Fact]
        public void AmountIsWrittenInWordsWithTakaAndPaisa()
        {
            // 125450.5 splits as 1 lac, 25 thousand, 4 hundred, 50 taka, with the .5 read as fifty
            // paisa; the doubled spaces are collapsed and the ends trimmed so spacing is not part
            // of what is checked.
            Assert.Equal("One Lac Twenty Five Thousand Four Hundred Fifty Taka Fifty Paisa Only",
                DALUtilities.ConvertAmountToText.changeToWordsNew("125450.5").Replace("  ", " ").Trim());
        }

        [Fact]
        public void InwardFileIsParsedIntoBatchesItemsAndAddenda()
        {
            var path = Path.GetTempFileName();
            // One file header, one batch of two entries and one addendum, then batch and file
            // control records; the ADR follows the EDR whose ADRIndicator is 1, and the second EDR
            // has indicator 0 and no addendum.
            File.WriteAllText(path, "<EFT><FHR><PriorityCode>01</PriorityCode><ImmediateDestination>123456786</ImmediateDestination>" +
                "<Currency>BDT</Currency><Session>1</Session></FHR>\r\n" +
                "<BHR><ServiceClassCode>220</ServiceClassCode><CompanyName>ACME</CompanyName><SECC>CCD</SECC><SettlementJDate>100</SettlementJDate><BatchNumber>7</BatchNumber></BHR>\r\n" +
                "<EDR><TransactionCode>22</TransactionCode><ReceivingBank>12345678</ReceivingBank><CheckDigit>6</CheckDigit><DFIAccountNum>0011</DFIAccountNum><Amount>150.75</Amount><ADRIndicator>1</ADRIndicator><TraceNumber>T1</TraceNumber></EDR>\r\n" +
                "<ADR><PaymentInfo>salary</PaymentInfo></ADR>\r\n" +
                "<EDR><TransactionCode>22</TransactionCode><ReceivingBank>12345678</ReceivingBank><CheckDigit>6</CheckDigit><DFIAccountNum>0022</DFIAccountNum><Amount>10</Amount><ADRIndicator>0</ADRIndicator><TraceNumber>T2</TraceNumber></EDR>\r\n" +
                "<BCR><ServiceClassCode>220</ServiceClassCode><TotalCreditAmount>160.75</TotalCreditAmount></BCR>\r\n" +
                "<FCR><BatchCount>1</BatchCount></FCR></EFT>");
            string message;
            var eft = XmlParser.parseXML(path, out message);
            File.Delete(path);

            // Success is reported only through the message text.
            Assert.Equal("Parsing Successful", message);
            var items = eft.Batch[0].Item;
            Assert.Equal(2, items.Length);
            Assert.Equal("0011", items[0].EDR.DFIAccountNum);
            // The addendum is attached to the entry it follows, not kept as a separate batch item.
            Assert.Equal("salary", items[0].ADR[0].PaymentInfo);
            // An entry without an addendum leaves ADR null rather than an empty array.
            Assert.Null(items[1].ADR);
            Assert.Equal("160.75", eft.Batch[0].BCR.TotalCreditAmount);
        }

        [Fact]
        public void MalformedInwardFileGivesParsingError()
        {
            var path = Path.GetTempFileName();
            // An FHR left unclosed makes the XML ill-formed.
            File.WriteAllText(path, "<EFT><FHR></EFT>");
            string message;
            // On a parse failure parseXML returns null and puts the reason in the message.
            Assert.Null(XmlParser.parseXML(path, out message));
            File.Delete(path);
            Assert.StartsWith("Parsing Error", message);
        }

        [Fact]
        public void CoreBankingPasswordSurvivesTheStoredAesRoundTrip()
        {
            // The password is built from two pieces, as the settings page takes it in two halves,
            // and is stored as Base64 of the AES output under the DALSettings key and IV.
            var stored = Convert.ToBase64String(AESEncrypter.Encrypt("inp" + "utter9", DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV));
            Assert.NotEqual("inputter9", stored);
            Assert.Equal("inputter9", AESEncrypter.Decrypt(Convert.FromBase64String(stored), DALSettings.CBS_AES_Key, DALSettings.CBS_AES_IV));
        }
    }
}
