/* Stand-in for the PG5 device library's PcdGetPcdTypeString, written from its callers in Network.cs and MainForm.cs (the RIO types 41, 42, 58 of the .5hw [Pcd] PcdType). */
#include <string.h>

/* the caller's marshaller frees the returned string */
char *PcdGetPcdTypeString(int type)
{
	return strdup(type == 41 ? "PCD3.T665" : type == 42 ? "PCD3.T666" : type == 58 ? "PCD3.T668" : "");
}
