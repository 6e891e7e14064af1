/*
 * Holds an officer record as public, mutable fields with no methods or validation.
 */
namespace GALRENO.CentralServices.CN
{
    public class Officer
    {
        /// <summary>
        /// The string fields stay null until a caller assigns them, since no constructor sets them.
        /// </summary>
        public string OfficerCode;
        public string Name;
        public string Phone;
        public string JobTitle;
        public GALRENO.UniformAppServices.TrueFalseCharField Historic;
        public string Unit;
        public string Email;
        public string U_VERSION;

    }
}
