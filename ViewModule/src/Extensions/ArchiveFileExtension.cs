/*
 * Builds a folder tree of ArchiveItem nodes from the text lines of an archive listing and stores
 * its top level in the archive. Lines after the "----------" separator are split into one block
 * per "Path = " line, and each block's fields are read into locals. Every folder on the entry's
 * path is found or created, starting from an unexposed virtual root, and the entry's sizes and
 * latest times are added to each of those folders. File entries also become leaf nodes and are
 * appended to the archive's flat file list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ViewModule.Models;
using ViewModule.Structures;

namespace ViewModule.Extensions
{
	public static class ArchiveFileExtension
	{
		public static void LoadItems(this ArchiveFile archive, List<string> lines)
		{
			// A null or empty list returns at once and leaves the archive's existing items as they
			// are.
			if (lines?.Any()!=true) return;

			var startLineIndex = lines.IndexOf("----------") + 1;
			List<int> startLineIndices = new List<int>();
			for (int i = startLineIndex; i < lines?.Count; i++)
			{
				if (lines[i].StartsWith("Path = "))
				{
					startLineIndices.Add(i);
				}
			}
			ArchiveItem virtualRootItem = new ArchiveItem() { IsFolder = true, Path = string.Empty };
			for (int i = 0; i < startLineIndices.Count; i++)
			{
				string path = null;
				bool isFolder = false;
				long size = 0;
				long packedSize = 0;
				bool isEncryped = false;
				string modifiedTime=null;
				string createdTime=null;
				string lastAccessTime=null;
				// A block runs from its own "Path = " line up to the next block's first line, or
				// to the end of the list for the last block.
				int nextIndex = i < startLineIndices.Count - 1 ? startLineIndices[i + 1] : lines.Count;
				for (int j = startLineIndices[i]; j < nextIndex; j++)
				{
					var line = lines[j];
					if (line.StartsWith("Path = "))
					{
						// Leading backslashes are trimmed so that Split does not yield an empty
						// first segment.
						path = line.Substring(7).TrimStart('\\');
					}
					else if (line == "Folder = +")
					{
						isFolder = true;
					}
					else if (line.StartsWith("Size = "))
					{
						// If parsing fails, TryParse sets size to 0.
						long.TryParse(line.Substring(7), out size);
					}
					else if (line.StartsWith("Packed Size = "))
					{
						long.TryParse(line.Substring(14), out packedSize);
					}
					else if (line == "Attributes = D")
					{
						isFolder = true;
					}
					else if (line == "Encrypted = +")
					{
						isEncryped = true;
					}
					else if (line.StartsWith("Modified = ")&& DateTime.TryParse(line.Substring(11), out var dt))
					{
						// In this zero-padded format, string order matches time order, which the
						// Max calls on the folder times depend on.
						modifiedTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
					}
					else if (line.StartsWith("Created = ") && DateTime.TryParse(line.Substring(10), out dt))
					{
						createdTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
					}
					else if (line.StartsWith("Accessed = ") && DateTime.TryParse(line.Substring(11), out dt))
					{
						lastAccessTime = dt.ToString("yyyy-MM-dd HH:mm:ss");
					}
				}
				var parentItem = virtualRootItem;
				var subPaths = path.Split('\\');
				// A file's last segment is its own name, so "a\b\c.txt" walks only folders a and
				// b; a folder entry walks all of its segments, which creates that folder too.
				int foldersCount = subPaths.Length ;
				if (!isFolder) foldersCount--;
				for (int j = 0; j < foldersCount; j++)
				{
					// Matching is case-insensitive and only against folders, so entries sharing a
					// prefix reuse the same folder node.
					var archiveItem = parentItem.SubArchiveItems.FirstOrDefault(item => item.IsFolder && string.Equals(item.Name, subPaths[j], StringComparison.OrdinalIgnoreCase));
					if (archiveItem == null)
					{
						archiveItem = new ArchiveItem() { IsFolder = true, Path = Path.Combine(parentItem.Path, subPaths[j]), IsRootDirectory= parentItem == virtualRootItem, ParentDirItem = parentItem };

						int insertIndex = parentItem.SubArchiveItems.ToList().FindLastIndex(item => item.IsFolder || item.IsBackItem) + 1;//在该目录下最后一个文件夹的后面插入，可以保证根文件夹之间相对有序插入，而文件则在每次插入时放于末端
						parentItem.SubArchiveItems.Insert(insertIndex, archiveItem);
						ArchiveItem backItem = new ArchiveItem() { Path = Languages.Language.Instance.GetResourceValue("ParentDirectory"), IsBackItem = true, IsFolder = true, ParentDirItem = archiveItem };//添加父文件夹项目
						archiveItem.SubArchiveItems.Insert(0, backItem);
					}
					// Every folder on the path, including a folder entry itself, adds this entry's
					// sizes.
					archiveItem.Size += size;
					archiveItem.PackedSize += packedSize;
					// Enumerable.Max over strings skips nulls, so a missing time keeps the
					// folder's current value.
					archiveItem.ModifiedTime = new string[] { archiveItem.ModifiedTime, modifiedTime }.Max();
					archiveItem.CreatedTime = new string[] { archiveItem.CreatedTime, createdTime }.Max();
					archiveItem.AccessedTime = new string[] { archiveItem.AccessedTime, lastAccessTime }.Max();
					parentItem = archiveItem;
				}
				// Folder entries have no leaf node; their tree node was created or updated in the
				// walk above.
				if (isFolder)
				{
					continue;
				}
				var subItem = new ArchiveItem() { Path = path, IsFolder = false, Size = size, PackedSize = packedSize, Encrypted = isEncryped, ModifiedTime = modifiedTime, CreatedTime = createdTime, AccessedTime = lastAccessTime, ParentDirItem = parentItem };
				parentItem.SubArchiveItems.Add(subItem);
				archive.AllFileItems?.Add(subItem);
			}

			// The virtual root is not kept: only its children become the archive's top level.
			archive?.ArchiveItems?.Clear();
			archive?.ArchiveItems?.AddRange(virtualRootItem.SubArchiveItems);
			
		}
	}
}
