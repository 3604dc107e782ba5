/*
 * Holds the state of one archive as it is listed and opened: its path, password, encryption flags,
 * code page, item collections, and flags that record which loading steps are done.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ViewModule.Models;

namespace ViewModule.Structures
{
    public class ArchiveFile
    {
        public string FilePath { get; set; }

        public string Password { get; set; }

        public bool Encrypted { get; set; }

        public string CodePage { get; set; }

        public bool EncryptedName { get; set; }

        /// <summary>
        /// The collection is observable so bound views update; AllFileItems is a plain list. Both
        /// start empty and cannot be replaced.
        /// </summary>
        public ObservableCollection<ArchiveItem> ArchiveItems { get; } = new ObservableCollection<ArchiveItem>();

        public List<ArchiveItem> AllFileItems { get; } = new List<ArchiveItem>();

        /// <summary>
        /// 项目是否已加载
        /// </summary>
        public bool ItemsLoaded { get; set; }

        /// <summary>
        /// 是否已成功尝试过一遍列表解密
        /// </summary>
        public bool PasswordLoaded { get; internal set; }

    }
}
