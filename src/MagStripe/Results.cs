namespace MagStripe
{
	/// <summary>
	/// Same values as the start of Symbol.Results, in a separate namespace, so the two enum types
	/// do not convert to each other implicitly.
	/// </summary>
	public enum Results : int
	{
		SUCCESS = unchecked((int)0L),
		CANCELED = unchecked((int)-1610612707L),
		NOTENABLED = unchecked((int)-1610612720L),
		PENDING = unchecked((int)-1610612704L),

		MSR3000_ERR_PARAMETER = unchecked((int)0x20000002),
		MSR3000_ERR_SIZE = unchecked((int)0x20000006),
		MSR3000_ERR_NODATA = unchecked((int)0x20000010),
		MSR3000_ERR_OSERROR = unchecked((int)0x2000001A),
		MSR3000_ERR_DEVICEREMOVED = unchecked((int)0x20000021),
	}
}
