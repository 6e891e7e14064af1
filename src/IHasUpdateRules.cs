/*
 * Requires implementers to expose one parameterless method that sets member values from internal
 * rules.
 */
namespace GALRENO.CentralServices
{
	/// <summary>
	/// This interface defines the methods and properties to be
	/// implemented by derived classes to apply internal rules.
	/// </summary>
	public interface IHasUpdateRules
	{
		void SetMemberValuesFromInternalRules();
	}
}
