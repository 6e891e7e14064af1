/*
 * Audit record written when a session ends: user name, original logon time, creation time and a
 * one-letter logout type.
 */
using System;
using GALRENO.Persistence;
using GALRENO.UniformAppServices;
using GALRENO.Persistence.QueryObjects;
using NullableTypes;


namespace GALRENO.CentralServices.SC {
	
	public class UserLoginAuditRecord 
	{
		public string KeyVal;
		public string UserName;
		public string Flags;
		public NullableDateTime LogonDateTime;
		public NullableDateTime CreatedDate;
		public string LogType;
	}
}
