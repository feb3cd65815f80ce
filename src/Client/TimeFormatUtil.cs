namespace Client
{
	public static class TimeFormatUtil
	{
		/// <summary>
		/// Date of a unix stamp in seconds, as [YYYY-MM-DD].
		/// </summary>
		public static string GetDateString(int unixSeconds)
		{
			return PFExtension.GetDateFormat(unixSeconds);
		}
	}
}
