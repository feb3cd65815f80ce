namespace DorbeVans
{
	/// <summary>
	/// Shared helpers of the DorbeVans tools.
	/// </summary>
	public static class DorbeVan
	{
		/// <summary>
		/// Current UTC time in Unix seconds.
		/// </summary>
		public static int GetTimestamp()
		{
			return PFExtension.GetTimestamp();
		}
	}
}
