/*
 * Connects native MFC-style objects to the managed symbol database classes, reading native
 * structures by fixed byte offsets and keeping each managed object alive through a GCHandle stored
 * in a 4-byte root slot inside the native object. CSymMan_Create builds a CSymbolDB, stores its
 * pointer at offset 20 of the CSymMan, and that CSymbolDB holds its SymbolDataBase root at offset
 * 12. Nearly every CSymMan_ wrapper follows that chain, turns native wide strings into managed
 * strings and nonzero ints into true, and returns managed bools as 1 or 0. CSymbolDB_Init creates
 * one delegate proxy lazily and subscribes it to the database events. Alongside sit list free-node
 * and teardown helpers, key comparers, archive serializers for arrays of 4-byte elements, and
 * window message registration.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;

internal partial class Module1
{
	/// <summary>
	/// Resets a list to empty. It zeroes the fields at offsets 4, 8, 12 (the node count) and 16
	/// (the free-node chain), then passes the block pointer at offset 20 to unalloc_proxy and
	/// clears that slot, so a later call finds nothing left to release.
	/// </summary>
	internal unsafe static void _Deallocate_unlock(CListA* o)
	{
		CListA.CNode* pNode = (CListA.CNode*)*(int*)((IntPtr)o + 4);
		if (pNode != null)
		{
			do
			{
				pNode = (CListA.CNode*)*(int*)pNode;
			}
			while (pNode != null);
		}
		*(int*)((IntPtr)o + 12) = 0;
		*(int*)((IntPtr)o + 16) = 0;
		*(int*)((IntPtr)o + 8) = 0;
		*(int*)((IntPtr)o + 4) = 0;
		// The block is released before its slot is zeroed, because the pointer value has to be
		// read first.
		unalloc_proxy(*(int*)((IntPtr)o + 20));
		*(int*)((IntPtr)o + 20) = 0;
	}

	/// <summary>
	/// Same teardown as _Deallocate_unlock, for CListB. _Free_node_1 calls it when the node count
	/// drops to zero.
	/// </summary>
	internal unsafe static void _Deallocate_unlock_1(CListB* o)
	{
		CListB.CNode* pNode = (CListB.CNode*)*(int*)((IntPtr)o + 4);
		if (pNode != null)
		{
			do
			{
				pNode = (CListB.CNode*)*(int*)pNode;
			}
			while (pNode != null);
		}
		*(int*)((IntPtr)o + 12) = 0;
		*(int*)((IntPtr)o + 16) = 0;
		*(int*)((IntPtr)o + 8) = 0;
		*(int*)((IntPtr)o + 4) = 0;
		unalloc_proxy(*(int*)((IntPtr)o + 20));
		*(int*)((IntPtr)o + 20) = 0;
	}

	/// <summary>
	/// Identity match: returns 1 only when the pointer p equals the 32-bit value stored at offset 8
	/// of the item, and 0 otherwise. The item's contents are not compared. Each KeyedItemN_Matches
	/// below applies the same test to its own item type.
	/// </summary>
	internal unsafe static int KeyedItem1_Matches(CSymMan.KeyedItem1* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem2_Matches(CSymMan.KeyedItem2* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem3_Matches(CSymMan.KeyedItem3* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem4_Matches(CSymMan.KeyedItem4* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem5_Matches(CSymMan.KeyedItem5* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem6_Matches(CSymMan.KeyedItem6* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem7_Matches(CSymMan.KeyedItem7* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	internal unsafe static int KeyedItem8_Matches(CSymMan.KeyedItem8* o, void* p)
	{
		return ((nint)p == *(int*)((IntPtr)o + 8)) ? 1 : 0;
	}

	/// <summary>
	/// Stores or loads nCount 4-byte ints through an MFC CArchive. A nonzero count with a null
	/// array throws an invalid-argument exception before the archive is touched. A count of zero
	/// transfers nothing on either path.
	/// </summary>
	internal unsafe static void SerializeElements_Int(CArchive* ar, int* pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		// Bit 0 of the mode word at offset 24 set means the archive is loading, so the lower
		// branch reads. When the bit is clear, the data is written.
		if ((*(int*)((IntPtr)ar + 24) & 1) == 0)
		{
			uint numElements = (uint)nCount;
			int* pData = pElements;
			if ((uint)nCount > 0)
			{
				while (true)
				{
					// Each chunk holds at most 536870911 elements, so its byte size (count * 4 =
					// 2147483644) stays within a 32-bit length. Example: with nCount = 600000000,
					// the first pass writes 536870911 elements and the second writes the remaining
					// 63129089.
					int num = ((numElements >= 536870911) ? 536870911 : ((int)numElements));
					uint num2 = (uint)num;
					ArchiveWrite(ar, pData, num2 * 4);
					numElements -= num2;
					// The pointer moves by elements, not by bytes, so each chunk starts right
					// after the previous one.
					pData += num2;
					if (numElements <= 0)
					{
						break;
					}
				}
			}
			return;
		}
		uint numElements2 = (uint)nCount;
		int* pData2 = pElements;
		if ((uint)nCount > 0)
		{
			while (true)
			{
				int num3 = ((numElements2 >= 536870911) ? 536870911 : ((int)numElements2));
				uint num4 = (uint)num3;
				uint num5 = num4 * 4;
				// A short read stops the loop and falls through to the archive exception below.
				// Only full chunks advance the destination pointer.
				if (ArchiveRead(ar, pData2, num5) != num5)
				{
					break;
				}
				numElements2 -= num4;
				pData2 += num4;
				if (numElements2 <= 0)
				{
					return;
				}
			}
			// This point is reached only when a read returned fewer bytes than requested. A
			// complete load returns from inside the loop.
			AfxThrowArchiveException(3, 0);
		}
	}

	/// <summary>
	/// Returns a node to the free chain. The node's first word (its link) is set to the old
	/// free-list head at offset 16, and the node becomes the new head. The count at offset 12 then
	/// drops by one. When the count reaches zero, the whole list is reset through
	/// _Deallocate_unlock_1, which also discards the free chain just extended.
	/// </summary>
	internal unsafe static void _Free_node_1(CListB* o, CListB.CNode* pNode)
	{
		*(int*)pNode = *(int*)((IntPtr)o + 16);
		*(int*)((IntPtr)o + 16) = (int)pNode;
		*(int*)((IntPtr)o + 12) = *(int*)((IntPtr)o + 12) - 1;
		if (*(int*)((IntPtr)o + 12) == 0)
		{
			_Deallocate_unlock_1(o);
		}
	}

	/// <summary>
	/// Same chunked store/load as SerializeElements_Int, applied to an array of tagFUPLATYPES
	/// pointers. Each element is moved as its raw 4-byte pointer value, not as the data it points
	/// to.
	/// </summary>
	internal unsafe static void SerializeElements_FuplaTypes(CArchive* ar, tagFUPLATYPES** pElements, int nCount)
	{
		if (nCount != 0 && pElements == null)
		{
			AfxThrowInvalidArgException();
		}
		if ((*(int*)((IntPtr)ar + 24) & 1) == 0)
		{
			uint numElements = (uint)nCount;
			tagFUPLATYPES** pData = pElements;
			if ((uint)nCount > 0)
			{
				while (true)
				{
					int num = ((numElements >= 536870911) ? 536870911 : ((int)numElements));
					uint num2 = (uint)num;
					ArchiveWrite(ar, pData, num2 * 4);
					numElements -= num2;
					pData += num2;
					if (numElements <= 0)
					{
						break;
					}
				}
			}
			return;
		}
		uint numElements2 = (uint)nCount;
		tagFUPLATYPES** pData2 = pElements;
		if ((uint)nCount > 0)
		{
			while (true)
			{
				int num3 = ((numElements2 >= 536870911) ? 536870911 : ((int)numElements2));
				uint num4 = (uint)num3;
				uint num5 = num4 * 4;
				if (ArchiveRead(ar, pData2, num5) != num5)
				{
					break;
				}
				numElements2 -= num4;
				pData2 += num4;
				if (numElements2 <= 0)
				{
					return;
				}
			}
			AfxThrowArchiveException(3, 0);
		}
	}

	/// <summary>
	/// Same teardown as _Deallocate_unlock, for CListC.
	/// </summary>
	internal unsafe static void _Deallocate_unlock_2(CListC* o)
	{
		CListC.CNode* pNode = (CListC.CNode*)*(int*)((IntPtr)o + 4);
		if (pNode != null)
		{
			do
			{
				pNode = (CListC.CNode*)*(int*)pNode;
			}
			while (pNode != null);
		}
		*(int*)((IntPtr)o + 12) = 0;
		*(int*)((IntPtr)o + 16) = 0;
		*(int*)((IntPtr)o + 8) = 0;
		*(int*)((IntPtr)o + 4) = 0;
		unalloc_proxy(*(int*)((IntPtr)o + 20));
		*(int*)((IntPtr)o + 20) = 0;
	}

	/// <summary>
	/// Both pointers must be non-null, or an invalid-argument exception is thrown. Returns 1 when
	/// the two pointed-to ints are equal and 0 otherwise.
	/// </summary>
	internal unsafe static int _Equal_1(int* pElement1, int* pElement2)
	{
		if (pElement1 == null || pElement2 == null)
		{
			AfxThrowInvalidArgException();
		}
		return (*pElement1 == *pElement2) ? 1 : 0;
	}

	/// <summary>
	/// Registers the named window message and stores its id in uWndFindMsgId.
	/// RegisterWindowMessageW returns the same id for the same name in every process of the
	/// session, and 0 if it fails.
	/// </summary>
	internal unsafe static void _Register_msg()
	{
		uWndFindMsgId = RegisterWindowMessageW(_Msg_name_3);
	}

	/// <summary>
	/// Builds a managed SearchClass from the native search and replace strings and the two int
	/// flags (nonzero means true). The result is placed into the GCHandle slot at offset 4. That
	/// slot must already hold a handle from SearchClassRoot_Init, because Assign only replaces the
	/// handle's target.
	/// </summary>
	internal unsafe static void CRegSearch_Init(CRegSearch* o, char* p_sSearch, char* p_sReplace, int p_bIgnoreCase, int p_bWholeWord)
	{
		string search = new string(p_sSearch);
		string replace = new string(p_sReplace);
		bool wholeWord = p_bWholeWord != 0;
		bool ignoreCase = p_bIgnoreCase != 0;
		SearchClassRoot_Assign((SearchClassRoot*)((IntPtr)o + 4), new ElveRo.PG5.SymbolDB.SearchClass(search, replace, ignoreCase, wholeWord));
	}

	/// <summary>
	/// Creates the managed SymbolDataBase in the root at offset 12, initializes it with bLocal, and
	/// turns off AddToModule. It then hooks the database events to the proxy kept in the delegate
	/// factory at offset 16. The root must be initialized before this call.
	/// </summary>
	internal unsafe static void CSymbolDB_Init(CSymbolDB* o, [MarshalAs(UnmanagedType.U1)] bool bLocal)
	{
		SymbolDataBaseRoot* root = (SymbolDataBaseRoot*)((IntPtr)o + 12);
		SymbolDataBaseRoot_Assign(root, new ElveRo.PG5.SymbolDB.SymbolDataBase());
		SymbolDataBaseRoot_Deref(root).Init(bLocal);
		SymbolDataBaseRoot_Deref(root).AddToModule = false;
		msclr.delegate_map.@internal.DelegateProxyFactory* factory = (msclr.delegate_map.@internal.DelegateProxyFactory*)((IntPtr)o + 16);
		// Every subscription goes through CSymbolDB_GetDelegateProxy, which creates the proxy only
		// on the first call, so all seven events share one proxy bound to this CSymbolDB.
		// SymbolChangedEvent and UpdateSymbolEvent both go to OnSymbolChanged.
		SymbolDataBaseRoot_Deref(root).SymbolChangedEvent += new ElveRo.PG5.SymbolDB.SymbolChangedDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnSymbolChanged);
		SymbolDataBaseRoot_Deref(root).UpdateSymbolEvent += new ElveRo.PG5.SymbolDB.SymbolChangedDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnSymbolChanged);
		SymbolDataBaseRoot_Deref(root).ShowErrorMsgEvent += new ElveRo.PG5.SymbolManager.ShowErrorMsgDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnErrorReceived);
		SymbolDataBaseRoot_Deref(root).ShowStatusMsgEvent += new ElveRo.PG5.SymbolManager.ShowStatusMsgDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnStatusMsgReceived);
		SymbolDataBaseRoot_Deref(root).DeleteErrorMsgEvent += new ElveRo.PG5.SymbolManager.DeleteErrorMsgDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnErrorDeleted);
		SymbolDataBaseRoot_Deref(root).ModifiedEvent += new ElveRo.PG5.SymbolDB.ModifiedDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnDataBaseChanged);
		SymbolDataBaseRoot_Deref(root).SymbolReferenceEvent += new ElveRo.PG5.SymbolDB.SymbolChangedDelegate(CSymbolDB_GetDelegateProxy(factory, o).OnShowReference);
	}

	/// <summary>
	/// Creates and configures the symbol database for a CSymMan. Every other CSymMan_ wrapper
	/// depends on the pointer this method stores at offset 20.
	/// </summary>
	internal unsafe static void CSymMan_Create(CSymMan* o, char* pParser, char* pFormatter)
	{
		CSymbolDB* pSymbolDB;
		// Allocates 24 bytes for the CSymbolDB and constructs it with this CSymMan as owner. If
		// the constructor throws, the finally block hands the raw memory to the unwind delete so
		// it is not leaked.
		CSymbolDB* pMemory = (CSymbolDB*)OperatorNew(24u);
		bool constructed = false;
		try
		{
			if (pMemory != null)
			{
				pSymbolDB = CSymbolDB_Construct(pMemory, (CObject*)o);
			}
			else
			{
				pSymbolDB = null;
			}
			constructed = true;
		}
		finally
		{
			if (!constructed)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&OperatorDelete), (void*)pMemory);
			}
		}
		*(int*)((IntPtr)o + 20) = (int)pSymbolDB;
		// Init is always called with true here, so the database is set up in local mode.
		CSymbolDB_Init(pSymbolDB, true);
		// A null parser or formatter argument keeps the string already stored at offset 8 or 12.
		// Both stored values are applied to the database either way.
		if (pParser != null)
		{
			CString_Assign((ATL.CStringW*)((IntPtr)o + 8), pParser);
		}
		if (pFormatter != null)
		{
			CString_Assign((ATL.CStringW*)((IntPtr)o + 12), pFormatter);
		}
		CSymMan_ApplyParser(o);
		CSymMan_ApplyFormatter(o);
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetDefaultValue("");
		// CSymMan_CompleteCreate runs last, after the parser, formatter and default value are in
		// place.
		CSymMan_CompleteCreate(o);
	}

	internal unsafe static void CSymMan_SetCreateTag(CSymMan* o, int p_bState)
	{
		bool state = p_bState != 0;
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetCreateTag(state);
	}

	/// <summary>
	/// Applies the parser text stored in the CString at offset 8 and returns the database's result
	/// unchanged. CSymMan_Create calls it, and so does CSymMan_SetParser to restore the stored
	/// parser.
	/// </summary>
	internal unsafe static int CSymMan_ApplyParser(CSymMan* o)
	{
		string parser = new string(CString_GetString((ATL.CSimpleStringW*)((IntPtr)o + 8)));
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetSymbolParser(parser);
	}

	/// <summary>
	/// Applies the stored formatter at offset 12. The database's bool result is returned as 1 for
	/// true and 0 for false.
	/// </summary>
	internal unsafe static int CSymMan_ApplyFormatter(CSymMan* o)
	{
		string formatter = new string(CString_GetString((ATL.CSimpleStringW*)((IntPtr)o + 12)));
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetSymbolToStringFormat(formatter) ? 1 : 0;
	}

	internal unsafe static void CSymMan_EnableSyntaxCheck(CSymMan* o, int p_bEnable)
	{
		bool enable = p_bEnable != 0;
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).EnableSyntaxCheck(enable);
	}

	/// <summary>
	/// Tries the new parser. A negative result reapplies the stored parser from offset 8 so the
	/// database returns to its previous parser. The new text is not written into offset 8 here.
	/// </summary>
	internal unsafe static int CSymMan_SetParser(CSymMan* o, char* pParser)
	{
		string parser = new string(pParser);
		int result = SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetSymbolParser(parser);
		if (result < 0)
		{
			CSymMan_ApplyParser(o);
		}
		return result;
	}

	internal unsafe static int CSymMan_SetFormatter(CSymMan* o, char* pFormatter)
	{
		string formatter = new string(pFormatter);
		int result = SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetSymbolToStringFormat(formatter) ? 1 : 0;
		if (result < 0)
		{
			CSymMan_ApplyFormatter(o);
		}
		return result;
	}

	internal unsafe static int CSymMan_Update(CSymMan* o, char* pCondition, char* pSet)
	{
		string condition = new string(pCondition);
		string set = new string(pSet);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).Update(condition, set);
	}

	/// <summary>
	/// The 32-bit ids are widened to long, because the database's UpdateID takes 64-bit values.
	/// </summary>
	internal unsafe static int CSymMan_UpdateId(CSymMan* o, int pOld, int pNew)
	{
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).UpdateID((long)pOld, (long)pNew);
	}

	/// <summary>
	/// Adds the tag, using its text as both of the first two arguments, and then links symbol hSym
	/// to the returned tag id. A negative tag id returns 0 without linking anything.
	/// </summary>
	internal unsafe static int CSymMan_AddTag(CSymMan* o, int hSym, char* sTag)
	{
		string tag = new string(sTag);
		int tagId = SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddTag(tag, tag, false);
		if (tagId < 0)
		{
			return 0;
		}
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddSymbolToTagGroup(hSym, tagId) ? 1 : 0;
	}

	internal unsafe static int CSymMan_RemoveTags(CSymMan* o, int hSym)
	{
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).RemoveSymbolTags(hSym) ? 1 : 0;
	}

	internal unsafe static int CSymMan_Delete(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).Delete(condition);
	}

	internal unsafe static int CSymMan_DeleteWithGroup(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteSymbolWithGroup(condition);
	}

	internal unsafe static int CSymMan_DeleteEmptyGroup(CSymMan* o, char* pName)
	{
		string name = new string(pName);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteEmptyGroup(name) ? 1 : 0;
	}

	internal unsafe static int CSymMan_DeleteGroupItem(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteGroupItem(condition);
	}

	internal unsafe static int CSymMan_GetSymbolCount(CSymMan* o)
	{
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).GetSymbolCount();
	}

	internal unsafe static int CSymMan_GetReferenceCount(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).GetReferenceCount(condition);
	}

	/// <summary>
	/// Nonzero p_bAll selects DeleteAllUnreferencedSymbols. Zero selects DeleteUnreferencedSymbols.
	/// Either call's count is returned as is.
	/// </summary>
	internal unsafe static int CSymMan_DeleteUnreferenced(CSymMan* o, int p_bAll)
	{
		if (p_bAll != 0)
		{
			return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteAllUnreferencedSymbols();
		}
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteUnreferencedSymbols();
	}

	internal unsafe static int CSymMan_UpdateReference(CSymMan* o, char* pCondition, char* pSort)
	{
		string condition = new string(pCondition);
		string sort = new string(pSort);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).UpdateReference(condition, sort);
	}

	internal unsafe static int CSymMan_DeleteReference(CSymMan* o, char* pCondition, int bFirst)
	{
		string condition = new string(pCondition);
		bool first = bFirst != 0;
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteReference(condition, first);
	}

	internal unsafe static void CSymMan_AddSymbolError(CSymMan* o, int p_hSym, char* p_sColumn, char* p_Msg, int p_id)
	{
		string column = new string(p_sColumn);
		string message = new string(p_Msg);
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddSymbolError(p_hSym, column, message, p_id);
	}

	internal unsafe static int CSymMan_AddDbItem(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddDBItem(condition);
	}

	internal unsafe static int CSymMan_DeleteDbItem(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).DeleteDBItem(condition);
	}

	internal unsafe static int CSymMan_AddUserType(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddUserType(condition);
	}

	internal unsafe static int CSymMan_AddTemplateElement(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddTemplateElement(condition);
	}

	internal unsafe static int CSymMan_AddBlockParameter(CSymMan* o, char* pCondition)
	{
		string condition = new string(pCondition);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).AddBlockParameter(condition);
	}

	internal unsafe static int CSymMan_IsModified(CSymMan* o)
	{
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).IsModified() ? 1 : 0;
	}

	internal unsafe static int CSymMan_SetModified(CSymMan* o, int bState)
	{
		bool state = bState != 0;
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetModified(state) ? 1 : 0;
	}

	internal unsafe static int CSymMan_SetReadOnly(CSymMan* o, int bState)
	{
		bool state = bState != 0;
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetReadOnly(state) ? 1 : 0;
	}

	internal unsafe static void CSymMan_SetOnline(CSymMan* o, int bState, uint p_PCDCONN)
	{
		bool state = bState != 0;
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetOnline(state, p_PCDCONN);
	}

	/// <summary>
	/// This is the only wrapper here that checks before dereferencing. It acts only when the
	/// database pointer at offset 20 is nonzero and the root's target is non-null. Modified is
	/// cleared before SetInitialized is called.
	/// </summary>
	internal unsafe static void CSymMan_SetInitialized(CSymMan* o)
	{
		uint pSymbolDB = (uint)(*(int*)((IntPtr)o + 20));
		if (pSymbolDB != 0u && (object)SymbolDataBaseRoot_Get((SymbolDataBaseRoot*)(pSymbolDB + 12u)) != null)
		{
			SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetModified(false);
			SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetInitialized();
		}
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CSymMan_OpenModule(CSymMan* o, char* pModule)
	{
		// A full garbage collection is forced before the module path is converted and opened.
		GC.Collect();
		string module = new string(pModule);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).OpenModule(module);
	}

	/// <summary>
	/// Returns 1 whenever both the view and the database pointer exist. The data set is handed over
	/// only when the view is a CSymbolView, so a view of another class also gets 1 but nothing
	/// changes.
	/// </summary>
	internal unsafe static int CSymMan_SetViewDataSet(CSymMan* o, CView* pView)
	{
		int result = 0;
		if (pView != null && *(int*)((IntPtr)o + 20) != 0)
		{
			if (CObject_IsKindOf((CObject*)pView, CSymbolView_GetThisClass()) != 0)
			{
				CSymbolView_GetControl((CSymbolView*)pView).SetDataSet(SymbolDataBaseRoot_Get((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)));
			}
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Same rule as CSymMan_SetViewDataSet: 1 for any non-null view while a database exists. Only a
	/// CSymbolView's control receives the database as an event handler.
	/// </summary>
	internal unsafe static int CSymMan_AddViewHandler(CSymMan* o, CView* pView)
	{
		int result = 0;
		if (pView != null && *(int*)((IntPtr)o + 20) != 0)
		{
			if (CObject_IsKindOf((CObject*)pView, CSymbolView_GetThisClass()) != 0)
			{
				CSymbolView_GetControl((CSymbolView*)pView).AddHandler((object)SymbolDataBaseRoot_Get((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)));
			}
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Undoes CSymMan_AddViewHandler under the same rules. The same database object from the root
	/// is removed from the CSymbolView control.
	/// </summary>
	internal unsafe static int CSymMan_RemoveViewHandler(CSymMan* o, CView* pView)
	{
		int result = 0;
		if (pView != null && *(int*)((IntPtr)o + 20) != 0)
		{
			if (CObject_IsKindOf((CObject*)pView, CSymbolView_GetThisClass()) != 0)
			{
				CSymbolView_GetControl((CSymbolView*)pView).RemoveHandler((object)SymbolDataBaseRoot_Get((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)));
			}
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Links this manager to the data set of the global manager p_pSymMan and marks this database
	/// as auto-updated. A null p_pSymMan returns 0 and changes nothing. The optional view is
	/// registered as a handler of this manager's database, not the global one.
	/// </summary>
	internal unsafe static int CSymMan_SetGlobal(CSymMan* o, CSymMan* p_pSymMan, CView* pView)
	{
		int result = 0;
		if (p_pSymMan != null)
		{
			if (pView != null)
			{
				CSymMan_AddViewHandler(o, pView);
			}
			SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetGlobalDataSet(SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)p_pSymMan + 20) + 12)).GetDataSet());
			SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetAutoUpdated(true);
			result = 1;
		}
		return result;
	}

	internal unsafe static void CSymMan_SelectSymbolError(CSymMan* o, int p_ErrorID)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SelectSymbolError(p_ErrorID);
	}

	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool CSymMan_HasFatalError(CSymMan* o, int p_ID)
	{
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SymbolHasFatalError(p_ID);
	}

	internal unsafe static void CSymMan_UpdateSymbolAddress(CSymMan* o)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).UpdateSymbolAddress();
	}

	internal unsafe static void CSymMan_ShowSymbolErrors(CSymMan* o)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).ShowSymbolErrors();
	}

	internal unsafe static int CSymMan_SaveChangeList(CSymMan* o, char* p_sFile)
	{
		string file = new string(p_sFile);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SaveChangeList(file, false);
	}

	internal unsafe static int CSymMan_UpdateSymbols(CSymMan* o, char* p_sFile)
	{
		string file = new string(p_sFile);
		return SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).UpdateSymbols(file, true) ? 1 : 0;
	}

	internal unsafe static void CSymMan_SetTemplateDb(CSymMan* o)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).TemplateDB = true;
	}

	/// <summary>
	/// Runs the save-time symbol check, then returns 1 if the database reports errors and 0 if it
	/// reports none.
	/// </summary>
	internal unsafe static int CSymMan_CheckSymbols(CSymMan* o)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).CheckSymbolsBySave();
		int result;
		if (!SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).HasErrors())
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Clearing the undo/redo list is followed by clearing the modified flag, so the database no
	/// longer reports changes.
	/// </summary>
	internal unsafe static void CSymMan_ClearUndoRedo(CSymMan* o)
	{
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).ClearUndoRedoList();
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).SetModified(false);
	}

	internal unsafe static void CSymMan_EnableUpdate(CSymMan* o, int bEnable)
	{
		bool enable = bEnable != 0;
		SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).EnableUpdate(enable);
	}

	/// <summary>
	/// Looks up the group of symbol symid, then appends each unused symbol of that group that is
	/// not already in unusedsyms. A null output list returns 0. A null result from the database
	/// leaves the list unchanged but still returns 1. Example: if the list holds {3} and the
	/// group's unused ids are {3, 5}, only 5 is appended.
	/// </summary>
	internal unsafe static int CSymMan_GetUnusedSymbols(CSymMan* o, int symid, CIntList* unusedsyms)
	{
		if (unusedsyms == null)
		{
			return 0;
		}
		List<int> unused = SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).GetUnusedSymbolsInGroup(SymbolDataBaseRoot_Deref((SymbolDataBaseRoot*)(*(int*)((IntPtr)o + 20) + 12)).GetGroupOfSymbol(symid));
		if (unused != null)
		{
			foreach (int id in unused)
			{
				// IntList_Find with a null start position searches from the head. This keeps
				// existing entries from being duplicated when the method is called for several
				// symbols.
				if (IntList_Find(unusedsyms, id, null) == null)
				{
					IntList_AddTail(unusedsyms, id);
				}
			}
		}
		return 1;
	}

	/// <summary>
	/// The value at offset 4 points to a native object whose SearchClassRoot sits at its own offset
	/// 4. When that value is zero, the method returns 0 without searching. Otherwise it returns 1
	/// if the search pattern matches the text and 0 if not.
	/// </summary>
	internal unsafe static int CSearchReg_CheckString(CSearchReg* o, char* p_sString)
	{
		if (*(int*)((IntPtr)o + 4) == 0)
		{
			return 0;
		}
		string text = new string(p_sString);
		int result;
		if (!SearchClassRoot_Get((SearchClassRoot*)(*(int*)((IntPtr)o + 4) + 4)).CheckStr(text))
		{
			result = 0;
		}
		else
		{
			result = 1;
		}
		return result;
	}

	/// <summary>
	/// Each *Root helper set below treats its root as a 4-byte slot that holds a GCHandle. Init
	/// allocates a normal handle with a null target and stores it. Assign and Get replace or read
	/// the target without allocating. Free releases the handle and zeroes the slot. The expected
	/// order is Init, then any number of Assign/Get calls, then Free once.
	/// </summary>
	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static SearchClassRoot* SearchClassRoot_Init(SearchClassRoot* o)
	{
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)o = (int)value.ToPointer();
		return o;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SearchClassRoot_Free(SearchClassRoot* o)
	{
		// The 32-bit slot value is turned back into the GCHandle that Init allocated. Freeing it
		// makes the target collectable, and zeroing the slot marks the root as empty.
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)o = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static SearchClassRoot* SearchClassRoot_Assign(SearchClassRoot* o, ElveRo.PG5.SymbolDB.SearchClass t)
	{
		// Replacing the target keeps the same handle, so the value stored in the slot stays the
		// same across assignments.
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return o;
	}

	[SecuritySafeCritical]
	internal unsafe static ElveRo.PG5.SymbolDB.SearchClass SearchClassRoot_Get(SearchClassRoot* o)
	{
		// Casts the handle's target to SearchClass. Get returns null if nothing has been assigned
		// since Init.
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (ElveRo.PG5.SymbolDB.SearchClass)gCHandle.Target;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static PcdImporterRoot* PcdImporterRoot_Init(PcdImporterRoot* o)
	{
		// Same slot layout and lifetime as SearchClassRoot, holding a PcdImporter.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)o = (int)value.ToPointer();
		return o;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void PcdImporterRoot_Free(PcdImporterRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)o = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static PcdImporterRoot* PcdImporterRoot_Assign(PcdImporterRoot* o, ElveRo.PG5.Importer.PcdImporter t)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return o;
	}

	[SecuritySafeCritical]
	internal unsafe static ElveRo.PG5.Importer.PcdImporter PcdImporterRoot_Get(PcdImporterRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (ElveRo.PG5.Importer.PcdImporter)gCHandle.Target;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static GlobalSymHandlerRoot* GlobalSymHandlerRoot_Init(GlobalSymHandlerRoot* o)
	{
		// Same slot layout and lifetime as SearchClassRoot, holding a GlobalSymHandler.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)o = (int)value.ToPointer();
		return o;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void GlobalSymHandlerRoot_Free(GlobalSymHandlerRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)o = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static GlobalSymHandlerRoot* GlobalSymHandlerRoot_Assign(GlobalSymHandlerRoot* o, ElveRo.PG5.SymbolManager.GlobalSymHandler t)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return o;
	}

	[SecuritySafeCritical]
	internal unsafe static ElveRo.PG5.SymbolManager.GlobalSymHandler GlobalSymHandlerRoot_Get(GlobalSymHandlerRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (ElveRo.PG5.SymbolManager.GlobalSymHandler)gCHandle.Target;
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static SymbolDataBaseRoot* SymbolDataBaseRoot_Init(SymbolDataBaseRoot* o)
	{
		// Root for the SymbolDataBase. CSymbolDB keeps this root at its offset 12, and the
		// CSymMan_ wrappers reach it through the pointer at CSymMan offset 20.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)o = (int)value.ToPointer();
		return o;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void SymbolDataBaseRoot_Free(SymbolDataBaseRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)o = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static SymbolDataBaseRoot* SymbolDataBaseRoot_Assign(SymbolDataBaseRoot* o, ElveRo.PG5.SymbolDB.SymbolDataBase t)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return o;
	}

	[SecuritySafeCritical]
	internal unsafe static ElveRo.PG5.SymbolDB.SymbolDataBase SymbolDataBaseRoot_Get(SymbolDataBaseRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (ElveRo.PG5.SymbolDB.SymbolDataBase)gCHandle.Target;
	}

	/// <summary>
	/// Deref reads the same handle target as SymbolDataBaseRoot_Get. Callers use it to invoke
	/// members on the database object directly.
	/// </summary>
	[SecuritySafeCritical]
	internal unsafe static ElveRo.PG5.SymbolDB.SymbolDataBase SymbolDataBaseRoot_Deref(SymbolDataBaseRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (ElveRo.PG5.SymbolDB.SymbolDataBase)gCHandle.Target;
	}

	/// <summary>
	/// Returns the one proxy stored in the factory's root at offset 4. The proxy is created, bound
	/// to pNativeTarget, only when the root's target is still null. Later calls return the existing
	/// proxy even if they pass a different pNativeTarget.
	/// </summary>
	internal unsafe static CSymbolDB.delegate_proxy_type CSymbolDB_GetDelegateProxy(msclr.delegate_map.@internal.DelegateProxyFactory* o, CSymbolDB* pNativeTarget)
	{
		DelegateProxyRoot* ptr = (DelegateProxyRoot*)((IntPtr)o + 4);
		if (DelegateProxyRoot_Get(ptr) == null)
		{
			DelegateProxyRoot_Assign(ptr, new CSymbolDB.delegate_proxy_type(pNativeTarget));
		}
		return DelegateProxyRoot_Get(ptr);
	}

	[SecuritySafeCritical]
	[DebuggerStepThrough]
	internal unsafe static DelegateProxyRoot* DelegateProxyRoot_Init(DelegateProxyRoot* o)
	{
		// Root for the delegate proxy. It must be initialized before CSymbolDB_GetDelegateProxy
		// reads it.
		IntPtr value = (IntPtr)GCHandle.Alloc(null);
		*(int*)o = (int)value.ToPointer();
		return o;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static void DelegateProxyRoot_Free(DelegateProxyRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Free();
		*(int*)o = 0;
	}

	[SecurityCritical]
	[DebuggerStepThrough]
	internal unsafe static DelegateProxyRoot* DelegateProxyRoot_Assign(DelegateProxyRoot* o, CSymbolDB.delegate_proxy_type t)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		gCHandle.Target = t;
		return o;
	}

	[SecuritySafeCritical]
	internal unsafe static CSymbolDB.delegate_proxy_type DelegateProxyRoot_Get(DelegateProxyRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (CSymbolDB.delegate_proxy_type)gCHandle.Target;
	}

	[SecuritySafeCritical]
	internal unsafe static CSymbolDB.delegate_proxy_type DelegateProxyRoot_Deref(DelegateProxyRoot* o)
	{
		IntPtr value = new IntPtr(*(int*)o);
		GCHandle gCHandle = (GCHandle)value;
		return (CSymbolDB.delegate_proxy_type)gCHandle.Target;
	}

	/// <summary>
	/// Same null-checked int comparison as _Equal_1.
	/// </summary>
	internal unsafe static int _Equal_2(int* pElement1, int* pElement2)
	{
		if (pElement1 == null || pElement2 == null)
		{
			AfxThrowInvalidArgException();
		}
		return (*pElement1 == *pElement2) ? 1 : 0;
	}

	/// <summary>
	/// Registers the second message name and stores its id in uWndFindMsgId2.
	/// </summary>
	internal unsafe static void _Register_msg2()
	{
		uWndFindMsgId2 = RegisterWindowMessageW(_Msg_name_5);
	}

	/// <summary>
	/// Factory for CUpdateView. It allocates 260 bytes and runs the constructor, returning null if
	/// the allocation returned null. If the constructor throws, the memory is released through the
	/// unwind delete. The new view is returned as a CObject pointer.
	/// </summary>
	internal unsafe static CObject* CUpdateView_CreateObject()
	{
		CUpdateView* ptr = (CUpdateView*)OperatorNew(260u);
		bool flag = false;
		CUpdateView* result;
		try
		{
			if (ptr != null)
			{
				result = CUpdateView_Construct(ptr);
			}
			else
			{
				result = null;
			}
			flag = true;
		}
		finally
		{
			if (!flag)
			{
				___CxxCallUnwindDelDtor((delegate*<void*, void>)(&OperatorDelete), (void*)ptr);
			}
		}
		return (CObject*)result;
	}
}
