using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class EFT {
        
        private FHR fHRField;
        
        private Batch[] batchField;
        
        private FCR fCRField;
        
        /// <remarks/>
        public FHR FHR {
            get {
                return this.fHRField;
            }
            set {
                this.fHRField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Batch")]
        public Batch[] Batch {
            get {
                return this.batchField;
            }
            set {
                this.batchField = value;
            }
        }
        
        /// <remarks/>
        public FCR FCR {
            get {
                return this.fCRField;
            }
            set {
                this.fCRField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class FHR {
        
        private string priorityCodeField;
        
        private string immediateDestinationField;
        
        private string immediateOriginField;
        
        private string creationDateField;
        
        private string creationTimeField;
        
        private string fileIdModifierField;
        
        private string formatCodeField;
        
        private string immediateDestinationNameField;
        
        private string immediateOriginNameField;

        private string referenceCodeField;

        private string currencyField;

        private string sessionField;
        
 
        /// <remarks/>
        public string PriorityCode {
            get {
                return this.priorityCodeField;
            }
            set {
                this.priorityCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ImmediateDestination {
            get {
                return this.immediateDestinationField;
            }
            set {
                this.immediateDestinationField = value;
            }
        }
        
        /// <remarks/>
        public string ImmediateOrigin {
            get {
                return this.immediateOriginField;
            }
            set {
                this.immediateOriginField = value;
            }
        }
        
        /// <remarks/>
        public string CreationDate {
            get {
                return this.creationDateField;
            }
            set {
                this.creationDateField = value;
            }
        }
        
        /// <remarks/>
        public string CreationTime {
            get {
                return this.creationTimeField;
            }
            set {
                this.creationTimeField = value;
            }
        }
        
        /// <remarks/>
        public string FileIdModifier {
            get {
                return this.fileIdModifierField;
            }
            set {
                this.fileIdModifierField = value;
            }
        }
        
        /// <remarks/>
        public string FormatCode {
            get {
                return this.formatCodeField;
            }
            set {
                this.formatCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ImmediateDestinationName {
            get {
                return this.immediateDestinationNameField;
            }
            set {
                this.immediateDestinationNameField = value;
            }
        }
        
        /// <remarks/>
        public string ImmediateOriginName {
            get {
                return this.immediateOriginNameField;
            }
            set {
                this.immediateOriginNameField = value;
            }
        }
        
        /// <remarks/>
        public string ReferenceCode {
            get {
                return this.referenceCodeField;
            }
            set {
                this.referenceCodeField = value;
            }
        }

        /// <remarks/>
        public string Currency {
            get {
                return this.currencyField;
            }
            set {
                this.currencyField = value;
            }
        }

        /// <remarks/>
        public string Session {
            get {
                return this.sessionField;
            }
            set {
                this.sessionField = value;
            }
        }

    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Batch {
        
        private BHR bHRField;
        
        private Item[] itemField;
        
        private BCR bCRField;
        
        /// <remarks/>
        public BHR BHR {
            get {
                return this.bHRField;
            }
            set {
                this.bHRField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Item")]
        public Item[] Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
            }
        }
        
        /// <remarks/>
        public BCR BCR {
            get {
                return this.bCRField;
            }
            set {
                this.bCRField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class BHR {
        
        private string serviceClassCodeField;
        
        private string companyNameField;
        
        private string companyDiscretionaryDataField;
        
        private string companyIdField;
        
        private string sECCField;
        
        private string companyEntryDescField;
        
        private string companyDescDateField;
        
        private string effectiveEntryDateField;
        
        private string settlementJDateField;
        
        private string origStatusCodeField;
        
        private string origBankField;
        
        private string batchNumberField;
        
        /// <remarks/>
        public string ServiceClassCode {
            get {
                return this.serviceClassCodeField;
            }
            set {
                this.serviceClassCodeField = value;
            }
        }
        
        /// <remarks/>
        public string CompanyName {
            get {
                return this.companyNameField;
            }
            set {
                this.companyNameField = value;
            }
        }
        
        /// <remarks/>
        public string CompanyDiscretionaryData {
            get {
                return this.companyDiscretionaryDataField;
            }
            set {
                this.companyDiscretionaryDataField = value;
            }
        }
        
        /// <remarks/>
        public string CompanyId {
            get {
                return this.companyIdField;
            }
            set {
                this.companyIdField = value;
            }
        }
        
        /// <remarks/>
        public string SECC {
            get {
                return this.sECCField;
            }
            set {
                this.sECCField = value;
            }
        }
        
        /// <remarks/>
        public string CompanyEntryDesc {
            get {
                return this.companyEntryDescField;
            }
            set {
                this.companyEntryDescField = value;
            }
        }
        
        /// <remarks/>
        public string CompanyDescDate {
            get {
                return this.companyDescDateField;
            }
            set {
                this.companyDescDateField = value;
            }
        }
        
        /// <remarks/>
        public string EffectiveEntryDate {
            get {
                return this.effectiveEntryDateField;
            }
            set {
                this.effectiveEntryDateField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string SettlementJDate {
            get {
                return this.settlementJDateField;
            }
            set {
                this.settlementJDateField = value;
            }
        }
        
        /// <remarks/>
        public string OrigStatusCode {
            get {
                return this.origStatusCodeField;
            }
            set {
                this.origStatusCodeField = value;
            }
        }
        
        /// <remarks/>
        public string OrigBank {
            get {
                return this.origBankField;
            }
            set {
                this.origBankField = value;
            }
        }
        
        /// <remarks/>
        public string BatchNumber {
            get {
                return this.batchNumberField;
            }
            set {
                this.batchNumberField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class Item {
        
        private EDR eDRField;
        
        private ADR[] aDRField;
        
        /// <remarks/>
        public EDR EDR {
            get {
                return this.eDRField;
            }
            set {
                this.eDRField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("ADR")]
        public ADR[] ADR {
            get {
                return this.aDRField;
            }
            set {
                this.aDRField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class EDR {
        
        private string transactionCodeField;
        
        private string receivingBankField;
        
        private string checkDigitField;
        
        private string dFIAccountNumField;
        
        private string amountField;
        
        private string adviceRTField;
        
        private string idNumberField;
        
        private string aDRCountField;
        
        private string receiverNameField;
        
        private string receivingCompanyIdField;
        
        private string individualIdField;
        
        private string individualNameField;
        
        private string discretionaryDataField;
        
        private string aDRIndicatorField;
        
        private string traceNumberField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string TransactionCode {
            get {
                return this.transactionCodeField;
            }
            set {
                this.transactionCodeField = value;
            }
        }
        
        /// <remarks/>
        public string ReceivingBank {
            get {
                return this.receivingBankField;
            }
            set {
                this.receivingBankField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string CheckDigit {
            get {
                return this.checkDigitField;
            }
            set {
                this.checkDigitField = value;
            }
        }
        
        /// <remarks/>
        public string DFIAccountNum {
            get {
                return this.dFIAccountNumField;
            }
            set {
                this.dFIAccountNumField = value;
            }
        }
        
        /// <remarks/>
        public string Amount {
            get {
                return this.amountField;
            }
            set {
                this.amountField = value;
            }
        }
        
        /// <remarks/>
        public string AdviceRT {
            get {
                return this.adviceRTField;
            }
            set {
                this.adviceRTField = value;
            }
        }
        
        /// <remarks/>
        public string IdNumber {
            get {
                return this.idNumberField;
            }
            set {
                this.idNumberField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ADRCount {
            get {
                return this.aDRCountField;
            }
            set {
                this.aDRCountField = value;
            }
        }
        
        /// <remarks/>
        public string ReceiverName {
            get {
                return this.receiverNameField;
            }
            set {
                this.receiverNameField = value;
            }
        }
        
        /// <remarks/>
        public string ReceivingCompanyId {
            get {
                return this.receivingCompanyIdField;
            }
            set {
                this.receivingCompanyIdField = value;
            }
        }
        
        /// <remarks/>
        public string IndividualId {
            get {
                return this.individualIdField;
            }
            set {
                this.individualIdField = value;
            }
        }
        
        /// <remarks/>
        public string IndividualName {
            get {
                return this.individualNameField;
            }
            set {
                this.individualNameField = value;
            }
        }
        
        /// <remarks/>
        public string DiscretionaryData {
            get {
                return this.discretionaryDataField;
            }
            set {
                this.discretionaryDataField = value;
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType="integer")]
        public string ADRIndicator {
            get {
                return this.aDRIndicatorField;
            }
            set {
                this.aDRIndicatorField = value;
            }
        }
        
        /// <remarks/>
        public string TraceNumber {
            get {
                return this.traceNumberField;
            }
            set {
                this.traceNumberField = value;
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "2.0.50727.3038")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true)]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="", IsNullable=false)]
    public class ADR {
        
        private string addendaTypeCodeField;
        
        private string paymentInfoField;
        
        private string returnReasonField;
        
        private string originalTraceNumberField;
        
        private string dateOfDeathField;
        
        private string originalReceivingBankField;
        
        private string addendaInformationField;
        
        private string traceNumberField;
        
        private string addendaSeqNumField;
        
        private string entryDetailSeqNumField;
        
        /// <remarks/>
        public string AddendaTypeCode {
            get {
                return this.addendaTypeCodeField;
            }
            set {
                this.addendaTypeCodeField = value;
            }
        }

        /// <remarks/>
        public string PaymentInfo {
            get {
                return this.paymentInfoField;
            }
            set {
                this.paymentInfoField = value;
            }
        }

        /// <remarks/>
        public string ChangeCode {
            get;
            set;
        }

        /// <remarks/>
        public string RefusedCORCode {
            get;
            set;
        }

        /// <remarks/>
        public string OriginalEntryTN {
            get;
            set;
        }

        /// <remarks/>
        public string ContestedDishonouredRRC {
            get;
            set;
        }

        /// <remarks/>
        public string ReturnReason {
            get {
                return this.returnReasonField;
            }
            set {
                this.returnReasonField = value;
            }
        }

        /// <remarks/>
        public string DishonouredReturnReason {
            get;
            set;
        }

        /// <remarks/>
        public string OriginalTraceNumber {
            get;
            set;
        }

        /// <remarks/>
        public string OriginalReturnDate {
            get;
            set;
        }

        /// <remarks/>
        public string DateOfDeath {
            get {
                return this.dateOfDeathField;
            }
            set {
                this.dateOfDeathField = value;
            }
        }

        /// <remarks/>
        public string OriginalReceivingBank {
            get;
            set;
        }

        /// <remarks/>
        public string OriginalSettlementDate {
            get;
            set;
        }

        /// <remarks/>
        public string ReturnTraceNumber {
            get;
            set;
        }

        /// <remarks/>
        public string ReturnSettlementDate {
            get;
            set;
        }

        /// <remarks/>
        public string ReturnReasonCode {
            get;
            set;
        }

        /// <remarks/>
        public string DishonouredRTN {
            get;
            set;
        }

        /// <remarks/>
        public string DishonouredRSD {
            get;
            set;
        }

        /// <remarks/>
        public string DishonouredRRC {
            get;
            set;
        }

        /// <remarks/>
        public string AddendaInformation {
            get;
            set;
        }

        /// <remarks/>
        public string TraceNumber {
            get;
            set;
        }

        /// <remarks/>
        public string CorrectedData {
            get;
            set;
        }

        /// <remarks/>
        public string ChangeCode_RNOC {
            get;
            set;
        }

        /// <remarks/>
        public string CORTraceSeqNum {
            get;
            set;
        }

        /// <remarks/>
        public string AddendaSeqNum {
            get {
                return this.addendaSeqNumField;
            }
            set {
                this.addendaSeqNumField = value;
            }
        }
        
        /// <remarks/>
        public string EntryDetailSeqNum {
            get {
                return this.entryDetailSeqNumField;
            }
            set {
                this.entryDetailSeqNumField = value;
            }
        }
    }
