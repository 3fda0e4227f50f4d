/*
 * Pairs an int transaction Code with its Details text and its Type.
 */
using System;

namespace EFT_Proj.DAL.Entities
{
    public class TransactionDetail
    {
        public int Code { get; set; }
        public string Details { get; set; }
        public string Type { get; set; }
    }
}
