namespace MagStripe
{
	/// <summary>
	/// Same values as the start of Symbol.Results, in a separate namespace, so the two enum types
	/// do not convert to each other implicitly.
	/// </summary>
	public enum Results : int
	{
		SUCCESS = 0,
		CANCELED = -1610612707,
		NOTENABLED = -1610612720,
		PENDING = -1610612704,

		MSR3000_ERR_PARAMETER = 0x20000002,
		MSR3000_ERR_SIZE = 0x20000006,
		MSR3000_ERR_NODATA = 0x20000010,
		MSR3000_ERR_OSERROR = 0x2000001A,
		MSR3000_ERR_DEVICEREMOVED = 0x20000021,
	}
}
