/*
 * Stand-in for CoreDLL.dll, the OS library of the Windows CE handheld that this library was
 * written for. Only the calls that the code makes, each doing its work on this host: heap
 * memory, a registry kept in the process's memory, events, the last error, the wait cursor and
 * the platform's name. The build compiles it into libcoredll.so, and MagStripe.dll.config maps
 * the names "CoreDLL.dll", "COREDLL.dll" and "COREDLL.DLL" to it. Names are ASCII.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/utsname.h>
#include <time.h>

#define ERROR_FILE_NOT_FOUND	2
#define ERROR_INVALID_HANDLE	6
#define ERROR_INVALID_PARAMETER	87
#define ERROR_MORE_DATA			234
#define ERROR_NO_MORE_ITEMS		259
#define WAIT_TIMEOUT			258
#define WAIT_FAILED				0xFFFFFFFFu
#define MAX_HANDLES				1024

typedef struct value
{
	char *name;
	uint32_t type, size;
	unsigned char *data;
	struct value *next;
} value;

typedef struct key
{
	char *name;
	struct key *children, *next;
	value *values;
} key;

typedef struct event
{
	char *name;
	int manual, state, refs;
} event;

/* One table for key and event handles; a handle is its slot's index plus one. */
enum { FREE, KEY, EVENT };
static struct { int kind; void *obj; } handles[MAX_HANDLES];
static key roots[4];	/* HKEY_CLASSES_ROOT 0x80000000 to HKEY_USERS 0x80000003 */
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t changed = PTHREAD_COND_INITIALIZER;
static __thread uint32_t last_error;
static void *cursor;

void *LocalAlloc(uint32_t flags, int size)
{
	return (flags & 0x40) ? calloc(1, size) : malloc(size);
}

void *LocalFree(void *p)
{
	free(p);
	return NULL;
}

uint32_t GetLastError(void)
{
	return last_error;
}

static void *new_handle(int kind, void *obj)
{
	for (int i = 0; i < MAX_HANDLES; i++)
	{
		if (handles[i].kind == FREE)
		{
			handles[i].kind = kind;
			handles[i].obj = obj;
			return (void *)(intptr_t)(i + 1);
		}
	}
	return NULL;
}

static void *object_of(intptr_t h, int kind)
{
	if (h < 1 || h > MAX_HANDLES || handles[h - 1].kind != kind)
		return NULL;
	return handles[h - 1].obj;
}

/* The code passes the predefined keys sign-extended, so only their low 32 bits count. */
static key *key_of(void *h)
{
	uint32_t low = (uint32_t)(uintptr_t)h;
	if (low >= 0x80000000u && low <= 0x80000003u)
		return &roots[low - 0x80000000u];
	return object_of((intptr_t)h, KEY);
}

/* Follows a path of names split by backslashes, creating the missing keys when asked to. */
static key *walk(key *k, const char *path, int create, int *created)
{
	char part[260];
	while (k && path && *path)
	{
		size_t n = strcspn(path, "\\");
		if (n > 0)
		{
			key *c, **end = &k->children;
			if (n >= sizeof part)
				return NULL;
			memcpy(part, path, n);
			part[n] = 0;
			for (c = k->children; c && strcasecmp(c->name, part) != 0; c = c->next)
				end = &c->next;
			if (!c && create)
			{
				c = calloc(1, sizeof *c);
				c->name = strdup(part);
				*end = c;
				*created = 1;
			}
			k = c;
		}
		path += n + (path[n] != 0);
	}
	return k;
}

static int open_key(void *hKey, const char *sub, int create, void **out, int *disposition)
{
	int created = 0, rc = 0;
	pthread_mutex_lock(&lock);
	key *k = key_of(hKey);
	if (!k)
		rc = ERROR_INVALID_HANDLE;
	else if (!(k = walk(k, sub, create, &created)))
		rc = ERROR_FILE_NOT_FOUND;
	else
	{
		*out = new_handle(KEY, k);
		if (disposition)
			*disposition = created ? 1 : 2;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

int RegCreateKeyEx(void *hKey, const char *sub, int reserved, const char *cls, int options,
	int sam, const char *security, void **out, int *disposition)
{
	return open_key(hKey, sub, 1, out, disposition);
}

int RegOpenKeyEx(void *hKey, const char *sub, int options, int sam, void **out)
{
	return open_key(hKey, sub, 0, out, NULL);
}

int RegCloseKey(void *hKey)
{
	int rc = 0;
	pthread_mutex_lock(&lock);
	if (!key_of(hKey))
		rc = ERROR_INVALID_HANDLE;
	else if (object_of((intptr_t)hKey, KEY))
		handles[(intptr_t)hKey - 1].kind = FREE;
	pthread_mutex_unlock(&lock);
	return rc;
}

static value *find_value(key *k, const char *name)
{
	value *v;
	for (v = k->values; v && strcasecmp(v->name, name ? name : "") != 0; v = v->next)
		;
	return v;
}

int RegSetValueEx(void *hKey, const char *name, int reserved, int type, const unsigned char *data, int size)
{
	int rc = 0;
	pthread_mutex_lock(&lock);
	key *k = key_of(hKey);
	if (!k)
		rc = ERROR_INVALID_HANDLE;
	else
	{
		value *v = find_value(k, name);
		if (!v)
		{
			v = calloc(1, sizeof *v);
			v->name = strdup(name ? name : "");
			v->next = k->values;
			k->values = v;
		}
		free(v->data);
		v->data = malloc(size > 0 ? size : 1);
		memcpy(v->data, data, size > 0 ? size : 0);
		v->size = size > 0 ? size : 0;
		v->type = type;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

int RegQueryValueEx(void *hKey, const char *name, int reserved, uint32_t *type, unsigned char *data, uint32_t *size)
{
	int rc = 0;
	pthread_mutex_lock(&lock);
	key *k = key_of(hKey);
	value *v = k ? find_value(k, name) : NULL;
	if (!k)
		rc = ERROR_INVALID_HANDLE;
	else if (!v)
		rc = ERROR_FILE_NOT_FOUND;
	else
	{
		if (type)
			*type = v->type;
		if (data && *size < v->size)
			rc = ERROR_MORE_DATA;
		else if (data)
			memcpy(data, v->data, v->size);
		*size = v->size;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

/* Writes the name of the subkey at index as UTF-16; *chars is the room in characters. */
int RegEnumKeyEx(void *hKey, uint32_t index, uint16_t *name, uint32_t *chars, uint32_t reserved,
	void *cls, void *clsChars, void *lastWrite)
{
	int rc = 0;
	pthread_mutex_lock(&lock);
	key *k = key_of(hKey);
	key *c = k ? k->children : NULL;
	for (uint32_t i = 0; c && i < index; i++)
		c = c->next;
	if (!k)
		rc = ERROR_INVALID_HANDLE;
	else if (!c)
		rc = ERROR_NO_MORE_ITEMS;
	else if (strlen(c->name) + 1 > *chars)
		rc = ERROR_MORE_DATA;
	else
	{
		size_t n = strlen(c->name);
		for (size_t i = 0; i <= n; i++)
			name[i] = (unsigned char)c->name[i];
		*chars = n;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

/* Events: one with a name that is already in use gives a new handle to that same event. */
void *CreateEvent(uint32_t attributes, uint32_t manual, uint32_t initial, const char *name)
{
	event *e = NULL;
	pthread_mutex_lock(&lock);
	for (int i = 0; name && !e && i < MAX_HANDLES; i++)
	{
		event *o = handles[i].kind == EVENT ? handles[i].obj : NULL;
		if (o && o->name && strcmp(o->name, name) == 0)
			e = o;
	}
	if (!e)
	{
		e = calloc(1, sizeof *e);
		e->name = name ? strdup(name) : NULL;
		e->manual = manual != 0;
		e->state = initial != 0;
	}
	void *h = new_handle(EVENT, e);
	if (h)
		e->refs++;
	else if (!e->refs)
		free(e->name), free(e);
	pthread_mutex_unlock(&lock);
	return h;
}

uint32_t EventModify(void *h, int op)
{
	uint32_t ok = 0;
	pthread_mutex_lock(&lock);
	event *e = object_of((intptr_t)h, EVENT);
	if (!e)
		last_error = ERROR_INVALID_HANDLE;
	else if (op != 2 && op != 3)	/* 3 sets, 2 resets */
		last_error = ERROR_INVALID_PARAMETER;
	else
	{
		e->state = op == 3;
		pthread_cond_broadcast(&changed);
		ok = 1;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

uint32_t CloseHandle(void *h)
{
	uint32_t ok = 0;
	pthread_mutex_lock(&lock);
	event *e = object_of((intptr_t)h, EVENT);
	if (!e)
		last_error = ERROR_INVALID_HANDLE;
	else
	{
		handles[(intptr_t)h - 1].kind = FREE;
		if (--e->refs == 0)
			free(e->name), free(e);
		pthread_cond_broadcast(&changed);
		ok = 1;
	}
	pthread_mutex_unlock(&lock);
	return ok;
}

/* Waits for any or all of the events; an auto-reset event is reset by the wait it satisfies. */
uint32_t WaitForMultipleObjects(int count, const int32_t *hs, int all, int ms)
{
	struct timespec until;
	uint32_t rc = WAIT_TIMEOUT;
	clock_gettime(CLOCK_REALTIME, &until);
	until.tv_sec += ms / 1000;
	until.tv_nsec += (long)(ms % 1000) * 1000000;
	if (until.tv_nsec >= 1000000000)
		until.tv_sec++, until.tv_nsec -= 1000000000;
	pthread_mutex_lock(&lock);
	for (;;)
	{
		int set = 0, first = -1;
		for (int i = 0; i < count; i++)
		{
			event *e = object_of(hs[i], EVENT);
			if (!e)
			{
				last_error = ERROR_INVALID_HANDLE;
				pthread_mutex_unlock(&lock);
				return WAIT_FAILED;
			}
			if (e->state && set++ == 0)
				first = i;
		}
		if (all ? set == count : set > 0)
		{
			for (int i = 0; i < count; i++)
			{
				event *e = object_of(hs[i], EVENT);
				if ((all || i == first) && !e->manual)
					e->state = 0;
			}
			rc = all ? 0 : (uint32_t)first;
			break;
		}
		if (ms == 0)
			break;
		if (ms == -1)
			pthread_cond_wait(&changed, &lock);
		else if (pthread_cond_timedwait(&changed, &lock, &until) != 0)
			break;
	}
	pthread_mutex_unlock(&lock);
	return rc;
}

uint32_t WaitForSingleObject(void *h, int ms)
{
	int32_t one = (int32_t)(intptr_t)h;
	return WaitForMultipleObjects(1, &one, 0, ms);
}

/* A system cursor's handle is its id. */
void *LoadCursor(void *instance, void *id)
{
	return id;
}

void *SetCursor(void *c)
{
	pthread_mutex_lock(&lock);
	void *old = cursor;
	cursor = c;
	pthread_mutex_unlock(&lock);
	return old;
}

/* Only SPI_GETPLATFORMTYPE (257): the host system's name, as uname gives it, in UTF-16. */
int SystemParametersInfo(int action, int chars, uint16_t *buffer, int winIni)
{
	struct utsname u;
	if (action != 257 || !buffer || chars < 1 || uname(&u) != 0)
	{
		last_error = ERROR_INVALID_PARAMETER;
		return 0;
	}
	int i;
	for (i = 0; u.sysname[i] && i < chars - 1; i++)
		buffer[i] = (unsigned char)u.sysname[i];
	buffer[i] = 0;
	return 1;
}
