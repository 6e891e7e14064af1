/*
 * Holds one allowed value pair, Value1 and Value2, with its own technical key and the keys of the
 * field definition and module it belongs to. Every property passes its private field through
 * unchanged.
 */
namespace GALRENO.CentralServices.UserDefinedScreens
{
    /// <summary>
    /// Represents the allowable list of values that a FieldDefinition can use.
    /// </summary>
    public class FieldValue
    {
        #region private data members

        private string mTechnicalKey;
        private string mFieldDefinitiionTechnicalKey;
        private string mModuleTechnicalKey;
        private string mValue1;
        private string mValue2;
        /// <summary>
        /// A public field, serialized by XmlSerializer together with the properties.
        /// </summary>
        public string U_VERSION;

        #endregion

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to rebuild FieldValue items
        /// inside FieldDefinition.FieldValues.
        /// </summary>
        public FieldValue()
        {
        }

        public string TechnicalKey
        {
            get
            {
                return this.mTechnicalKey;
            }
            set
            {
                this.mTechnicalKey = value;
            }
        }
        public string FieldDefinitiionTechnicalKey
        {
            get
            {
                return this.mFieldDefinitiionTechnicalKey;
            }
            set
            {
                // Not checked against any FieldDefinition's TechnicalKey here; callers keep the
                // two consistent.
                this.mFieldDefinitiionTechnicalKey = value;
            }
        }
        public string ModuleTechnicalKey
        {
            get
            {
                return this.mModuleTechnicalKey;
            }
            set
            {
                this.mModuleTechnicalKey = value;
            }
        }
        public string Value1
        {
            get
            {
                return this.mValue1;
            }
            set
            {
                this.mValue1 = value;
            }
        }
        public string Value2
        {
            get
            {
                return this.mValue2;
            }
            set
            {
                this.mValue2 = value;
            }
        }
    }
}
