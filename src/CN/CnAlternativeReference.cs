namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// CnAlternativeReference corresponds to the records in the CNALTREF table in
	/// the Central Services database. It can be used with OR/M services to retrieve 
	/// alternative reference information.
	/// </summary>
    public class CnAlternativeReference
    {
        #region Private Members
        private string mAlternativeReference;
        private string mModuleCode;
        private string mModuleTechnicalKey;
        private string mReferenceTypeCode;
        private string mReferenceTypeText;
        /// <summary>
        /// U_VERSION is a public field, while the other values are private behind properties.
        /// </summary>
        public string U_VERSION;
        #endregion Private Members

        public CnAlternativeReference()
        {
        }

        #region Public Properties

        public string AlternativeReference
        {
            set { mAlternativeReference = value; }
            get { return mAlternativeReference; }
        }
        
        public string ModuleCode
        {
            set { mModuleCode = value; }
            get { return mModuleCode; }
        }

        /// <summary>
        /// Plain stored value. Nothing here checks it against ModuleCode.
        /// </summary>
        public string ModuleTechnicalKey
        {
            set { mModuleTechnicalKey = value; }
            get { return mModuleTechnicalKey; }
        }

        /// <summary>
        /// ReferenceTypeText is stored separately and is not derived from this code.
        /// </summary>
        public string ReferenceTypeCode
        {
            set { mReferenceTypeCode = value; }
            get { return mReferenceTypeCode; }
        }

        public string ReferenceTypeText
        {
            set { mReferenceTypeText = value; }
            get { return mReferenceTypeText; }
        }
        #endregion Public Properties
    }
}
