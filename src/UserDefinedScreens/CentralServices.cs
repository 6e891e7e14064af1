/*
 * Loads user-defined screen definitions through a PersistenceSession and finds field definitions
 * on a screen that is already loaded. FetchUserDefinedScreenAndValues retrieves the screen with
 * its children by upper-cased name, as FetchUserDefinedScreenDefinition does. It then runs one
 * query per field definition to fill that field's FieldValues for a given module key. The three
 * GetFieldDefinitionFromScreen overloads search the screen's FieldDefinitions in memory, trying
 * the sequence-number overload first and falling back to the field-name overload. The file also
 * declares two attributes that mark entity members for the docGenerator template conversion.
 */
using System;
using System.Collections;
using NullableTypes;
using System.Web;

using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.LookupEngine;

using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.ApplicationHosting;
using GALRENO.UniformAppServices.HelperServices;

namespace GALRENO.CentralServices.UserDefinedScreens
{
	/// <summary>
	/// Exposes only static methods and keeps no state, so each call works solely on the session or
	/// screen passed in.
	/// </summary>
	public class UserDefinedScreenManager
	{
		public static UserDefinedScreen FetchUserDefinedScreenDefinition(PersistenceSession session, string screenName)
		{
			if(session == null)
			{
				throw new ArgumentNullException("session", "A valid PersistenceSession object must be supplied");
			}

			if(StringUtils.StringIsNullOrEmpty(screenName))
			{
				throw new ArgumentNullException("screenName", "A User Defined Screen name must be supplied");
			}

			// The 12-character limit is checked on the raw name before any query, so a
			// 13-character name throws ArgumentOutOfRangeException without touching the database.
			if(screenName.Length > 12)
			{
				throw new ArgumentOutOfRangeException("screenName", screenName, "User Defined Screen Name cannot be longer than 12 characters");
			}
			// The name is upper-cased and wrapped in apostrophes to form the literal compared with
			// SCREENNAME, so 'main' and 'MAIN' produce the same query.
			SelectStatement qStmnt = SelectStatementBuilder.BuildStatementWithNewBasicPredicate( typeof(UserDefinedScreen), "SCREENNAME", ValueComparisonOperator.Equals, SqlFormatter.WrapStringWithApostrophes(screenName.ToUpper()));
			return (UserDefinedScreen) session.RetrieveObjectWithChildren(qStmnt, typeof(UserDefinedScreen));
		}

		public static UserDefinedScreen FetchUserDefinedScreenAndValues(PersistenceSession session, string screenName, string moduleKey)
		{
			if(session == null)
			{
				throw new ArgumentNullException("session", "A valid PersistenceSession object must be supplied");
			}

			if(StringUtils.StringIsNullOrEmpty(screenName))
			{
				throw new ArgumentNullException("screenName", "A User Defined Screen name must be supplied");
			}

			if(screenName.Length > 12)
			{
				throw new ArgumentOutOfRangeException("screenName", screenName, "User Defined Screen Name cannot be longer than 12 characters");
			}

			// moduleKey is checked only after the screen-name rules, so an over-long name reports
			// that error even when moduleKey is also missing.
			if(StringUtils.StringIsNullOrEmpty(moduleKey))
			{
				throw new ArgumentNullException("moduleKey", "A module key must be supplied in order to return user defined screen values");
			}
			SelectStatement qStmnt = SelectStatementBuilder.BuildStatementWithNewBasicPredicate( typeof(UserDefinedScreen), "SCREENNAME", ValueComparisonOperator.Equals, SqlFormatter.WrapStringWithApostrophes(screenName.ToUpper()));
			UserDefinedScreen retScr = (UserDefinedScreen) session.RetrieveObjectWithChildren(qStmnt, typeof(UserDefinedScreen));
			
			// When no screen is retrieved, null is returned and no field-value queries run.
			if(retScr != null)
			{
				SelectStatement fldValSel;
				ArrayList fldVals;
				foreach(FieldDefinition def in retScr.FieldDefinitions)
				{
					// Each field's values are selected by its TechnicalKey together with the
					// module key, one query per field definition, so a screen with five fields
					// costs five extra queries after the screen query.
					fldValSel = SelectStatementBuilder.BuildStatementWithWhereSql(typeof(FieldValue), "PKEYVAL=" + SqlFormatter.WrapStringWithApostrophes(def.TechnicalKey) + " AND MDKEYVAL=" + SqlFormatter.WrapStringWithApostrophes(moduleKey) );
					fldVals = session.RetrieveObjectList(fldValSel, typeof(FieldValue));
					// FieldValues is replaced with a fresh list before filling, so any earlier
					// content is dropped and a repeated call does not duplicate entries.
					def.FieldValues = new ArrayList();
					foreach(FieldValue fld in fldVals)
					{
						def.FieldValues.Add(fld);
					}
				}
			}
			return retScr;
		}

		/// <summary>
		/// Prefers a match by sequence number and falls back to the field name when the number is
		/// null or matches nothing. For example, sequence 3 with no field numbered 3 then searches
		/// by fieldName.
		/// </summary>
		public static FieldDefinition GetFieldDefinitionFromScreen(UserDefinedScreen screen, string fieldName, NullableDecimal sequenceNumber)
		{
			FieldDefinition fieldDef = null;

			if(screen == null)
			{
				throw new ArgumentNullException("screen", "No UserDefinedScreen supplied");
			}

			if(!sequenceNumber.IsNull)
			{
				fieldDef = UserDefinedScreenManager.GetFieldDefinitionFromScreen(screen, sequenceNumber);
			}
			if(fieldDef == null)
			{
				// An empty or null fieldName makes the name overload throw here, even when a
				// sequence number was supplied but did not match.
				fieldDef = UserDefinedScreenManager.GetFieldDefinitionFromScreen(screen, fieldName);
			}

			return fieldDef;
		}

		/// <summary>
		/// Returns the first field whose FieldName1 or FieldName2 equals fieldName exactly,
		/// compared case-sensitively, or null when none does.
		/// </summary>
		public static FieldDefinition GetFieldDefinitionFromScreen(UserDefinedScreen screen, string fieldName)
		{
			if(screen == null)
			{
				throw new ArgumentNullException("screen", "No UserDefinedScreen supplied");
			}

			if (StringUtils.StringIsNullOrEmpty(fieldName))
			{
				throw new ArgumentNullException("fieldName", "No field name supplied");
			}

			foreach(FieldDefinition field in screen.FieldDefinitions)
			{
				if(field.FieldName1 == fieldName ||  field.FieldName2 == fieldName)
				{
					return field;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the first field whose SequenceNumber compares equal to sequenceNumber using the
		/// NullableDecimal equality operator, or null when none matches.
		/// </summary>
		public static FieldDefinition GetFieldDefinitionFromScreen(UserDefinedScreen screen, NullableDecimal sequenceNumber)
		{
			if(screen == null)
			{
				throw new ArgumentNullException("screen", "No UserDefinedScreen supplied");
			}

			foreach(FieldDefinition field in screen.FieldDefinitions)
			{
				if(field.SequenceNumber == sequenceNumber)
				{
					return field;
				}
			}

			return null;
		}
	}
}

namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// This attribute is designed to be put on Enterprise Entity members (fields or properties) 
	/// that should be omitted from processing on an entity that is to be passed to the 
	/// docGenerator document conversion utilities
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Class|AttributeTargets.Field|AttributeTargets.Property,
		AllowMultiple = false)]
	public class UFDocTemplateConversionIgnoreAttribute : System.Attribute
	{
		/// <summary>
		/// Simple constructor does nothing
		/// </summary>
		public UFDocTemplateConversionIgnoreAttribute(){}
	}

	/// <summary>
	/// Marks a field or property with the uniform table and field it maps to for the docGenerator
	/// conversion, at most once per member.
	/// </summary>
	[AttributeUsage(
		AttributeTargets.Field|AttributeTargets.Property,
		AllowMultiple = false)]
	public class UFDocTemplateConversionFieldRefAttribute : System.Attribute
	{
		private string m_tableName = "";
		private string m_fieldName = "";

		/// <summary>
		/// Constructor accepts the uniform table and field names for the UFTable attribute member
		/// </summary>
		public UFDocTemplateConversionFieldRefAttribute(string tableName, string fieldName)
		{
			// Both names are checked before they are stored, so a member declared with an empty
			// name throws when its attribute instance is created, for example when it is read by
			// reflection.
			if(StringUtils.StringIsNullOrEmpty(tableName))
			{
				throw new ArgumentNullException("tableName", "Please provide a table name");
			}
			if(StringUtils.StringIsNullOrEmpty(fieldName))
			{
				throw new ArgumentNullException("fieldName", "Please provide a valid field name");
			}
			// Both names are stored upper-cased, so ("tbl", "fld") and ("TBL", "FLD") hold the
			// same values.
			this.m_tableName = tableName.ToUpper();
			this.m_fieldName = fieldName.ToUpper();
		}

		public override string ToString()
		{
			return m_fieldName + "." + m_tableName;
		}
	}
}
