namespace CDIntf
{
	/// <summary>
	/// Export options for the ExcelExport() method.
	/// </summary>
	public enum acExcelExportOptions
	{
        /// <summary>
        /// Export All Docs to one Excel sheet
        /// </summary>
        acExcelExportOptionsSingleSheet = 0,
        /// <summary>
        /// Export each page to its own Excel sheet
        /// </summary>
        acExcelExportOptionsMultipleSheets = 1,
        /// <summary>
        /// Use commas in place of decimal separators for the spreadsheet
        /// </summary>
        acExcelExportDecimalSeparator_Comma = 2,
	}
}
