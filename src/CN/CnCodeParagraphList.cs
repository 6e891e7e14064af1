namespace GALRENO.CentralServices.CN
{
	using GALRENO.Persistence;
	using GALRENO.Persistence.QueryObjects;
	using GALRENO.Persistence.ORMetadata;
    using GALRENO.UniformAppServices;

    /// <summary>
    /// Holds all the code paragraphs related to a specific list name (CNLISTNAME.KeyVal).
    /// </summary>
    public class CnCodeParagraphList
    {
        /// <summary>
        /// The list name, see CNLISTNAME.KeyVal
        /// </summary>
        public string ListName;

        /// <summary>
        /// Holds all the CN_CODE_PARAGRAPH objects related to the list name, keyed by the paragraph code value
        /// </summary>
        public StaticCache CnCodeParagraphs = new StaticCache();
    }
}
