/*
 * Repeats selected Symbol.Results codes under the MagStripe namespace. Each member casts its
 * Symbol.Results counterpart to int, so an int cast converts a code between the two enums without
 * changing its meaning.
 */
namespace MagStripe
{
	public enum Results : int
	{
		SUCCESS = (int)Symbol.Results.SUCCESS,
		CANCELED = (int)Symbol.Results.CANCELED,
		NOTENABLED = (int)Symbol.Results.NOTENABLED,
		PENDING = (int)Symbol.Results.PENDING,

		MSR3000_ERR_PARAMETER = (int)Symbol.Results.MSR3000_ERR_PARAMETER,
		MSR3000_ERR_SIZE = (int)Symbol.Results.MSR3000_ERR_SIZE,
		MSR3000_ERR_NODATA = (int)Symbol.Results.MSR3000_ERR_NODATA,
		MSR3000_ERR_OSERROR = (int)Symbol.Results.MSR3000_ERR_OSERROR,
		MSR3000_ERR_DEVICEREMOVED = (int)Symbol.Results.MSR3000_ERR_DEVICEREMOVED,
	}
}
