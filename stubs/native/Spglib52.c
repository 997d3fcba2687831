/* Stand-in for the PG5 library's molecule calls (long strings passed between programs), written from their callers in PG5MESSAGING.cs. */
#include "strtable.h"

unsigned short GlobalAddMolecule(const char *s)
{
	return tab_add(s, 0);
}

int GlobalGetMoleculeName(unsigned short m, char *buf, int n)
{
	return tab_get(m) ? tab_copy(tab_get(m), buf, n) : 0;
}

void GlobalDeleteMolecule(unsigned short m)
{
	tab_del(m);
}
