namespace CDIntf
{
	/// <summary>
	/// Resolution options for the ExportToTIFF() method.
	/// </summary>
	public enum acResolutionOptions
	{
		/// <summary>
		/// 72 DPI
		/// </summary>
		acDots72PerInch = 72,

		/// <summary>
		/// 150 DPI
		/// </summary>
		acDots150PerInch = 150,

		/// <summary>
		/// 300 DPI
		/// </summary>
		acDots300PerInch = 300,

		/// <summary>
		/// 600 DPI
		/// </summary>
		acDots600PerInch = 600,

		/// <summary>
		/// 1200 DPI
		/// </summary>
		acDots1200PerInch = 1200
	}
}
