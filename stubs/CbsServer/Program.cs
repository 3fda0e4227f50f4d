// Stand-in for the bank's core-banking host, which can't be had: a small HTTP server written from
// this project's callers (src/Helper/T24.cs, src/DAL/Repo/CbsMiddlewareRepository170.cs).
// Usage: mono CbsServer.exe <port> <working folder>. Accounts live in <folder>/accounts.txt (copied
// from the seed beside the exe if missing), transfers in <folder>/transfers.txt; both are rewritten
// on every change. Paths (GET, query string):
//   /account?routineParam=ACC           -> AccNo~CompanyId~Name~Currency~Address~Balance~MobileNo~Email
//   /ft?ftFunction=I&ftMode=0|1&requestId=&debitAccount=&creditAccount=&amount=&ftCompanyId=
//                                        -> TXNID/requestId/1,message (mode 0 only validates)
//   /ft?ftFunction=D|R|A&txnId=          -> delete (unauthorised) / reverse (authorised) / authorise;
//                                           without txnId the latest live transfer of requestId
//   /accconv?account=ACC                 -> ACC~ACCOUNTNO, or "ERROR: ..." when unknown
// Errors: ERROR|CODE|message (T_ErrorToken "ERROR", T_ErrorParser "|", T_FtSuccess "1").
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace CbsServer
{
    static class Program
    {
        static string accountsFile, transfersFile;
        static List<string[]> rows, transfers;

        static void Main(string[] args)
        {
            Directory.CreateDirectory(args[1]);
            accountsFile = Path.Combine(args[1], "accounts.txt");
            transfersFile = Path.Combine(args[1], "transfers.txt");
            if (!File.Exists(accountsFile))
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "accounts.txt"), accountsFile);
            if (!File.Exists(transfersFile))
                File.WriteAllText(transfersFile, "# TxnId~RequestId~DebitAccount~CreditAccount~Amount~Status~CompanyId~Time\n");
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + int.Parse(args[0]) + "/");
            listener.Start();
            Console.WriteLine("CBS stand-in listening on 127.0.0.1:" + args[0] + ", data in " + args[1]);
            while (true)
            {
                var ctx = listener.GetContext();
                string path = ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant(), answer;
                var q = ctx.Request.QueryString;
                try
                {
                    rows = Read(accountsFile);
                    transfers = Read(transfersFile);
                    answer = path == "account" ? Lookup(q["routineParam"])
                        : path == "ft" ? Transfer(q)
                        : path == "accconv" ? Convert(q["account"])
                        : Error("BAD_PATH", "Unknown path /" + path);
                }
                catch (Exception ex)
                {
                    answer = Error("SYSTEM", ex.Message);
                }
                Console.WriteLine(DateTime.Now.ToString("s") + " /" + path + " " + string.Join("&",
                    q.AllKeys.Where(k => k != "password" && k != "rss").Select(k => k + "=" + q[k])) + " -> " + answer);
                var body = Encoding.UTF8.GetBytes(answer);
                ctx.Response.ContentType = "text/plain; charset=utf-8";
                ctx.Response.OutputStream.Write(body, 0, body.Length);
                ctx.Response.Close();
            }
        }

        static List<string[]> Read(string file)
        {
            return File.ReadAllLines(file).Where(l => l.Trim() != "").Select(l => l.Split('~')).ToList();
        }

        static void Write(string file, List<string[]> lines)
        {
            File.WriteAllLines(file, lines.Select(l => string.Join("~", l)));
        }

        static string Error(string code, string message)
        {
            return "ERROR|" + code + "|" + message;
        }

        static string[] Account(string number)
        {
            return rows.FirstOrDefault(r => !r[0].StartsWith("#") && r.Length >= 8 && r[0] == (number ?? "").Trim());
        }

        static decimal Money(string s)
        {
            return decimal.Parse(s, NumberStyles.Number, CultureInfo.InvariantCulture);
        }

        static void Move(string[] from, string[] to, decimal amount)
        {
            from[5] = (Money(from[5]) - amount).ToString("0.00", CultureInfo.InvariantCulture);
            to[5] = (Money(to[5]) + amount).ToString("0.00", CultureInfo.InvariantCulture);
        }

        static string Lookup(string number)
        {
            var a = Account(number);
            return a == null ? Error("ACCOUNT_NOT_FOUND", "No account " + number) : string.Join("~", a.Take(8));
        }

        static string Convert(string number)
        {
            var a = Account(number) ?? rows.FirstOrDefault(r => !r[0].StartsWith("#") && r.Length > 8 && r[8] != "" && r[8] == (number ?? "").Trim());
            return a == null ? "ERROR: no account " + number : number + "~" + a[0];
        }

        static string Transfer(NameValueCollection q)
        {
            string function = q["ftFunction"] ?? "I", requestId = q["requestId"] ?? "";
            if (function == "I")
            {
                var debit = Account(q["debitAccount"]);
                var credit = Account(q["creditAccount"]);
                decimal amount;
                if (debit == null || credit == null)
                    return Error("ACCOUNT_NOT_FOUND", "No account " + (debit == null ? q["debitAccount"] : q["creditAccount"]));
                if (!decimal.TryParse(q["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0)
                    return Error("INVALID_AMOUNT", "Invalid amount " + q["amount"]);
                if (Money(debit[5]) < amount)
                    return Error("INSUFFICIENT_BALANCE", "Insufficient balance in " + debit[0]);
                string txnId = "FT" + DateTime.Now.ToString("yy") + DateTime.Now.DayOfYear.ToString("000") + (transfers.Count(t => !t[0].StartsWith("#")) + 1).ToString("00000");
                if (q["ftMode"] == "0")
                    return txnId + "/" + requestId + "/1,VALIDATED";
                Move(debit, credit, amount);
                transfers.Add(new[] { txnId, requestId, debit[0], credit[0], amount.ToString("0.00", CultureInfo.InvariantCulture), "INAU", q["ftCompanyId"] ?? "", DateTime.Now.ToString("s") });
                Write(accountsFile, rows);
                Write(transfersFile, transfers);
                return txnId + "/" + requestId + "/1,POSTED";
            }
            string txn = q["txnId"];
            var tr = string.IsNullOrEmpty(txn)
                ? transfers.LastOrDefault(t => t.Length >= 6 && t[1] == requestId && (t[5] == "INAU" || t[5] == "AUTH"))
                : transfers.FirstOrDefault(t => t[0] == txn);
            if (tr == null)
                return Error("TXN_NOT_FOUND", "No transfer " + (string.IsNullOrEmpty(txn) ? "for request " + requestId : txn));
            string needed = function == "R" ? "AUTH" : "INAU";
            if (function != "A" && function != "D" && function != "R")
                return Error("INVALID_FUNCTION", "Unknown ftFunction " + function);
            if (tr[5] != needed)
                return Error("INVALID_STATUS", tr[0] + " is " + tr[5]);
            if (function != "A")
            {
                var debit = Account(tr[2]);
                var credit = Account(tr[3]);
                if (debit == null || credit == null)
                    return Error("ACCOUNT_NOT_FOUND", "No account " + (debit == null ? tr[2] : tr[3]));
                Move(credit, debit, Money(tr[4]));
                Write(accountsFile, rows);
            }
            tr[5] = function == "A" ? "AUTH" : function == "D" ? "DELETED" : "REVERSED";
            Write(transfersFile, transfers);
            return tr[0] + "/" + tr[1] + "/1," + tr[5];
        }
    }
}
