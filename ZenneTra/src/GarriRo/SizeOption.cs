namespace GarriRo
{
	// The unit NativeHelpUtil.GetFreeSpace reports the free space in.
	public enum SizeOption
	{
		/// <summary>
		/// Members run from the smallest unit to the largest.
		/// </summary>
		BYTES,
		KILOBYTES,
		MEGABYTES,
		GIGABYTES
	}
}
