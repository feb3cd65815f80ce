namespace _GarmeRel.Scripts.Server.Requests
{
	/// <summary>
	/// Sent by name: global lists every player's new designs, local those of players with the
	/// same locale.
	/// </summary>
	public enum RequestInstadesignTopNewFilter
	{
		global,
		local
	}
}
