/*
 * Holds a user-defined screen's name, module code, title and its list of FieldDefinition objects,
 * in a shape XmlSerializer can read and write. Properties store and return their fields without
 * checks, and the list stays null until assigned.
 */
using System.Xml.Serialization;

namespace GALRENO.CentralServices.UserDefinedScreens
{
    /// <summary>
    /// Represents a User Defined Screen.
    /// </summary>
    public class UserDefinedScreen
    {
        private string mScreenName;
        private string mInternalModuleCode;
        private string mScreenTitle;
        private System.Collections.ArrayList mFieldDefinitions;
        public string U_VERSION;

        /// <summary>
        /// A public parameterless constructor, needed by XmlSerializer when deserializing.
        /// </summary>
        public UserDefinedScreen()
        {
        }

        /// <summary>
        /// The screen name.
        /// </summary>
        public string ScreenName
        {
            get
            {
                return this.mScreenName;
            }
            set
            {
                this.mScreenName = value;
            }
        }
        /// <summary>
        /// The 3 letter module code that this User Defined Screen is associated with.
        /// </summary>
        public string InternalModuleCode
        {
            get
            {
                return this.mInternalModuleCode;
            }
            set
            {
                this.mInternalModuleCode = value;
            }
        }
        /// <summary>
        /// The screen title.
        /// </summary>
        public string ScreenTitle
        {
            get
            {
                return this.mScreenTitle;
            }
            set
            {
                this.mScreenTitle = value;
            }
        }
        /// <summary>
        /// A list of FieldDefinitions that belong to this User Defined Screen.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(GALRENO.CentralServices.UserDefinedScreens.FieldDefinition))]        
        public System.Collections.ArrayList FieldDefinitions
        {
            // The XmlArrayItem attribute declares the ArrayList entries as FieldDefinition so
            // XmlSerializer can handle them. The list keeps whatever order it was filled in; it is
            // not sorted by SequenceNumber here.
            get
            {
                return this.mFieldDefinitions;
            }
            set
            {
                // Stores the caller's list reference, so later changes to that list are seen
                // through this property.
                this.mFieldDefinitions = value;
            }
        }
    }
}
