namespace CDIntf
{
	/// <summary>
	/// Save options for a document.
	/// </summary>
	public enum acDocSaveOptions
	{
        /// <summary>
        /// The default saving option.
        /// </summary>
        acFileSaveDefault = -1,
        /// <summary>
        /// Normal PDF saving
        /// </summary>
        acFileSaveAll = 0,
        /// <summary>
        /// PDF containing only viewable information
        /// </summary>
        acFileSaveView = 1,
        /// <summary>
        /// Design time information only
        /// </summary>
        acFileSaveDesign = 2,
        /// <summary>
        /// PDF/A ISO 19005:2005 format
        /// </summary>
        acFileSavePDFA_7 = 3,
        /// <summary>
        /// PDF/A ISO 19005:2005 format
        /// </summary>
        acFileSavePDFA = 4,
        /// <summary>
        /// PDF restricted to Adobe 4.0 functionality
        /// </summary>
        acFileSavePDF14 = 5,
        /// <summary>
        /// PDF/UA ISO 14289-1 format
        /// </summary>
        acFileSavePDFUA = 6,
	}
}
