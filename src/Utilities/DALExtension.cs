/*
 * Extensions for the data layer. They cover enum and money formatting, string encryption and
 * decryption through EncryptionManager, creating repositories on an existing entities object, and
 * reading trace sequence numbers from the database. All sequence reads go through one static lock.
 */
using System;
using System.Data.Entity.Core.Objects;
using System.Data.Entity.Infrastructure;
using System.Web.UI.WebControls;
using EFT_Proj.DAL.EFTModel;
using System.Web.UI;
using System.Web;

namespace EFT_Proj.Utilities
{
    public static class DALExtension
    {
        /// <summary>
        /// Serializes GetSequenceNumber calls across threads in this process only.
        /// </summary>
        private static object dblock = new object();

        public static string ToWordsDal(this System.Enum enumObject)
        {
            return (enumObject.ToString()).Replace('_', ' ');
            
        }

        public static string MoneyFormatDal(this double value, string currency = "BDT")
        {
            try
            {
                // Formats with thousands separators and two decimals, so 1500 gives "1,500.00 BDT"
                // under en-US.
                return value.ToString("N") + " " + currency;
            }
            catch
            {
                return value.ToString();
            }
        }


        public static string Encrypt(this string st)
        {
            return EncryptionManager.Encrypt(st);
        }


        public static string Decrypt(this string st)
        {
            // Removes every NUL character from the decrypted text, such as NUL padding left after
            // the real characters.
            return EncryptionManager.Decrypt(st).Replace("\0", System.String.Empty);
        }


        public static T GetNew<T>(this EFT_NewEntities db) where T : DAL.Repo.RepositoryBase, new() => DAL.Repo.RepositoryBase.GetNew<T>(db);

        /// <summary>
        /// Passes seqName and count to GetTraceSequence and reads the result from the SeqNum output
        /// parameter.
        /// </summary>
        public static long GetSequenceNumber(this EFT_NewEntities db, string seqName, int count = 1) {
            lock (dblock) {
                var outParam = new ObjectParameter("SeqNum", typeof(Int64));
                db.GetTraceSequence(seqName, count, outParam);
                return (long) outParam.Value;
            }
        }

        
    }
}
