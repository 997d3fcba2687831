/* A numbered string table (0xC000 up) shared by the atom, message and molecule stand-ins. */
#include <stdlib.h>
#include <string.h>
#include <strings.h>

#define TMAX 0x3FFF
static char *tab[TMAX];
static int refs[TMAX], used; /* used: slots ever taken */

static inline unsigned short tab_find(const char *s)
{
	for (int i = 0; s && i < used; i++)
		if (tab[i] && !strcasecmp(tab[i], s))
			return 0xC000 + i;
	return 0;
}

/* share: an equal string (ignoring case) gets the same number and one more reference */
static inline unsigned short tab_add(const char *s, int share)
{
	unsigned short a = share ? tab_find(s) : 0;
	int i;
	if (!s)
		return 0;
	if (a) {
		refs[a - 0xC000]++;
		return a;
	}
	for (i = 0; i < TMAX && tab[i]; i++);
	if (i == TMAX)
		return 0;
	tab[i] = strdup(s);
	refs[i] = 1;
	if (i >= used)
		used = i + 1;
	return 0xC000 + i;
}

static inline const char *tab_get(unsigned a)
{
	return a >= 0xC000 && a < 0xC000 + TMAX ? tab[a - 0xC000] : NULL;
}

/* returns 0 when done, as GlobalDeleteAtom does, else the number */
static inline unsigned short tab_del(unsigned short a)
{
	if (!tab_get(a))
		return a;
	if (--refs[a - 0xC000] == 0) {
		free(tab[a - 0xC000]);
		tab[a - 0xC000] = NULL;
	}
	return 0;
}

/* copies at most n-1 bytes and a NUL, returns the bytes copied */
static inline int tab_copy(const char *s, char *buf, int n)
{
	int l = s ? strlen(s) : 0;
	if (n <= 0)
		return 0;
	if (l > n - 1)
		l = n - 1;
	memcpy(buf, s ? s : "", l);
	buf[l] = 0;
	return l;
}
