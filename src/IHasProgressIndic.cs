using System;
using NullableTypes;

namespace GALRENO.CentralServices
{
	/// <summary>
	/// This interface defines the methods and properties to be
	/// implemented by progress indication derived classes.
	/// </summary>
	public interface IHasProgressIndic
	{
		/// <summary>
		/// A Boolean value indicating whether the target response
		/// time has been exceeded
		/// </summary>
		bool TargetResponseTimeExceeded{get;set;}

		/// <summary>
		/// A string containing the time period remaining before the
		/// target response time is reached.
		/// </summary>
		string PeriodUntilTargetResponse{get;set;}
		
		/// <summary>
		/// A string containg the expected response time for this
		/// call.
		/// </summary>
		string TargetResponsePeriod{get;}
		
		/// <summary>
		/// A string containg the expected resolve time for this
		/// call.
		/// </summary>
		string TargetResolvePeriod{get;}

		/// <summary>
		/// A NullableDecimal type containg the actual response
		/// time for this call.
		/// </summary>
		NullableDecimal ActualResponsePeriod{get;set;}

		/// <summary>
		/// A NullableDecimal type containg the actual resolve
		/// time for this call.
		/// </summary>
		NullableDecimal ActualResolvePeriod{get;set;}

		/// <summary>
		/// A NullableDateTime type containg the time the call
		/// was received.
		/// </summary>
		NullableDateTime ReceivedDateTimeForResponseTimeCalc{get;}

		/// <summary>
		/// A NullableDateTime type containg the time the call
		/// was received.
		/// </summary>
		NullableDateTime ReceivedDateTimeForResolveTimeCalc{get;}

		/// <summary>
		/// A NullableDateTime containg the actual resolve date/time.
		/// </summary>
		NullableDateTime ActualResolveDateTime{get;set;}

		/// <summary>
		/// A NullableDateTime containg the actual response date/time.
		/// </summary>
		NullableDateTime ActualResponseDateTime{get;set;}

		/// <summary>
		/// A DateTime containg the Target Response Date/Time.
		/// </summary>
		NullableDateTime TargetResponseDateTime{set;}

		/// <summary>
		/// A DateTime containg the Target Resolve Date/Time.
		/// </summary>
		NullableDateTime TargetResolveDateTime{set;}
	}
}
