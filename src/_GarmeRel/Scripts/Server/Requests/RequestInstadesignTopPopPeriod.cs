namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Sent by name: the period whose likes rank the popular designs.
	/// </summary>
	public enum RequestInstadesignTopPopPeriod
	{
		day,
		week,
		month
	}
}
