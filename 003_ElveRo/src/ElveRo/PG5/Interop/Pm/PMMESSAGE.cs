namespace ElveRo.PG5.Interop.Pm
{
	// Kind of a line written to the Project Manager's message window.
	public enum PMMESSAGE
	{
		PMMESSAGE_ERROR = 1,
	}
}
