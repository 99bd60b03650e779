/*
 * Defines the data-contract classes that carry printer, consumable, counter and user quota records
 * to and from a service, each in the contract namespace named in its DataContract attribute.
 * IMPRESSORA_WEB nests an array of CONSUMIVEL_WEB. IMPRESSORA_WEB_NEW nests arrays of
 * CONTADORES_WEB_NEW and CONSUMIVEL_WEB_NEW, and COTA_USER stands alone. Every class keeps unknown
 * incoming elements in ExtensionData so they are written back on the next send. Each class also
 * raises PropertyChanged from its own RaisePropertyChanged whenever a setter stores a different
 * value. No class holds state shared with another; instances are only linked through the nested
 * arrays.
 */
namespace VELDAFEN.LORNEVIKConector {
    
    /// <summary>
    /// Printer record holding an IP string, a serial string, a color flag and its consumables; it
    /// is marked both [Serializable] and [DataContract], so it can be written by the binary
    /// formatter through its fields or by the data-contract serializer through its DataMember
    /// properties.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="IMPRESSORA_WEB", Namespace="http://tempuri.org/")]
    public class IMPRESSORA_WEB : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        /// <summary>
        /// NonSerialized keeps the binary formatter away from the extension store, so after a
        /// binary round trip ExtensionData comes back null and any unknown elements kept from a
        /// data-contract read are dropped on that path.
        /// </summary>
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// OptionalField only affects binary deserialization: a stream lacking this field leaves it
        /// null instead of failing, which lets older streams load into this shape.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private CONSUMIVEL_WEB[] _consumiveisField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _impressora_IPField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _impressora_serialField;

        /// <summary>
        /// Unlike the reference fields above it, this field has no OptionalField, so the binary
        /// formatter expects it in every stream it reads.
        /// </summary>
        private bool _impressora_colorField;
        
        /// <summary>
        /// The data-contract serializer fills this on read with any elements the contract does not
        /// declare and writes them out again on serialize, so unknown data survives a
        /// read-modify-send cycle; Browsable(false) hides it from property grids.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// EmitDefaultValue=false means a null array is left out of the output entirely rather than
        /// written as an empty or nil element; an empty array is not null and is still written.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public CONSUMIVEL_WEB[] _consumiveis {
            get {
                return this._consumiveisField;
            }
            set {
                // Compares by reference, so assigning the same array instance raises no event and
                // neither does changing an element inside the stored array; the array is stored as
                // given, so the caller and this object share it.
                if ((object.ReferenceEquals(this._consumiveisField, value) != true)) {
                    this._consumiveisField = value;
                    this.RaisePropertyChanged("_consumiveis");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string _impressora_IP {
            get {
                return this._impressora_IPField;
            }
            set {
                // Reference comparison on strings: a different string instance with equal text
                // still counts as a change and raises PropertyChanged, while assigning the
                // identical instance does not.
                if ((object.ReferenceEquals(this._impressora_IPField, value) != true)) {
                    this._impressora_IPField = value;
                    this.RaisePropertyChanged("_impressora_IP");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string _impressora_serial {
            get {
                return this._impressora_serialField;
            }
            set {
                if ((object.ReferenceEquals(this._impressora_serialField, value) != true)) {
                    this._impressora_serialField = value;
                    this.RaisePropertyChanged("_impressora_serial");
                }
            }
        }
        
        /// <summary>
        /// IsRequired=true makes a read fail when the element is absent, and because the bool is
        /// always emitted a false value is still written. The three members without Order are
        /// written first in alphabetical order (_consumiveis, _impressora_IP, _impressora_serial),
        /// then this one at Order=3.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=3)]
        public bool _impressora_color {
            get {
                return this._impressora_colorField;
            }
            set {
                // Value comparison: setting true when the field already holds true raises no
                // event; only a real flip from false to true or back reaches RaisePropertyChanged.
                if ((this._impressora_colorField.Equals(value) != true)) {
                    this._impressora_colorField = value;
                    this.RaisePropertyChanged("_impressora_color");
                }
            }
        }
        
        /// <summary>
        /// The serializer sets members through the property setters, but a freshly deserialized
        /// object has no handlers attached yet, so those assignments notify nobody.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Copying the delegate into a local first means a handler removed on another thread
            // between the null check and the call cannot leave a null delegate being invoked.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Consumable record nested in IMPRESSORA_WEB._consumiveis; quantity and the Data member travel
    /// as strings, so no numeric check or conversion happens in this class.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="CONSUMIVEL_WEB", Namespace="http://tempuri.org/")]
    public class CONSUMIVEL_WEB : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _ChaveDeBuscaField;
        
        /// <summary>
        /// Plain int with no OptionalField, so the binary formatter requires it; on the
        /// data-contract side its member is IsRequired.
        /// </summary>
        private int _idConsumivelField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _DataField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _QtdeField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _serialField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _genuinoField;
        
        /// <summary>
        /// Same extension store as in IMPRESSORA_WEB: unknown elements read from the wire are kept
        /// here and emitted again when this consumable is serialized.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Null leaves this element out of the output because of EmitDefaultValue=false; an empty
        /// string is not null and is still written.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string _ChaveDeBusca {
            get {
                return this._ChaveDeBuscaField;
            }
            set {
                if ((object.ReferenceEquals(this._ChaveDeBuscaField, value) != true)) {
                    this._ChaveDeBuscaField = value;
                    this.RaisePropertyChanged("_ChaveDeBusca");
                }
            }
        }
        
        /// <summary>
        /// Has no Order, so it sorts with _ChaveDeBusca in the unordered group written first;
        /// _ChaveDeBusca precedes it alphabetically. A value of 0 is still emitted, and a missing
        /// element on read makes deserialization fail.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int _idConsumivel {
            get {
                return this._idConsumivelField;
            }
            set {
                if ((this._idConsumivelField.Equals(value) != true)) {
                    this._idConsumivelField = value;
                    this.RaisePropertyChanged("_idConsumivel");
                }
            }
        }
        
        /// <summary>
        /// Written after both unordered members, so the sequence is _ChaveDeBusca, _idConsumivel,
        /// _Data, _Qtde, _serial, _genuino; reordering these numbers changes the element order the
        /// other side must accept.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string _Data {
            get {
                return this._DataField;
            }
            set {
                if ((object.ReferenceEquals(this._DataField, value) != true)) {
                    this._DataField = value;
                    this.RaisePropertyChanged("_Data");
                }
            }
        }
        
        /// <summary>
        /// Kept as a string, so a value such as "12" is carried verbatim and a non-numeric value is
        /// not rejected here.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string _Qtde {
            get {
                return this._QtdeField;
            }
            set {
                if ((object.ReferenceEquals(this._QtdeField, value) != true)) {
                    this._QtdeField = value;
                    this.RaisePropertyChanged("_Qtde");
                }
            }
        }
        
        /// <summary>
        /// Null omits the element, so a consumable without a serial is sent with only the members
        /// that hold values.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string _serial {
            get {
                return this._serialField;
            }
            set {
                if ((object.ReferenceEquals(this._serialField, value) != true)) {
                    this._serialField = value;
                    this.RaisePropertyChanged("_serial");
                }
            }
        }
        
        /// <summary>
        /// Order=5 is the highest in this class, so when set this element is always written last
        /// among the declared members.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string _genuino {
            get {
                return this._genuinoField;
            }
            set {
                if ((object.ReferenceEquals(this._genuinoField, value) != true)) {
                    this._genuinoField = value;
                    this.RaisePropertyChanged("_genuino");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Each class has its own copy of this helper; it is protected, so subclasses can raise
        /// notifications for names of their choosing.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Extended printer record: besides IP, serial and color it carries counter definitions,
    /// consumables, a page string and A3 and multi flags, and its member order runs _contadores,
    /// then Order 1 through 7.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="IMPRESSORA_WEB_NEW", Namespace="http://tempuri.org/")]
    public class IMPRESSORA_WEB_NEW : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// The only reference field here that holds counter entries; like the other reference
        /// fields, OptionalField lets binary streams without it still load.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private CONTADORES_WEB_NEW[] _contadoresField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private CONSUMIVEL_WEB_NEW[] _consumiveisField;

        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _impressora_IPField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _impressora_serialField;

        /// <summary>
        /// Reference field with OptionalField; a binary stream lacking it leaves it null, and a
        /// null value is left out of data-contract output.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _impressora_pagina_htmlField;

        /// <summary>
        /// The three bool fields lack OptionalField, so binary streams must contain each of them.
        /// </summary>
        private bool _impressora_colorField;
        
        private bool _impressora_A3Field;
        
        private bool _impressora_multiField;
        
        /// <summary>
        /// Extension store for this printer shape; elements beyond the declared members are
        /// round-tripped through it.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// No Order, so this is the only member in the first group and is written before everything
        /// else in this class.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public CONTADORES_WEB_NEW[] _contadores {
            get {
                return this._contadoresField;
            }
            set {
                if ((object.ReferenceEquals(this._contadoresField, value) != true)) {
                    this._contadoresField = value;
                    this.RaisePropertyChanged("_contadores");
                }
            }
        }
        
        /// <summary>
        /// Consumable array of the newer CONSUMIVEL_WEB_NEW type, distinct from the CONSUMIVEL_WEB
        /// used by IMPRESSORA_WEB; the two are not interchangeable on the wire since their contract
        /// names differ.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public CONSUMIVEL_WEB_NEW[] _consumiveis {
            get {
                return this._consumiveisField;
            }
            set {
                if ((object.ReferenceEquals(this._consumiveisField, value) != true)) {
                    this._consumiveisField = value;
                    this.RaisePropertyChanged("_consumiveis");
                }
            }
        }
        
        /// <summary>
        /// Null omits the element; reference comparison decides whether PropertyChanged fires.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string _impressora_IP {
            get {
                return this._impressora_IPField;
            }
            set {
                if ((object.ReferenceEquals(this._impressora_IPField, value) != true)) {
                    this._impressora_IPField = value;
                    this.RaisePropertyChanged("_impressora_IP");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string _impressora_serial {
            get {
                return this._impressora_serialField;
            }
            set {
                if ((object.ReferenceEquals(this._impressora_serialField, value) != true)) {
                    this._impressora_serialField = value;
                    this.RaisePropertyChanged("_impressora_serial");
                }
            }
        }
        
        /// <summary>
        /// Held as a plain string; nothing here parses or validates its content.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string _impressora_pagina_html {
            get {
                return this._impressora_pagina_htmlField;
            }
            set {
                if ((object.ReferenceEquals(this._impressora_pagina_htmlField, value) != true)) {
                    this._impressora_pagina_htmlField = value;
                    this.RaisePropertyChanged("_impressora_pagina_html");
                }
            }
        }
        
        /// <summary>
        /// The three bool members at Orders 5, 6 and 7 are IsRequired, so each is always written
        /// even when false and each must be present on read.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=5)]
        public bool _impressora_color {
            get {
                return this._impressora_colorField;
            }
            set {
                if ((this._impressora_colorField.Equals(value) != true)) {
                    this._impressora_colorField = value;
                    this.RaisePropertyChanged("_impressora_color");
                }
            }
        }
        
        /// <summary>
        /// Same rules as _impressora_color: value comparison in the setter and always emitted.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=6)]
        public bool _impressora_A3 {
            get {
                return this._impressora_A3Field;
            }
            set {
                if ((this._impressora_A3Field.Equals(value) != true)) {
                    this._impressora_A3Field = value;
                    this.RaisePropertyChanged("_impressora_A3");
                }
            }
        }
        
        /// <summary>
        /// Order=7 puts this last in the element sequence of this class.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=7)]
        public bool _impressora_multi {
            get {
                return this._impressora_multiField;
            }
            set {
                if ((this._impressora_multiField.Equals(value) != true)) {
                    this._impressora_multiField = value;
                    this.RaisePropertyChanged("_impressora_multi");
                }
            }
        }
        
        /// <summary>
        /// Raised only by RaisePropertyChanged below, with the member name string passed in by each
        /// setter.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            // Local copy of the handler list guards the null check against concurrent
            // unsubscription.
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Counter entry nested in IMPRESSORA_WEB_NEW._contadores, holding two int codes and an _oid
    /// string; the codes are carried as given with no range check.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="CONTADORES_WEB_NEW", Namespace="http://tempuri.org/")]
    public class CONTADORES_WEB_NEW : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Both int fields have no OptionalField and are IsRequired on the data-contract side, so a
        /// value of 0 is still written and must be present on read.
        /// </summary>
        private int _tipo_contadorField;
        
        private int _tipo_buscaField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oidField;
        
        /// <summary>
        /// Extension store for counter entries; unknown elements are kept and written back.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// No Order, so it is written first, followed by _tipo_busca (Order=1) and _oid (Order=2).
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int _tipo_contador {
            get {
                return this._tipo_contadorField;
            }
            set {
                if ((this._tipo_contadorField.Equals(value) != true)) {
                    this._tipo_contadorField = value;
                    this.RaisePropertyChanged("_tipo_contador");
                }
            }
        }
        
        /// <summary>
        /// This class and CONSUMIVEL_WEB_NEW each declare their own _tipo_busca; the setters are
        /// independent and nothing here keeps the two in step.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=1)]
        public int _tipo_busca {
            get {
                return this._tipo_buscaField;
            }
            set {
                if ((this._tipo_buscaField.Equals(value) != true)) {
                    this._tipo_buscaField = value;
                    this.RaisePropertyChanged("_tipo_busca");
                }
            }
        }
        
        /// <summary>
        /// Null omits the element because of EmitDefaultValue=false; a counter entry can therefore
        /// arrive with only its two int codes.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string _oid {
            get {
                return this._oidField;
            }
            set {
                if ((object.ReferenceEquals(this._oidField, value) != true)) {
                    this._oidField = value;
                    this.RaisePropertyChanged("_oid");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same handler-copy pattern as the other classes, so notifications for this entry go only
        /// to its own subscribers.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// Consumable record nested in IMPRESSORA_WEB_NEW._consumiveis, with several string members
    /// (_html_consumivel, _oid_max, _oid_level, _oid_paginas, _oid_rendimento, _oid_serial,
    /// _oid_descricao), a _toner flag and two int codes.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="CONSUMIVEL_WEB_NEW", Namespace="http://tempuri.org/")]
    public class CONSUMIVEL_WEB_NEW : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;

        /// <summary>
        /// All nine string fields here carry OptionalField, so a binary stream may omit any of them
        /// and each stays null.
        /// </summary>
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _descricaoField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _buscaField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _html_consumivelField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_maxField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_levelField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_paginasField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_rendimentoField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_serialField;
        
        [global::System.Runtime.Serialization.OptionalFieldAttribute()]
        private string _oid_descricaoField;
        
        /// <summary>
        /// The bool and the two ints have no OptionalField; binary streams must include all three.
        /// </summary>
        private bool _tonerField;
        
        private int _tipo_buscaField;
        
        private int _id_consumivelField;
        
        /// <summary>
        /// Extension store; unknown elements received with a consumable are kept and re-emitted
        /// with it.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// No Order, so it is written first; the remaining members follow by Order from 1 up to 11.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false)]
        public string _descricao {
            get {
                return this._descricaoField;
            }
            set {
                if ((object.ReferenceEquals(this._descricaoField, value) != true)) {
                    this._descricaoField = value;
                    this.RaisePropertyChanged("_descricao");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=1)]
        public string _busca {
            get {
                return this._buscaField;
            }
            set {
                if ((object.ReferenceEquals(this._buscaField, value) != true)) {
                    this._buscaField = value;
                    this.RaisePropertyChanged("_busca");
                }
            }
        }
        
        /// <summary>
        /// Carried as an opaque string; null leaves it out of the output.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=2)]
        public string _html_consumivel {
            get {
                return this._html_consumivelField;
            }
            set {
                if ((object.ReferenceEquals(this._html_consumivelField, value) != true)) {
                    this._html_consumivelField = value;
                    this.RaisePropertyChanged("_html_consumivel");
                }
            }
        }
        
        /// <summary>
        /// Orders 3 to 8 cover the six _oid_ strings, so they are written consecutively in this
        /// sequence, each omitted when null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=3)]
        public string _oid_max {
            get {
                return this._oid_maxField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_maxField, value) != true)) {
                    this._oid_maxField = value;
                    this.RaisePropertyChanged("_oid_max");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=4)]
        public string _oid_level {
            get {
                return this._oid_levelField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_levelField, value) != true)) {
                    this._oid_levelField = value;
                    this.RaisePropertyChanged("_oid_level");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=5)]
        public string _oid_paginas {
            get {
                return this._oid_paginasField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_paginasField, value) != true)) {
                    this._oid_paginasField = value;
                    this.RaisePropertyChanged("_oid_paginas");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=6)]
        public string _oid_rendimento {
            get {
                return this._oid_rendimentoField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_rendimentoField, value) != true)) {
                    this._oid_rendimentoField = value;
                    this.RaisePropertyChanged("_oid_rendimento");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=7)]
        public string _oid_serial {
            get {
                return this._oid_serialField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_serialField, value) != true)) {
                    this._oid_serialField = value;
                    this.RaisePropertyChanged("_oid_serial");
                }
            }
        }
        
        [global::System.Runtime.Serialization.DataMemberAttribute(EmitDefaultValue=false, Order=8)]
        public string _oid_descricao {
            get {
                return this._oid_descricaoField;
            }
            set {
                if ((object.ReferenceEquals(this._oid_descricaoField, value) != true)) {
                    this._oid_descricaoField = value;
                    this.RaisePropertyChanged("_oid_descricao");
                }
            }
        }
        
        /// <summary>
        /// IsRequired with a bool: false is still written, and a missing element fails the read.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=9)]
        public bool _toner {
            get {
                return this._tonerField;
            }
            set {
                if ((this._tonerField.Equals(value) != true)) {
                    this._tonerField = value;
                    this.RaisePropertyChanged("_toner");
                }
            }
        }
        
        /// <summary>
        /// Value comparison in the setter; writing the same code twice raises one event at most.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=10)]
        public int _tipo_busca {
            get {
                return this._tipo_buscaField;
            }
            set {
                if ((this._tipo_buscaField.Equals(value) != true)) {
                    this._tipo_buscaField = value;
                    this.RaisePropertyChanged("_tipo_busca");
                }
            }
        }
        
        /// <summary>
        /// Order=11 makes this the last element; as an IsRequired int, 0 is emitted rather than
        /// skipped.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true, Order=11)]
        public int _id_consumivel {
            get {
                return this._id_consumivelField;
            }
            set {
                if ((this._id_consumivelField.Equals(value) != true)) {
                    this._id_consumivelField = value;
                    this.RaisePropertyChanged("_id_consumivel");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Handler is copied before the null check so a concurrent unsubscribe cannot cause a null
        /// invocation.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    /// <summary>
    /// User quota record with two int counts, qtdeColor and qtdeMono, and the same extension-data
    /// and change-notification pattern as the other classes.
    /// </summary>
    [global::System.SerializableAttribute()]
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [global::System.Runtime.Serialization.DataContractAttribute(Name="COTA_USER", Namespace="http://tempuri.org/")]
    public class COTA_USER : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [global::System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        /// <summary>
        /// Both count fields lack OptionalField, so binary streams must contain them.
        /// </summary>
        private int qtdeColorField;
        
        private int qtdeMonoField;
        
        /// <summary>
        /// Extension store for quota records; unknown elements are preserved for re-sending.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        /// <summary>
        /// Neither member sets Order, so both are written alphabetically, qtdeColor before
        /// qtdeMono; both are IsRequired, so a quota of 0 is still sent and an absent element fails
        /// the read.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int qtdeColor {
            get {
                return this.qtdeColorField;
            }
            set {
                if ((this.qtdeColorField.Equals(value) != true)) {
                    this.qtdeColorField = value;
                    this.RaisePropertyChanged("qtdeColor");
                }
            }
        }
        
        /// <summary>
        /// No bound is checked: a negative count is stored and sent as given, and an equal value
        /// raises no event.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute(IsRequired=true)]
        public int qtdeMono {
            get {
                return this.qtdeMonoField;
            }
            set {
                if ((this.qtdeMonoField.Equals(value) != true)) {
                    this.qtdeMonoField = value;
                    this.RaisePropertyChanged("qtdeMono");
                }
            }
        }
        
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        /// <summary>
        /// Same notification helper as the other classes; it does nothing when no handler is
        /// attached.
        /// </summary>
        protected void RaisePropertyChanged(string propertyName) {
            global::System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
