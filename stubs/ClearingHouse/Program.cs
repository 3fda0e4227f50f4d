// Stand-in for the clearing house (BACH), which can't be had: the side that acknowledges each outward file
// the bank sent to its FTP server, written from ParseAckAll, the reader of the acknowledgements.
// Usage: mono ClearingHouse.exe <FTP outward folder> <acknowledgement folder> <session> [reject] [file ...]
// For each .xml file in the FTP folder (or each file named) that has no acknowledgement yet, it parses the
// file with the project's own BEFTN XML classes and writes <name>.ack into the acknowledgement folder
// (the bank's PathOut + PathComplete, where ParseAckAll reads it): FileRejectStatus 0 with the session
// number when the file parses, 1 with the reason when it does not parse or when "reject" is given.
using System;
using System.IO;
using System.Linq;
using System.Security;
using EFT_Proj.Parser;

namespace ClearingHouse
{
    static class Program
    {
        static int Main(string[] args)
        {
            string ftpFolder = args[0], ackFolder = args[1], session = args[2];
            bool reject = args.Length > 3 && args[3] == "reject";
            var named = args.Skip(reject ? 4 : 3).ToList();
            var files = named.Count > 0 ? named.Select(n => Path.Combine(ftpFolder, n))
                : Directory.GetFiles(ftpFolder, "*.xml").Where(f => !File.Exists(Path.Combine(ackFolder, Path.ChangeExtension(Path.GetFileName(f), ".ack"))));
            foreach (var file in files.ToList())
            {
                string message;
                var eft = XmlParser.parseXML(file, out message);
                bool accepted = eft != null && !reject;
                string reason = eft == null ? message : reject ? "Rejected by the clearing house" : "Accepted";
                var ack = "<Acknowledgement>\r\n  <FileName>" + SecurityElement.Escape(Path.GetFileName(file)) + "</FileName>\r\n" +
                    "  <FileRejectStatus>" + (accepted ? "0" : "1") + "</FileRejectStatus>\r\n" +
                    (accepted ? "  <Session>" + session + "</Session>\r\n" : "") +
                    "  <Reason>" + SecurityElement.Escape(reason) + "</Reason>\r\n</Acknowledgement>\r\n";
                File.WriteAllText(Path.Combine(ackFolder, Path.ChangeExtension(Path.GetFileName(file), ".ack")), ack);
                Console.WriteLine(Path.GetFileName(file) + ": " + (accepted ? "accepted, session " + session : "rejected, " + reason));
            }
            return 0;
        }
    }
}
