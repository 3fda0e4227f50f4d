/*
 * Enumerations whose underlying values are numeric codes for addenda types, field errors,
 * originator status, return reasons, service classes and transaction codes. ToWords turns the
 * member names into display text by replacing underscores with spaces. Enum2NameValue holds one
 * such name and value as a pair.
 */
namespace EFT_Proj.Utilities
{
    public class Constants
    {
        /// <summary>
        /// The values are the codes themselves, so members must not be renumbered. Casting an
        /// undefined number such as (Addenda_Type_Codes)6 gives a value whose ToString is "6".
        /// </summary>
        public enum Addenda_Type_Codes {
            Addenda_Record = 5,
            Auto_Return = 99,
            Auto_NOC = 98
        }

        public enum Field_Errors {
            Return_Contains_Incorrect_Bank_Account_Number = 1,
            Return_Contains_Incorrect_Original_Entry_Trace_Number = 2,
            Return_Contains_Incorrect_Dollar_Amount = 3,
            Return_Contains_Incorrect_Individual_Identification_No_or_Identification_No = 4,
            Return_Contains_Incorrect_Transaction_Code = 5,
            Return_Contains_Incorrect_Company_Identification_Number = 6,
            Return_Contains_an_Invalid_Effective_Entry_Date = 7
        }

        public enum Originator_Status_Codes {
            BEFTN = 0,
            Bank = 1,
            Others = 2
        }

        /// <summary>
        /// Codes 71 to 76 follow the range used by Return_Reason_For_Dishn_Return, which is 61 and
        /// 67 to 70.
        /// </summary>
        public enum Return_Reason_For_Contested_dis_Return {
            Misrouted_Dishonored_Return = 71,
            Untimely_Dishonored_Return = 72,
            Timely_Original_Return = 73,
            Corrected_Return = 74,
            Original_Return_Not_a_Duplicate = 75,
            No_Errors_Found = 76
        }

        /// <summary>
        /// Together with ReturnReasonForReturn, this covers every code from 1 to 30 without
        /// overlap, and it adds 32, 34 and 35 on top.
        /// </summary>
        public enum Return_Reason_For_BEFTN_Operator_Returns {
            RB_Not_Qualified_to_Participate = 13,
            Improper_Effective_Entry_Date = 18,
            Amount_Field_Error = 19,
            Addenda_Error = 25,
            Mandatory_Field_Error = 26,
            Trace_Number_Error = 27,
            Routing_Number_Check_Digit_Error = 28,
            RB_Not_Participant_in_Check_Truncation_Program = 30,
            RB_Non_Settlement = 32,
            Return_of_Improper_Debit_Entry = 34,
            Return_of_Improper_Credit_Entry = 35
        }

        /// <summary>
        /// Codes 13, 18, 19 and 25 to 28 are absent here because the operator-return enum holds
        /// them.
        /// </summary>
        public enum ReturnReasonForReturn {
            Insufficient_Funds = 1,
            Account_Closed = 2,
            No_Account_Unable_to_Locate_Account = 3,
            Invalid_Account_Number = 4,
            Unauthorized_Debit_to_Consumer_Account_Using_Corporate_SEC_Code = 5,
            Returned_per_OBs_Request = 6,
            Authorization_Revoked_by_Customer_adjustment_entries = 7,
            Payment_Stopped = 8,
            Uncollected_Funds = 9,
            Customer_Advises_Not_Authorized = 10,
            Reserved = 11,
            Branch_Sold_to_Another_Bank = 12,
            Representative_Payee_Deceased_or_Unable_to_Continue_in_that_Capacity = 14,
            Beneficiary_or_Account_Holder_Other_than_a_Representative_Payee_Deceased = 15,
            Account_Frozen = 16,
            File_Record_Edit_Criteria_Specify = 17,
            Non_Transaction_Account = 20,
            Invalid_Company_Identification = 21,
            Invalid_Individual_ID_Number = 22,
            Credit_Entry_Refused_by_Receiver = 23,
            Duplicate_Entry = 24,
            Corporate_Customer_Advises_Not_Authorized = 29
        }

        public enum Return_Reason_For_Dishn_Return {
            Misrouted_Return = 61,
            Duplicate_Return = 67,
            Untimely_Return = 68,
            Field_Errors = 69,
            Permissible_Return_Entry_Not_Accepted_or_Return_Not_Requested_by_OB = 70
        }

        /// <summary>
        /// Holds only Debit, with the same value 225 as Service_Class_Codes.Debit.
        /// </summary>
        public enum Service_Class_CodesDDI {
            Debit = 225
        }

        public enum Service_Class_Codes {
            Mixed = 200,
            Credit = 220,
            Debit = 225,
            Auto_Accounting_Advices = 280
        }

        /// <summary>
        /// A subset of Service_Class_Codes with the same values, so a cast between the two keeps
        /// the number.
        /// </summary>
        public enum Service_Class_Codes_Used {
            Credit = 220,
            Debit = 225
        }

        public enum Trans_Codes_Auto_Acc {
            Credit_for_BEFTN_debits_originated = 81,
            Debit_for_BEFTN_credits_originated = 82,
            Credit_for_BEFTN_credits_received = 83,
            Debit_for_BEFTN_debits_received = 84,
            Credit_for_BEFTN_credits_in_rejected_batches = 85,
            Debit_for_BEFTN_debits_in_rejected_batches = 86,
            Summary_credit_for_respondent_BEFTN_activity = 87,
            Summary_debit_for_respondent_BEFTN_activity = 88
        }

        /// <summary>
        /// The member names for 41, 51 and 56 list the codes they refer to, such as 42, 43 and 44
        /// for 41.
        /// </summary>
        public enum Trans_Codes_BankGen_Loan {
            C_Auto_Return_or_NOC_forTx_42_43_44 = 41,
            C_Auto_General_Ledger_Deposit_Cr = 42,
            C_Auto_Return_or_NOC_forTx_52_53_54 = 51,
            Automatic_Loan_Account_Deposit_Cr = 52,
            D_Auto_Loan_Account_Debit_Reversals_Only = 55,
            D_Auto_Return_or_NOC_forTx_55 = 56
        }

        /// <summary>
        /// Code 28 has no member, so (Trans_Codes_Current)28 formats as "28".
        /// </summary>
        public enum Trans_Codes_Current {
            C_Curr_Auto_Return_or_NOC_22_23_24 = 21,
            C_Auto_Deposit = 22,
            C_Prenotification_of_Demand_Credit_Authorization = 23,
            C_Zero_Taka_with_remittance_data_CCD_and_CTX = 24,
            D_Reserved = 25,
            D_Auto_Return_or_NOC_forTx_27_28_29 = 26,
            D_Auto_Payment = 27,
            D_Zero_Taka_with_remit_data_CCD_and_CTX_ = 29
        }

        /// <summary>
        /// Codes 33 and 34 have no member.
        /// </summary>
        public enum Trans_Codes_Savings {
            C_Reserved = 30,
            C_Auto_Return_or_NOC_forTx_32_33_34 = 31,
            Automatic_Deposit = 32,
            D_Reserved = 35,
            D_Auto_Return_or_NOC_forTx_37_38_39 = 36,
            Automatic_Payment = 37
        }
    }

    /// <summary>
    /// A name/value pair built from enum members by the currency list helpers, which match name
    /// against the configured outward currency list.
    /// </summary>
    public class Enum2NameValue
    {
        public string name { get; set; }
        public int value { get; set; }
    }
}
