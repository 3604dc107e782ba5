/*
 * Shared base for file-operation dialogs: it holds the chosen input files and works out where
 * output goes. The output goes either into the first file's folder or into a subfolder named after
 * that file, unless the user picks another folder. Subclasses supply Operate.
 */
using CommunityToolkit.Mvvm.Input;
using Common.Utils;
using HandyControl.Tools.Extension;
using Prism.Mvvm;
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using ViewModule.Enums;

namespace ViewModule.ViewModels
{
    public abstract partial class OperationBaseViewModel : BindableBase, IDialogResultable<bool>
    {
        private string _targetFolder;
        private bool _isOperationOriginal = true;

        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public bool IsOperationOriginal
        {
            get => _isOperationOriginal;
            set => SetProperty(ref _isOperationOriginal, value);
        }

        public string[] FileNames { get; set; }

        [RelayCommand]
        public virtual void Close()
        {
            CloseAction?.Invoke();
        }

        [RelayCommand]
        public virtual void Loaded()
        {
            // TargetFolder is copied from Folder only here. A later change to IsOperationOriginal
            // does not update it unless Loaded runs again.
            TargetFolder = Folder;
        }

        public virtual string Folder
        {
            get
            {
                if (FileNames == null || FileNames.Length == 0)
                {
                    return null;
                }

                var baseFolder = Path.GetDirectoryName(FileNames?.FirstOrDefault());

                // Only the first file decides the folder. For C:\pics\a.jpg, original mode gives
                // C:\pics and the other mode gives C:\pics\a.
                return IsOperationOriginal
                    ? baseFolder
                    : Path.Combine(baseFolder, Path.GetFileNameWithoutExtension(FileNames?.FirstOrDefault()));
            }
        }

        public string TargetFolder
        {
            get => _targetFolder;
            set => SetProperty(ref _targetFolder, value);
        }

        [RelayCommand]
        public virtual void OutputTypeChanged(OutputMode output)
        {
            // Any mode other than Original selects the per-file subfolder.
            IsOperationOriginal = output == OutputMode.Original;
        }

        [RelayCommand]
        public virtual void ChangeOutput()
        {
            var dialog = new SelectFolderDialog();
            // TargetFolder changes only when the user confirms the folder dialog.
            if (dialog.ShowDialog())
                TargetFolder = dialog.Folder;
        }

        [RelayCommand]
        public abstract Task Operate();
    }
}
