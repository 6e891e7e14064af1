/*
 * Declares the reasons a user session can end, the outcome of matching a user's login record, and
 * a login response that pairs a success flag with a message; these are types only, with no
 * behaviour.
 */
using System.Web;
using System.Security;

using NullableTypes;
using GALRENO.Persistence;
using GALRENO.Persistence.QueryObjects;
using GALRENO.Persistence.LookupEngine;
using GALRENO.UniformAppServices;
using GALRENO.UniformAppServices.ApplicationHosting;
using GALRENO.UniformAppServices.HelperServices;

namespace GALRENO.CentralServices.SC
{
	#region Enumerators

	public enum LogoutLogType
	{
		TerminatedByAdmin = 0,
		UserLogout,
		SessionExpired,
		SystemFailure
	}

	public enum UserLoginRecordMatchStatus
	{
		LoginRecordMissing = 0,
		LogonTimeMismatch = 1,
		ValidMatch =2
	}


	#endregion

}

namespace GALRENO.CentralServices.SC.Authentication
{
	#region Structures

	public struct LoginResponse
	{
		public bool LogonSuccessful;
		public string Message;
	}

	#endregion
}
