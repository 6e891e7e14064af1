/*
 * Defines audit action kinds and three read-only identifying strings for audited entities.
 */
namespace GALRENO.CentralServices.CN
{
	public enum AuditActionType
	{
		Insert = 0,
		Update,
		Delete
	}

	public interface IAuditable
	{
		string EntityName {get;}
		string UniqueIdentifier {get;}
		string ReferenceValue{get;}
	}

}
