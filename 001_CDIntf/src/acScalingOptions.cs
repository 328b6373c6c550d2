namespace CDIntf
{
	/// <summary>
	/// Page scaling options for the Print method.
	/// </summary>
	public enum acScalingOptions
	{
		/// <summary>
		///  Where an image is larger than the media, the image size is reduced
		/// </summary>
		acScaleNone              = 0x00000000,

		/// <summary>
        ///  The image size is adjusted to the media horizontal size
		/// </summary>
		acScaleHorizontal        = 0x00000001,

		/// <summary>
        ///  The image size is adjusted to the media vertical size
		/// </summary>
		acScaleVertical          = 0x00000002,

		/// <summary>
        ///  The image size is adjusted both horizontally and vertically
		/// </summary>
		acScaleBoth              = 0x00000003,

		/// <summary>
        ///  Rotates the page 90 degrees to get the page scaled nicely
		/// </summary>
		acScaleRotatePage        = 0x00000004
	}
}
