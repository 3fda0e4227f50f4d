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
public class FCR
{
    private string batchCountField;
    private string entryAddendaCountField;
    private string entryHashField;
    private string debitAmountField;
    private string creditAmountField;
    public string BatchCount
    {
        get
        {
            return batchCountField;
        }
        set
        {
            batchCountField = value;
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
    public string DebitAmount
    {
        get
        {
            return debitAmountField;
        }
        set
        {
            debitAmountField = value;
        }
    }
    public string CreditAmount
    {
        get
        {
            return creditAmountField;
        }
        set
        {
            creditAmountField = value;
        }
    }
}
