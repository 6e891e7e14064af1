using System;
using GALRENO.Persistence;
using GALRENO.Persistence.ORMetadata;
using GALRENO.UniformAppServices;
using GALRENO.Persistence.QueryObjects;
using GALRENO.CentralServices.SC;

namespace GALRENO.CentralServices
{
	/// <summary>
	/// Primary Key Generator.  Populates the primary key members of a
	/// business object using the generator that matches each key's
	/// mapping definition.
	/// </summary>
	public class PrimaryKeyGenerator
	{
		/// <summary>
		/// Private PrimaryKeyGenerator constructor as all methods are
		/// implemented as static members.  There is no reason to allow
		/// instantiation.
		/// </summary>
		private PrimaryKeyGenerator ( ) {}
		/// <summary>
		/// Populate all the object's primary key properties with
		/// values from the appropriate primary key generator.
		/// </summary>
		/// <param name="domainObject">any business object</param>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="currentUser">Currently active UniformUser</param>
		public static void PopulatePrimaryKeyValues(object domainObject, PersistenceSession session, UniformUser currentUser)
		{
			// This overload always overwrites key members that already hold values.
			PopulatePrimaryKeyValues(domainObject,session,currentUser,false);
		}
	
		/// <summary>
		/// Populate all the object's primary key properties with
		/// values from the appropriate primary key generator.
		/// Only if the property in question doesn't already have a value.
		/// </summary>
		/// <param name="domainObject">any business object</param>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="currentUser">The user object of the currently active user</param>
		/// <param name="preventOverWrite">Whether to prevent values that are already set from being overwritten </param>
		/// <seealso cref="OracleSequenceGenerator"/>
		public static void PopulatePrimaryKeyValues(object domainObject, PersistenceSession session, UniformUser currentUser,bool preventOverWrite)
		{
			object pKeyValue = null;
			ClassToDbMap domainObjectMap = ORMetadataServer.GetClassToDbMap(domainObject.GetType());
			MemberToColumnMap[] memberMaps = domainObjectMap.GetPrimaryKeyMemberMaps(null);
			// Members are set one at a time, so a generator that reads the object sees keys
			// already assigned earlier in this loop.
			foreach(MemberToColumnMap memberMapPKey in memberMaps)
			{		
				bool processMember=true;
				if(preventOverWrite)
				{
					object memberVal=ReflectionUtils.GetNamedMemberValue(domainObject,memberMapPKey.MemberName,memberMapPKey.MemberType);
					string memberValAsString=memberVal as string;
					// Only a non-empty string counts as already set. Non-string members are
					// regenerated even with preventOverWrite.
					if(memberValAsString!=null && memberValAsString!=string.Empty)
					{
						processMember=false;
					}
				}

				if(!(memberMapPKey.PrimaryKey.PrimaryKeyProperties is NonAutogenPrimaryKey))
				{
					if(processMember)
					{
						pKeyValue = makeNewPrimaryKeyValue(session, currentUser, memberMapPKey, 
							domainObject);			
						// A null result, which includes key kinds with no branch in
						// makeNewPrimaryKeyValue, stops the population with a UniformException.
						// Members set earlier in the loop keep their new values.
						if (pKeyValue != null)
						{
							// Generator results are plain values, so members typed from
							// NullableTypes need this cast before reflection can assign them.
							if (memberMapPKey.Type.Namespace.IndexOf("NullableTypes") >= 0)
								pKeyValue = ValueMapper.CastToNullableType(pKeyValue, memberMapPKey.Type);
							ReflectionUtils.SetNamedMemberValue(domainObject, memberMapPKey.MemberName, memberMapPKey.MemberType, pKeyValue);
						}
						else
						{
							throw new UniformException("Could not create new primary key value.");
						}
					}
				}
			}
		}
	
		/// <summary>
		/// makeNewPrimaryKeyValue
		/// </summary>
		/// <param name="session">PersistenceSession object</param>
		/// <param name="currentUser">The user object of the currently active user</param>
		/// <param name="memberMapPKey">Member-to-Column mapping</param>
		/// <param name="domObj">business object with primary key</param>
		/// <returns>Primary Key Value in proper type</returns>
		private static object makeNewPrimaryKeyValue(PersistenceSession session, UniformUser currentUser,
			MemberToColumnMap memberMapPKey, object domObj)
		{
			object pKeyVal = null;
			// The key kind decides the generator. A new kind needs a branch here, or this method
			// returns null for it.
			if (memberMapPKey.PrimaryKey.PrimaryKeyProperties is UniformKeyValPrimaryKey)
			{
				pKeyVal = TechnicalKeyGenerator.GenerateTechnicalKeyValue(currentUser, session);
			}
			else if (memberMapPKey.PrimaryKey.PrimaryKeyProperties is ParentCountColumnPrimaryKey)
			{

				pKeyVal = ParentCountPrimaryKeyGenerator.MakeParentCountPrimaryKey(session,
					(ParentCountColumnPrimaryKey)memberMapPKey.PrimaryKey.PrimaryKeyProperties, 
					domObj, session.DatabaseID);
			}
			else if (memberMapPKey.PrimaryKey.PrimaryKeyProperties is OracleSequencePrimaryKey)
			{
				pKeyVal = OracleSequenceGenerator.GetSequenceNextValue(session,
					(OracleSequencePrimaryKey)memberMapPKey.PrimaryKey.PrimaryKeyProperties, 
					session.DatabaseID);
			}
			else if (memberMapPKey.PrimaryKey.PrimaryKeyProperties is UniformReferenceValuePrimaryKey)
			{
				pKeyVal = ReferenceValueGenerator.SetReferenceValue(session, memberMapPKey, domObj);
			}
			else if (memberMapPKey.PrimaryKey.PrimaryKeyProperties is SiblingCountPrimaryKey)
			{
				pKeyVal = SiblingCountPrimaryKeyGenerator.MakeSiblingCountPrimaryKey(session,
					(SiblingCountPrimaryKey)memberMapPKey.PrimaryKey.PrimaryKeyProperties, domObj, session.DatabaseID);
			}
			return pKeyVal;
		}
	}
}
