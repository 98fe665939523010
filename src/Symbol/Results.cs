namespace Symbol
{
	/// <summary>
	/// Several names share one value, for example CANCELED and E_SCN_READCANCELLED, or
	/// MSR3000_ERR_PARAMETER and MSR_ERR_PARAMETER, so converting a value back to a name may return
	/// either.
	/// </summary>
	public enum Results : int
	{
		/// <summary>
		/// Zero means success; the other codes are either large negative values or values built on
		/// 0x20000000.
		/// </summary>
		SUCCESS = unchecked((int)0L),
		/// <summary>
		/// The unchecked cast keeps these literals from causing a compile-time overflow check; each
		/// value still fits in an int.
		/// </summary>
		CANCELED = unchecked((int)-1610612707L),
		NOTENABLED = unchecked((int)-1610612720L),
		PENDING = unchecked((int)-1610612704L),

		/// <summary>
		/// The MSR3000 codes reuse the values of the MSR_ERR codes below.
		/// </summary>
		MSR3000_ERR_PARAMETER = unchecked((int)0x20000002),
		MSR3000_ERR_SIZE = unchecked((int)0x20000006),
		MSR3000_ERR_NODATA = unchecked((int)0x20000010),
		MSR3000_ERR_OSERROR = unchecked((int)0x2000001A),
		MSR3000_ERR_DEVICEREMOVED = unchecked((int)0x20000021),

		/// <summary>
		/// The E_SCN codes count upward by one from here, with a single gap between
		/// E_SCN_NOFEEDBACK and E_SCN_NOTSUPPORTED.
		/// </summary>
		E_SCN_OPENINGACTIVEKEY = unchecked((int)-1610612735),
		E_SCN_READINGACTIVEKEY = unchecked((int)-1610612734),
		E_SCN_OPENINGPARAMKEY = unchecked((int)-1610612733),
		E_SCN_READINGPARAMKEY = unchecked((int)-1610612732),
		E_SCN_NOTENOUGHMEMORY = unchecked((int)-1610612731),
		E_SCN_INVALIDDVCCONTEXT = unchecked((int)-1610612730),
		E_SCN_INVALIDOPENCONTEXT = unchecked((int)-1610612729),
		E_SCN_NOTINITIALIZED = unchecked((int)-1610612728),
		E_SCN_CANTLOADDEVICE = unchecked((int)-1610612727),
		E_SCN_INVALIDDEVICE = unchecked((int)-1610612726),
		E_SCN_DEVICEFAILURE = unchecked((int)-1610612725),
		E_SCN_CANTSTARTDEVICE = unchecked((int)-1610612724),
		E_SCN_CANTGETDEFAULTS = unchecked((int)-1610612723),
		E_SCN_NOTSTARTED = unchecked((int)-1610612722),
		E_SCN_ALREADYSTARTED = unchecked((int)-1610612721),
		E_SCN_NOTENABLED = unchecked((int)-1610612720),
		E_SCN_ALREADYENABLED = unchecked((int)-1610612719),
		E_SCN_INVALIDIOCTRL = unchecked((int)-1610612718),
		E_SCN_NULLPTR = unchecked((int)-1610612717),
		E_SCN_INVALIDARG = unchecked((int)-1610612716),
		E_SCN_BUFFERSIZEIN = unchecked((int)-1610612715),
		E_SCN_BUFFERSIZEOUT = unchecked((int)-1610612714),
		E_SCN_STRUCTSIZE = unchecked((int)-1610612713),
		E_SCN_MISSINGFIELD = unchecked((int)-1610612712),
		E_SCN_INVALIDHANDLE = unchecked((int)-1610612711),
		E_SCN_INVALIDPARAM = unchecked((int)-1610612710),
		E_SCN_CREATEEVENT = unchecked((int)-1610612709),
		E_SCN_CREATETHREAD = unchecked((int)-1610612708),
		E_SCN_READCANCELLED = unchecked((int)-1610612707),
		E_SCN_READTIMEOUT = unchecked((int)-1610612706),
		E_SCN_READNOTPENDING = unchecked((int)-1610612705),
		E_SCN_READPENDING = unchecked((int)-1610612704),
		E_SCN_BUFFERTOOSMALL = unchecked((int)-1610612703),
		E_SCN_INVALIDSCANBUFFER = unchecked((int)-1610612702),
		E_SCN_READINCOMPATIBLE = unchecked((int)-1610612701),
		E_SCN_NOFEEDBACK = unchecked((int)-1610612700),
		E_SCN_NOTSUPPORTED = unchecked((int)-1610612698),
		E_SCN_WRONGSTATE = unchecked((int)-1610612697),
		E_SCN_NOMOREITEMS = unchecked((int)-1610612696),
		E_SCN_CANTOPENREGKEY = unchecked((int)-1610612695),
		E_SCN_CANTREADREGVAL = unchecked((int)-1610612694),
		E_SCN_EXCEPTION = unchecked((int)-1610612693),
		E_SCN_WIN32ERROR = unchecked((int)-1610612692),
		E_SCN_ALREADYINUSE = unchecked((int)-1610612691),
		E_SCN_NOTINUSE = unchecked((int)-1610612690),
		E_SCN_CANTLOADDECODERDLL = unchecked((int)-1610612689),
		E_SCN_INVALIDDECODERDLL = unchecked((int)-1610612688),
		E_SCN_INVALIDSYMBOL = unchecked((int)-1610612687),
		E_SCN_INVALIDLICENSE = unchecked((int)-1610612686),
		E_SCN_NOTINSEQUENCE = unchecked((int)-1610612685),
		E_SCN_DUPLICATESYMBOL = unchecked((int)-1610612684),
		E_SCN_CANTLOADHALDLL = unchecked((int)-1610612683),
		E_SCN_INVALIDHALDLL = unchecked((int)-1610612682),
		E_SCN_CANTLOADCOMPRESSIONDLL = unchecked((int)-1610612681),
		E_SCN_I2CFAILURE = unchecked((int)-1610612680),
		E_SCN_DEVICEDISABLED = unchecked((int)-1610612679),
		E_SCN_RSMATTRIBINVALID = unchecked((int)-1610612678),
		E_SCN_INVALIDRESPONSE = unchecked((int)-1610612677),
		E_SCN_MISSING_CONFIG = unchecked((int)-1610612676),

		/// <summary>
		/// Equal to SUCCESS.
		/// </summary>
		MSR_SUCCESS = 0,
		MSR_ERR_GLOBAL = unchecked((int)0x20000001),
		MSR_ERR_PARAMETER = unchecked((int)0x20000002),
		MSR_ERR_NOTOPEN = unchecked((int)0x20000003),
		MSR_ERR_STILLOPEN = unchecked((int)0x20000004),
		MSR_ERR_MEMORY = unchecked((int)0x20000005),
		MSR_ERR_SIZE = unchecked((int)0x20000006),
		MSR_ERR_NAK = unchecked((int)0x20000007),
		MSR_ERR_BAD_ANS = unchecked((int)0x20000008),
		MSR_ERR_TIMEOUT = unchecked((int)0x20000009),
		MSR_ERR_ROM = unchecked((int)0x2000000A),
		MSR_ERR_RAM = unchecked((int)0x2000000B),
		MSR_ERR_EEPROM = unchecked((int)0x2000000C),
		MSR_ERR_RES = unchecked((int)0x2000000D),
		MSR_ERR_CHECKSUM = unchecked((int)0x2000000E),
		MSR_ERR_BADREAD = unchecked((int)0x2000000F),
		MSR_ERR_NODATA = unchecked((int)0x20000010),
		MSR_ERR_NULLPOINTER = unchecked((int)0x20000011),
		MSR_ERR_BUSY = unchecked((int)0x20000012),
		MSR_ERR_WAKEUP = unchecked((int)0x20000013),
		MSR_ERR_BUFFERED_MODE = unchecked((int)0x20000014),
		MSR_ERR_UNBUFFERED_MODE = unchecked((int)0x20000015),
		MSR_ERR_PORTEVENT = unchecked((int)0x20000016),
		MSR_ERR_OPENFAILURE = unchecked((int)0x20000017),
		MSR_ERR_BATTERYLOW = unchecked((int)0x20000018),
		MSR_ERR_POWERDOWN = unchecked((int)0x20000019),
		MSR_ERR_OSERROR = unchecked((int)0x2000001A),
	}
}
