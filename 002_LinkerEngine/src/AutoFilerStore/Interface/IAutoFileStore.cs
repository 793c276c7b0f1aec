/*
 * Storage contract for auto-filers, keyed by a string filer ID. Entries can be listed, fetched,
 * added by entry or by name, updated and removed. The filer itself is loaded and saved separately
 * under the same ID.
 */
using Linker.Engine.AutoFile;
using Linker.Storage.Contract.Interface.Common;
using Linker.Storage.Contract.Model;
using System;
using System.Collections.Generic;

namespace Linker.Engine.AutoFilerStore.Interface
{
	public interface IAutoFileStore
	{
		IEnumerable<AutoFilerEntry> FetchAutoFilerEntrys();
		AutoFilerEntry FetchAutoFilerEntry(string filerID);
		void AddAutoFilerEntry(AutoFilerEntry autoFilerEntry);
		AutoFilerEntry AddAutoFilerName(string name);
		void UpdateAutoFilerEntry(AutoFilerEntry autoFilerEntry);
		Boolean RemoveAutoFilerEntry(string filerID);
		AutoFiler LoadAutoFiler(string filerID);
		void SaveAutoFiler(string filerID, AutoFiler autoFiler);
	}
}
