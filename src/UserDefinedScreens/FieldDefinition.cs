/*
 * Describes one field on a user-defined screen. It holds up to two captions, column names, data
 * types and constraints, plus edit-rule code and text pairs and link details. It also holds an
 * ArrayList of allowed FieldValue entries. Each property simply stores and returns its private
 * field with no checking, so nulls and any strings pass through unchanged. XmlSerializer writes
 * the public properties and the U_VERSION field, reaching the private fields only through those
 * properties. ShallowCopy gives a new object that shares the same FieldValues list.
 */
using System.Collections;
using GALRENO.Persistence.QueryObjects;
using System.Xml.Serialization;
using GALRENO.UniformAppServices;
using NullableTypes;

namespace GALRENO.CentralServices.UserDefinedScreens
{
    /// <summary>
    /// Represents a FieldDefinition, which is part of a screen.
    /// </summary>
    public class FieldDefinition
    {
        #region private members

        /// <summary>
        /// Reference fields start null until set; this class assigns no defaults.
        /// </summary>
        private string mTechnicalKey;
        private string mScreenName;
        /// <summary>
        /// Nullable, so a definition can exist without a display position, and any ordering by this
        /// value has to handle the null case.
        /// </summary>
        private NullableDecimal mSequenceNumber;
        /// <summary>
        /// The ...1 and ...2 fields below come in parallel pairs; nothing in this class ties one of
        /// a pair to the other or validates either.
        /// </summary>
        private string mCaption1;
        private string mCaption2;
        private string mFieldName1;
        private string mFieldName2;
        private string mTableName;
        private string mDataType1;
        private string mDataType2;
        private string mConstraint1;
        private string mConstraint2;
        private string mLinkedScreenName;
        private TrueFalseCharField mSupportsRepeats;
        private string mEditRules1Code;
        private string mEditRules1Text;
        private string mEditRules2Code;
        private string mEditRules2Text;
        /// <summary>
        /// Nullable like the sequence number; no value is required.
        /// </summary>
        private NullableDecimal mLinkSeqNo;
        private string mLinkTypeCode;
        private string mLinkTypeText;
        /// <summary>
        /// Null until assigned, so callers must check for null before iterating or adding entries.
        /// </summary>
        private ArrayList mFieldValues;
        /// <summary>
        /// A public field, so it is serialized alongside the properties and copied by ShallowCopy
        /// like every other field.
        /// </summary>
        public string U_VERSION;

        #endregion

        #region public properties

        /// <summary>
        /// Returns the TechnicalKey for this instance.
        /// </summary>
        public string TechnicalKey
        {
            get
            {
                return this.mTechnicalKey;
            }
            set
            {
                // Not generated or checked here; the caller supplies the key.
                this.mTechnicalKey = value;
            }
        }
        /// <summary>
        /// Returns the ScreenName this instance belongs to.
        /// </summary>
        public string ScreenName
        {
            get
            {
                return this.mScreenName;
            }
            set
            {
                // Nothing keeps this in step with the owning UserDefinedScreen's ScreenName; the
                // caller has to.
                this.mScreenName = value;
            }
        }
        /// <summary>
        /// Returns the SequenceNumber.
        /// </summary>
        /// <remarks>SequenceNumber determines the order in which the 
        /// FieldDefinition is displayed on a screen.</remarks>
        public NullableDecimal SequenceNumber
        {
            get
            {
                return this.mSequenceNumber;
            }
            // No check keeps sequence numbers unique within a screen, so two definitions can share
            // one.
            set
            {
                this.mSequenceNumber = value;
            }
        }
        /// <summary>
        /// Returns the Caption 1.
        /// </summary>
        public string Caption1
        {
            get
            {
                return this.mCaption1;
            }
            set
            {
                this.mCaption1 = value;
            }
        }
        /// <summary>
        /// Returns the Caption 2.
        /// </summary>
        public string Caption2
        {
            get
            {
                return this.mCaption2;
            }
            set
            {
                this.mCaption2 = value;
            }
        }
        /// <summary>
        /// Returns the Field 1.
        /// </summary>
        public string FieldName1
        {
            get
            {
                return this.mFieldName1;
            }
            set
            {
                this.mFieldName1 = value;
            }
        }
        /// <summary>
        /// Returns the Field 2.
        /// </summary>
        public string FieldName2
        {
            get
            {
                return this.mFieldName2;
            }
            set
            {
                this.mFieldName2 = value;
            }
        }
        /// <summary>
        /// Returns the name of the table that this FieldDefinition belongs to.
        /// </summary>
        public string TableName
        {
            get
            {
                return this.mTableName;
            }
            set
            {
                this.mTableName = value;
            }
        }
        /// <summary>
        /// Returns the name of the Oracle datatype that Field 1 belongs to.
        /// </summary>
        public string DataType1
        {
            get
            {
                return this.mDataType1;
            }
            set
            {
                this.mDataType1 = value;
            }
        }
        /// <summary>
        /// Returns the name of the Oracle datatype that Field 2 belongs to.
        /// </summary>
        public string DataType2
        {
            get
            {
                return this.mDataType2;
            }
            set
            {
                this.mDataType2 = value;
            }
        }
        /// <summary>
        /// Returns the Constraint 1 value.
        /// </summary>
        public string Constraint1
        {
            get
            {
                return this.mConstraint1;
            }
            set
            {
                this.mConstraint1 = value;
            }
        }
        /// <summary>
        /// Returns the Constraint 2 value.
        /// </summary>
        public string Constraint2
        {
            get
            {
                return this.mConstraint2;
            }
            set
            {
                this.mConstraint2 = value;
            }
        }
        /// <summary>
        /// Returns the linked screen name.
        /// </summary>
        public string LinkedScreenName
        {
            get
            {
                return this.mLinkedScreenName;
            }
            set
            {
                this.mLinkedScreenName = value;
            }
        }
        /// <summary>
        /// Returns value indicating whether or not this FieldDefinition supports repeats.
        /// </summary>
        public TrueFalseCharField SupportsRepeats
        {
            get
            {
                return this.mSupportsRepeats;
            }
            set
            {
                this.mSupportsRepeats = value;
            }
        }
        /// <summary>
        /// Returns the EditRules1 code for this FieldDefinition.
        /// </summary>
        public string EditRules1Code
        {
            get
            {
                return this.mEditRules1Code;
            }
            set
            {
                this.mEditRules1Code = value;
            }
        }
        /// <summary>
        /// Returns the EditRules1 text for this FieldDefinition.
        /// </summary>
        public string EditRules1Text
        {
            get
            {
                return this.mEditRules1Text;
            }
            set
            {
                this.mEditRules1Text = value;
            }
        }
        /// <summary>
        /// Returns the EditRules2 code for this FieldDefinition.
        /// </summary>
        public string EditRules2Code
        {
            get
            {
                return this.mEditRules2Code;
            }
            set
            {
                this.mEditRules2Code = value;
            }
        }
        /// <summary>
        /// Returns the EditRules2 text for this FieldDefinition.
        /// </summary>
        public string EditRules2Text
        {
            get
            {
                return this.mEditRules2Text;
            }
            set
            {
                this.mEditRules2Text = value;
            }
        }
        /// <summary>
        /// Returns the LinkSeqNo for this FieldDefinition.
        /// </summary>
        public NullableDecimal LinkSeqNo
        {
            get
            {
                return this.mLinkSeqNo;
            }
            set
            {
                this.mLinkSeqNo = value;
            }
        }

        /// <summary>
        /// Returns the LinkTypeCode for this FieldDefinition.
        /// </summary>
        public string LinkTypeCode
        {
            get
            {
                return this.mLinkTypeCode;
            }
            set
            {
                this.mLinkTypeCode = value;
            }
        }

        /// <summary>
        /// Returns the LinkTypeText for this FieldDefinition.
        /// </summary>
        public string LinkTypeText
        {
            get
            {
                return this.mLinkTypeText;
            }
            set
            {
                this.mLinkTypeText = value;
            }
        }

        /// <summary>
        /// Return a list of FieldValues for this FieldDefinition.
        /// </summary>
        [System.Xml.Serialization.XmlArrayItemAttribute(typeof(GALRENO.CentralServices.UserDefinedScreens.FieldValue))]
        public System.Collections.ArrayList FieldValues
        {
            // The XmlArrayItem attribute tells XmlSerializer that entries of this untyped
            // ArrayList are FieldValue objects, so they serialize as that type. Entries of other
            // types are not declared to it.
            get
            {
                return this.mFieldValues;
            }
            // Stores the given list reference itself, so later changes the caller makes to that
            // list show up here.
            set
            {
                this.mFieldValues = value;
            }
        }

        #endregion

        /// <summary>Returns a shallow copy of the current FieldDefinition object.</summary>
        /// <remarks>The memberwise clone does not clone the FieldValues collection.</remarks>
        public FieldDefinition ShallowCopy()
        {
            // Every field is copied as it stands, so reassigning a property on the copy leaves the
            // original unchanged. The copy's FieldValues, however, is the very same list: adding a
            // FieldValue through the copy also adds it to the original. Assign the copy a new
            // ArrayList before changing its values independently.
            return (FieldDefinition)this.MemberwiseClone();
        }
    }
}
