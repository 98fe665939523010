/*
 * Stand-in for MSRAPI32.dll, the driver of the handheld's magnetic stripe reader. The reader is a
 * device and is not rebuilt: this stand-in offers one reader, "MSR3000.dll" on "COM1:", whose
 * swipes are the lines of a text file, so that the library's code runs. Two environment settings:
 *
 *   MSRAPI32_SWIPE_FILE  the swipe file; without it no reader is found. It is taken at MSR_Open. A
 *                        file is read from its start; opening the same file again goes on where the
 *                        last read stopped. Each line, ended by a newline, is one swipe, or "!" and
 *                        a hexadecimal driver code that the read fails with. Lines may be appended
 *                        while a read waits.
 *   MSRAPI32_FIRMWARE    the firmware version that MSR_GetVersion reports.
 *
 * MSR_GetPINBlock takes the next line as the PIN typed on the reader's PIN pad and gives its
 * ISO 9564 format 0 PIN block in the clear: this stand-in encrypts nothing.
 * The build compiles it into libmsrapi32.so, and MagStripe.dll.config maps the name to it.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>

#define MSR_ERR_PARAMETER	0x20000002u
#define MSR_ERR_NOTOPEN		0x20000003u
#define MSR_ERR_TIMEOUT		0x20000009u
#define MSR_ERR_NODATA		0x20000010u
#define MSR_ERR_OPENFAILURE	0x20000017u
#define READ_CANCELLED		0xA000001Du	/* E_SCN_READCANCELLED */
#define MAX_STRING			260
#define SETTING_SIZE		4096		/* the size of the caller's settings buffer */
#define READER				((void *)1)

typedef struct
{
	char deviceName[MAX_STRING], portName[MAX_STRING], friendlyName[MAX_STRING], registryBasePath[MAX_STRING];
} MSR_FINDINFO;

typedef struct
{
	char dllVersion[MAX_STRING], fwVersion[MAX_STRING], apiVersion[MAX_STRING];
} MSR_VERSIONINFO;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static char path[4096];
static long offset;
static int opened, flushed, haveSettings;
static unsigned char settings[SETTING_SIZE];
static uint32_t tracks[3];
static uint32_t keySerial;

static const char *swipe_file(void)
{
	const char *p = getenv("MSRAPI32_SWIPE_FILE");
	return p && *p ? p : NULL;
}

uint32_t MSR_FindFirst(MSR_FINDINFO *info, void **find)
{
	if (!swipe_file())
		return MSR_ERR_NODATA;
	memset(info, 0, sizeof *info);
	strcpy(info->deviceName, "MSR3000.dll");
	strcpy(info->portName, "COM1:");
	strcpy(info->friendlyName, "MSR3000 Reader");
	strcpy(info->registryBasePath, "Drivers\\MSR3000");
	*find = READER;
	return 0;
}

uint32_t MSR_FindNext(MSR_FINDINFO *info, void *find)
{
	return MSR_ERR_NODATA;
}

uint32_t MSR_FindClose(void *find)
{
	return 0;
}

uint32_t MSR_Open(const char *device, const char *port, void **reader)
{
	const char *p = swipe_file();
	if (!p || strcasecmp(device, "MSR3000.DLL") != 0 || strcasecmp(port, "COM1:") != 0)
		return MSR_ERR_OPENFAILURE;
	pthread_mutex_lock(&lock);
	if (strcmp(p, path) != 0)
	{
		snprintf(path, sizeof path, "%s", p);
		offset = 0;
	}
	opened = 1;
	flushed = 0;
	pthread_mutex_unlock(&lock);
	*reader = READER;
	return 0;
}

static int is_open(void *reader)
{
	return reader == READER && opened;
}

uint32_t MSR_Close(void *reader)
{
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	opened = 0;
	return 0;
}

uint32_t MSR_GetVersion(void *reader, MSR_VERSIONINFO *info)
{
	const char *fw = getenv("MSRAPI32_FIRMWARE");
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	memset(info, 0, sizeof *info);
	strcpy(info->dllVersion, "MSRAPI32 stand-in 1.0");
	strcpy(info->apiVersion, "1.0");
	snprintf(info->fwVersion, MAX_STRING, "%s", fw ? fw : "MSR3000 1.0");
	return 0;
}

/* Makes a waiting read return; a read that is about to wait returns at once. */
uint32_t MSR_Flush(void *reader)
{
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	pthread_mutex_lock(&lock);
	flushed = 1;
	pthread_mutex_unlock(&lock);
	return 0;
}

/* Waits for the next whole line of the swipe file, up to ms milliseconds or, for -1, without limit. */
static uint32_t next_line(char *line, int size, long ms)
{
	struct timespec tick = { 0, 10000000 };
	for (long waited = 0; ms < 0 || waited <= ms; waited += 10)
	{
		uint32_t rc = MSR_ERR_TIMEOUT;
		pthread_mutex_lock(&lock);
		FILE *f = flushed ? NULL : fopen(path, "r");
		if (flushed)
		{
			flushed = 0;
			rc = READ_CANCELLED;
		}
		else if (f && fseek(f, offset, SEEK_SET) == 0 && fgets(line, size, f) && strchr(line, '\n'))
		{
			offset = ftell(f);
			line[strcspn(line, "\r\n")] = 0;
			rc = 0;
		}
		if (f)
			fclose(f);
		pthread_mutex_unlock(&lock);
		if (rc != MSR_ERR_TIMEOUT)
			return rc;
		nanosleep(&tick, NULL);
	}
	return MSR_ERR_TIMEOUT;
}

/* Reads the next swipe into the buffer as UTF-16; the code passes 0: no time limit. */
uint32_t MSR_ReadUnbuffer(void *reader, uint16_t *buffer, uint32_t timeout)
{
	char line[1024];
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	uint32_t rc = next_line(line, sizeof line, -1);
	if (rc != 0)
		return rc;
	if (line[0] == '!')
		return (uint32_t)strtoul(line + 1, NULL, 16);
	char *second = strchr(line, ';');
	tracks[0] = strchr(line, '%') != NULL;
	tracks[1] = second != NULL;
	tracks[2] = (second && strchr(second + 1, ';')) || strchr(line, '+');
	int i;
	for (i = 0; line[i]; i++)
		buffer[i] = (unsigned char)line[i];
	buffer[i] = 0;
	return 0;
}

/* The sampled and the decoded flags of tracks 1 to 3 are both those of the last swipe. */
uint32_t MSR_GetStatus(void *reader, uint32_t *sampled1, uint32_t *sampled2, uint32_t *sampled3,
	uint32_t *decoded1, uint32_t *decoded2, uint32_t *decoded3)
{
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	*sampled1 = *decoded1 = tracks[0];
	*sampled2 = *decoded2 = tracks[1];
	*sampled3 = *decoded3 = tracks[2];
	return 0;
}

/* The reader's settings memory: empty until the first MSR_SendSetting. */
uint32_t MSR_GetSetting(void *reader, unsigned char *setting)
{
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	if (!haveSettings)
		return MSR_ERR_NODATA;
	memcpy(setting, settings, SETTING_SIZE);
	return 0;
}

uint32_t MSR_SendSetting(void *reader, const unsigned char *setting)
{
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	memcpy(settings, setting, SETTING_SIZE);
	haveSettings = 1;
	return 0;
}

/*
 * Writes a 10-byte key serial number, a counter, then the ISO 9564 format 0 PIN block: the PIN
 * field (0, the PIN's length, its digits, padded with F) XOR the PAN field (four zeros and the
 * twelve rightmost digits of the PAN without its check digit).
 */
uint32_t MSR_GetPINBlock(void *reader, const char *pan, uint8_t format, uint16_t waitMs, uint8_t *out)
{
	char pin[1024], digits[13] = "000000000000";
	uint8_t pinField[8], panField[8] = { 0 };
	if (!is_open(reader))
		return MSR_ERR_NOTOPEN;
	uint32_t rc = next_line(pin, sizeof pin, waitMs);
	if (rc != 0)
		return rc;
	size_t pinLength = strlen(pin), panLength = strlen(pan ? pan : "");
	if (format != 0 || pinLength < 4 || pinLength > 12 || strspn(pin, "0123456789") != pinLength
		|| panLength < 2 || strspn(pan, "0123456789") != panLength)
		return MSR_ERR_PARAMETER;
	for (size_t i = 0, n = panLength - 1; i < 12 && i < n; i++)
		digits[11 - i] = pan[n - 1 - i];
	memset(pinField, 0xFF, sizeof pinField);
	pinField[0] = (uint8_t)pinLength;
	for (size_t i = 0; i < pinLength; i++)
	{
		uint8_t *b = &pinField[1 + i / 2];
		*b = i % 2 ? (uint8_t)((*b & 0xF0) | (pin[i] - '0')) : (uint8_t)(((pin[i] - '0') << 4) | 0x0F);
	}
	for (int i = 0; i < 12; i++)
		panField[2 + i / 2] |= (uint8_t)((digits[i] - '0') << (i % 2 ? 0 : 4));
	memset(out, 0, 10);
	pthread_mutex_lock(&lock);
	uint32_t serial = ++keySerial;
	pthread_mutex_unlock(&lock);
	for (int i = 0; i < 4; i++)
		out[9 - i] = (uint8_t)(serial >> (8 * i));
	for (int i = 0; i < 8; i++)
		out[10 + i] = pinField[i] ^ panField[i];
	return 0;
}
