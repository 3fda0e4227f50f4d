/*
 * Stores and looks up customers and accounts through the DB context inherited from RepositoryBase.
 * AddUpdateCustomer inserts when the id is 0 and otherwise loads the row through GetCustomerByID
 * and edits it. FindCustomer and GetCustomerDetails read customers, while AddAccount and
 * GetAccount work on accounts keyed by account number. Most methods catch exceptions and report
 * them as false or null rather than throwing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EFT_Proj.DAL.EFTModel;
using EFT_Proj.Utilities;

namespace EFT_Proj.DAL.Repo
{
    public class CustomerRepository : RepositoryBase
    {

        /// <summary>
        /// Returns false instead of throwing on any failure, including an unknown non-zero id,
        /// where editing the null customer throws and is caught.
        /// </summary>
        public bool AddUpdateCustomer(long id, string name, string contact, string address, double limit, long branchID)
        {
            try
            {
                if (id == 0)
                {
                    Customer newCustomer = new Customer
                    {
                        Name = name,
                        Address = string.IsNullOrWhiteSpace(address) ? "-" : address.subStringOurs(200),
                        Contact = string.IsNullOrWhiteSpace(contact) ? "-" : contact.subStringOurs(20),
                        Branch_Id_FK = branchID,
                        Limit_Send = limit,
                    };

                    DB.Customers.Add(newCustomer);
                    DB.SaveChanges();
                    return true;
                }
                else
                {
                    Customer customer = GetCustomerByID(id);
                    customer.Name = name;
                    customer.Address = string.IsNullOrWhiteSpace(address) ? "-" : address.subStringOurs(200);
                    customer.Contact = string.IsNullOrWhiteSpace(contact) ? "-" : contact.subStringOurs(20);
                    customer.Limit_Send = limit;
                    customer.Branch_Id_FK = branchID;
                    SaveAll();
                    return true;
                }

            }
            catch
            {
                return false;
            }

        }


        internal IEnumerable<Customer> FindCustomer(string id, string name, long branchid)
        {

            long cust_id = 0;
            try
            {
                // An id that cannot be parsed, such as "abc", becomes 0, so only the name test can
                // then match.
                cust_id = Convert.ToInt64(id);
            }
            catch
            {
                cust_id = 0;
            }

            // A customer matches on exact id or on a case-insensitive name substring, always
            // within the given branch; an empty name matches every customer in that branch.
            return DB.Customers.Where(c => (c.Branch_Id_FK == branchid) && (c.Customer_Id == cust_id || c.Name.ToLower().Contains(name.ToLower()))).ToList();

        }

        internal Customer GetCustomerByID(long custId)
        {
            // Null when no customer has this id.
            return DB.Customers.Where(c => c.Customer_Id == custId).FirstOrDefault();
        }

        internal string GetCustomerDetails(long id)
        {
            Customer customer = GetCustomerByID(id);
            // Returns the literal text "Null" for an unknown id.
            return customer == null ? "Null" :
                "Name: " + customer.Name + " ID: " + customer.Customer_Id + " Limit (TK):" + customer.Limit_Send +
                " Contact:" + customer.Contact + " Branch:" + customer.Branch.BranchName;
        }

        internal bool AddAccount(string accno, string name)
        {
            try
            {
                // A duplicate account number inserts nothing and returns false; new accounts start
                // with isvalidated set to true.
                if (!DB.Accounts.Any(ac => ac.AccountNo == accno))
                {
                    DB.Accounts.Add(new Account()
                    {
                        AccountNo = accno,
                        Name = name,
                        isvalidated = true
                    });
                    DB.SaveChanges();
                    return true;
                }

            }
            catch (Exception ex)
            {

                return false;
            }

            return false;
        }

        internal Account GetAccount(string accno)
        {
            try
            {
                // Null both when the number is unknown and when the query throws.
                return DB.Accounts.Where(a => a.AccountNo == accno).FirstOrDefault();
            }
            catch (Exception ex)
            {

                return null;
            }

        }
    }
}
