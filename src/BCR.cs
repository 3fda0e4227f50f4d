using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

[Serializable]
[DebuggerStepThrough]
[GeneratedCode( "xsd", "2.0.50727.3038" )]
[DesignerCategory( "code" )]
[XmlRoot( Namespace = "", IsNullable = false )]
[XmlType( AnonymousType = true )]
public class BCR
{
    private string serviceClassCodeField;
    private string entryAddendaCountField;
    private string entryHashField;
    private string totalDebitAmountField;
    private string totalCreditAmountField;
    private string companyIdField;
    private string msgAuthCodeField;
    private string originBankField;
    private string batchNumberField;
    public string ServiceClassCode
    {
        get
        {
            return serviceClassCodeField;
        }
        set
        {
            serviceClassCodeField = value;
        }
    }
    public string EntryAddendaCount
    {
        get
        {
            return entryAddendaCountField;
        }
        set
        {
            entryAddendaCountField = value;
        }
    }
    public string EntryHash
    {
        get
        {
            return entryHashField;
        }
        set
        {
            entryHashField = value;
        }
    }
    public string TotalDebitAmount
    {
        get
        {
            return totalDebitAmountField;
        }
        set
        {
            totalDebitAmountField = value;
        }
    }
    public string TotalCreditAmount
    {
        get
        {
            return totalCreditAmountField;
        }
        set
        {
            totalCreditAmountField = value;
        }
    }
    public string CompanyId
    {
        get
        {
            return companyIdField;
        }
        set
        {
            companyIdField = value;
        }
    }
    public string MsgAuthCode
    {
        get
        {
            return msgAuthCodeField;
        }
        set
        {
            msgAuthCodeField = value;
        }
    }
    public string OriginBank
    {
        get
        {
            return originBankField;
        }
        set
        {
            originBankField = value;
        }
    }
    public string BatchNumber
    {
        get
        {
            return batchNumberField;
        }
        set
        {
            batchNumberField = value;
        }
    }
}
