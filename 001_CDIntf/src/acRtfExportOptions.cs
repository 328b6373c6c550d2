namespace CDIntf
{
	/// <summary>
	/// Enumerated type for RTF export options
	/// </summary>
	public enum acRtfExportOptions
	{
		/// <summary>
		/// Advanced RTF with image support
		/// </summary>
		acRtfExportOptionsAdvancedRTF = 0,
		/// <summary>
		/// Complete RTF to be loadable in Word
		/// </summary>
		acRtfExportOptionsFullRTF = 1,
		/// <summary>
		/// RTF Text
		/// </summary>
		acRtfExportOptionsRTFText = 2,
		/// <summary>
		/// Unicode Text
		/// </summary>
		acRtfExportOptionsText = 3,
		/// <summary>
		/// ANSI Text
		/// </summary>
		acRtfExportOptionsTextANSI = 4

	}
}
