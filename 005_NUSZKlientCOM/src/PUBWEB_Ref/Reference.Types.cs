namespace NUSZKlient_COM.PUBWEB_Ref {
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class Ubezpieczeni : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string idntyfikatorField;
        
        private string znacznikCzasuField;
        
        private string pESELField;
        
        private string nIPField;
        
        private string dOKTYPField;
        
        private string dOKSERNRField;
        
        private string xLOGINField;

        private string xHASLOField;

        private string nAZWISKOField;
        
        private string iMPIERWSZEField;
        
        private string dATAURODZField;
        
        /// <remarks/>
        public string Identyfikator {
            get {
                return this.idntyfikatorField;
            }
            set {
                this.idntyfikatorField = value;
                this.RaisePropertyChanged("Idntyfikator");
            }
        }
        
        /// <remarks/>
        public string ZnacznikCzasu {
            get {
                return this.znacznikCzasuField;
            }
            set {
                this.znacznikCzasuField = value;
                this.RaisePropertyChanged("ZnacznikCzasu");
            }
        }
        
        /// <remarks/>
        public string PESEL {
            get {
                return this.pESELField;
            }
            set {
                this.pESELField = value;
                this.RaisePropertyChanged("PESEL");
            }
        }
        
        /// <remarks/>
        public string NIP {
            get {
                return this.nIPField;
            }
            set {
                this.nIPField = value;
                this.RaisePropertyChanged("NIP");
            }
        }
        
        /// <remarks/>
        public string DOKTYP {
            get {
                return this.dOKTYPField;
            }
            set {
                this.dOKTYPField = value;
                this.RaisePropertyChanged("DOKTYP");
            }
        }
        
        /// <remarks/>
        public string SeriaiNumerDokumentu {
            get {
                return this.dOKSERNRField;
            }
            set {
                this.dOKSERNRField = value;
                this.RaisePropertyChanged("DOKSERNR");
            }
        }

        /// <remarks/>
        public string XLOGIN
        {
            get
            {
                return this.xLOGINField;
            }
            set
            {
                this.xLOGINField = value;
                this.RaisePropertyChanged("XLOGIN");
            }
        }

        /// <remarks/>
        public string XHASLO
        {
            get
            {
                return this.xHASLOField;
            }
            set
            {
                this.xHASLOField = value;
                this.RaisePropertyChanged("XHASLO");
            }
        }

        /// <remarks/>
        public string Nazwisko {
            get {
                return this.nAZWISKOField;
            }
            set {
                this.nAZWISKOField = value;
                this.RaisePropertyChanged("NAZWISKO");
            }
        }
        
        /// <remarks/>
        public string IMPIERWSZE {
            get {
                return this.iMPIERWSZEField;
            }
            set {
                this.iMPIERWSZEField = value;
                this.RaisePropertyChanged("IMPIERWSZE");
            }
        }
        
        /// <remarks/>
        public string DATAURODZ {
            get {
                return this.dATAURODZField;
            }
            set {
                this.dATAURODZField = value;
                this.RaisePropertyChanged("DATAURODZ");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class Komplety : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string przedzialIdField;
        
        private string okresField;
        
        private string znacznikCzasuField;
        
        /// <remarks/>
        public string PrzedzialId {
            get {
                return this.przedzialIdField;
            }
            set {
                this.przedzialIdField = value;
                this.RaisePropertyChanged("PrzedzialId");
            }
        }
        
        /// <remarks/>
        public string Okres {
            get {
                return this.okresField;
            }
            set {
                this.okresField = value;
                this.RaisePropertyChanged("Okres");
            }
        }
        
        /// <remarks/>
        public string ZnacznikCzasu {
            get {
                return this.znacznikCzasuField;
            }
            set {
                this.znacznikCzasuField = value;
                this.RaisePropertyChanged("ZnacznikCzasu");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class ArrayOfString : System.Collections.Generic.List<string>, System.ComponentModel.INotifyPropertyChanged {
        
        private string[] stringField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("string", IsNullable=true)]
        public string[] @string {
            get {
                return this.stringField;
            }
            set {
                this.stringField = value;
                this.RaisePropertyChanged("string");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class KolekcjaPESEL : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string pESELField;
        
        private string nazwiskoField;
        
        private string imieField;
        
        /// <remarks/>
        public string PESEL {
            get {
                return this.pESELField;
            }
            set {
                this.pESELField = value;
                this.RaisePropertyChanged("PESEL");
            }
        }
        
        /// <remarks/>
        public string Nazwisko {
            get {
                return this.nazwiskoField;
            }
            set {
                this.nazwiskoField = value;
                this.RaisePropertyChanged("Nazwisko");
            }
        }
        
        /// <remarks/>
        public string Imie {
            get {
                return this.imieField;
            }
            set {
                this.imieField = value;
                this.RaisePropertyChanged("Imie");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="www.zus.pl/uszczelka")]
    public partial class ArrayOfLong : System.Collections.Generic.List<long>, System.ComponentModel.INotifyPropertyChanged {
        
        private long[] longField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("long")]
        public long[] @long {
            get {
                return this.longField;
            }
            set {
                this.longField = value;
                this.RaisePropertyChanged("long");
            }
        }
        
        /// <remarks/>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <remarks/>
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
