/*
 * Turns an EFT XML file into an EFT object by first rewriting its flat record sequence into nested
 * elements and then deserializing it with XmlSerializer. parseXML calls ModifyXml, which wraps
 * each BHR…BCR run in a Batch element and each EDR record, with any ADR after it, in an Item
 * element. modifyXml is a line-based variant of the same rewrite. Both rewriters return an empty
 * string when anything throws, so deserialization then fails and parseXML reports a parsing error.
 */
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;

namespace EFT_Proj.Parser
{
    class XmlParser
    {
        /// <summary>
        /// Returns the object with "Parsing Successful", or null with the exception message, so
        /// callers must check for null.
        /// </summary>
        public static EFT parseXML(string xmlfile, out string message)
        {
            try
            {
                string modString = ModifyXml(xmlfile);

                // ASCII encoding turns every non-ASCII character into '?' before parsing.
                byte[] t = Encoding.ASCII.GetBytes(modString);
                System.IO.MemoryStream stream111 = new System.IO.MemoryStream(t);
                XmlSerializer x = new XmlSerializer(typeof(EFT));
                XmlTextReader xr = new XmlTextReader(stream111);
                // With no resolver, DTDs and external entities that the file references are not
                // fetched.
                xr.XmlResolver = null;
                object e = x.Deserialize(xr);
                message = "Parsing Successful";
                return (EFT)e;
            }
            catch (Exception ex)
            {
                message = "Parsing Error: " + ex.Message;
                return null;
            }
        }

        private static string modifyXml(string xmlfile)
        {
            try
            {
                string line, temp = "", ztemp = "";
                bool more = false;
                string allLines = "", modAllLines = "";
                StreamReader f = new StreamReader(xmlfile);
                while ((line = f.ReadLine()) != null)
                {
                    more = false;
                    // Only the first matching branch applies to a line, and the tag may sit
                    // anywhere in it.
                    if (line.Contains("<BHR>"))
                    {
                        temp = line.Replace("<BHR>", "<Batch>\r\n<BHR>");
                    }
                    else if (line.Contains("</BCR>"))
                    {
                        temp = line.Replace("</BCR>", "</BCR>\r\n</Batch>");
                    }
                    else if (line.Contains("<EDR>"))
                    {
                        temp = line.Replace("<EDR>", "<Item>\r\n<EDR>");
                    }
                    else if (line.Contains("</EDR>"))
                    {
                        // Reads one line ahead to choose how to close the Item. Before a BCR it
                        // closes; before another EDR it closes and opens the next; otherwise, such
                        // as before an ADR, the line stays unchanged and the ADR branch closes the
                        // Item later. The look-ahead line is appended as-is, so its own tags are
                        // not rewritten. If </EDR> is on the last line, ztemp is null and the
                        // exception returns an empty string.
                        ztemp = f.ReadLine();
                        more = true;
                        if (ztemp.Contains("<BCR>"))
                        {
                            temp = line.Replace("</EDR>", "</EDR>\r\n</Item>");
                        }
                        else if (ztemp.Contains("<EDR>"))
                        {
                            temp = line.Replace("</EDR>", "</EDR>\r\n</Item>\r\n<Item>");
                        }
                        else
                        {
                            temp = line;
                        }
                    }
                    else if (line.Contains("</ADR>"))
                    {
                        temp = line.Replace("</ADR>", "</ADR>\r\n</Item>");
                    }
                    else
                    {
                        temp = line;
                    }
                    allLines += line + "\r\n";
                    modAllLines += temp + "\r\n";
                    if (more == true)
                    {
                        allLines += ztemp + "\r\n";
                        modAllLines += ztemp + "\r\n";
                    }
                }
                f.Close();
                return modAllLines;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        private static string ModifyXml(string xmlfile)
        {
            try
            {
                StreamReader f = new StreamReader(xmlfile);
                string allLines = f.ReadToEnd();
                f.Close();
                // Order matters: </Item> is inserted after a closing EDR or ADR before <Item> is
                // put in front of each EDR. The other way round, the new <Item> would sit between
                // the tags and the two patterns would no longer match.
                allLines = Regex.Replace(allLines, @"<BHR>", "<Batch><BHR>");
                allLines = Regex.Replace(allLines, @"</BCR>", "</BCR></Batch>");
                // Whitespace between the matched tags is dropped. For example, "</EDR>\n<EDR>"
                // becomes "</EDR></Item><EDR>", and after the last step
                // "</EDR></Item><Item><EDR>".
                allLines = Regex.Replace(allLines, @"(</EDR>)\s*(<EDR>|<BCR>)", "$1</Item>$2");
                allLines = Regex.Replace(allLines, @"(</ADR>)\s*(<EDR>|<BCR>)", "$1</Item>$2");
                allLines = Regex.Replace(allLines, @"<EDR>", "<Item><EDR>");
                return allLines;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }
}
