namespace GALRENO.CentralServices.CN
{
	/// <summary>
	/// This interface defines the methods and properties that enable an
	/// object to create an Application Log item object.
	/// </summary>
	public interface IGeneratesApplicationLog
	{
		/// <summary>
		/// Generate a new ApplicationLogItem for insertion into the database
		/// </summary>
		/// <returns>a new Application Log Item object</returns>
		ApplicationLogItem GetApplicationLogItem();

		/// <summary>
		/// Generate a new ApplicationPropertyLink for insertion into the database
		/// </summary>
		/// <returns>a new Application Property Link object</returns>
		ApplicationPropertyLink GetApplicationPropertyLink();
	}
}
