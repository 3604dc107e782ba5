/* Stand-in for the native SelectFileDialog.dll that ViewModule.SelectFilePlugin.SelectFileHelper loads from
   SelectFilePlugin\x64\: OpenSelectFileDialog shows the system's multi-select open-file dialog and hands back
   the chosen paths. */
#include <windows.h>
#include <commdlg.h>
#include <objbase.h>

#define BUFFER_CHARS 32768

/* *array receives one CoTaskMemAlloc block: *length pointers followed by the UTF-16 paths they point to, so the
   caller's single Marshal.FreeCoTaskMem releases everything. Nothing chosen (or cancelled): NULL and 0. */
__declspec(dllexport) void __cdecl OpenSelectFileDialog(wchar_t ***array, int *length)
{
    *array = NULL;
    *length = 0;

    wchar_t *buffer = (wchar_t *)calloc(BUFFER_CHARS, sizeof(wchar_t));
    if (buffer == NULL) return;

    OPENFILENAMEW ofn = {0};
    ofn.lStructSize = sizeof(ofn);
    ofn.hwndOwner = GetActiveWindow();
    ofn.lpstrFilter = L"All Files\0*.*\0";
    ofn.lpstrFile = buffer;
    ofn.nMaxFile = BUFFER_CHARS;
    ofn.Flags = OFN_ALLOWMULTISELECT | OFN_EXPLORER | OFN_FILEMUSTEXIST | OFN_PATHMUSTEXIST | OFN_NOCHANGEDIR;

    if (!GetOpenFileNameW(&ofn) || buffer[0] == L'\0')
    {
        free(buffer);
        return;
    }

    /* One file: "C:\dir\a.txt\0\0". Several: "C:\dir\0a.txt\0b.txt\0\0" (the folder, then the names). */
    const wchar_t *folder = buffer;
    size_t folderLen = wcslen(folder);
    const wchar_t *names = folder + folderLen + 1;
    int single = names[0] == L'\0';
    int needSeparator = folderLen > 0 && folder[folderLen - 1] != L'\\';

    int count = 0;
    size_t chars = 0;
    if (single)
    {
        count = 1;
        chars = folderLen + 1;
    }
    else
    {
        for (const wchar_t *name = names; *name; name += wcslen(name) + 1)
        {
            count++;
            chars += folderLen + needSeparator + wcslen(name) + 1;
        }
    }

    wchar_t **block = (wchar_t **)CoTaskMemAlloc(count * sizeof(wchar_t *) + chars * sizeof(wchar_t));
    if (block == NULL)
    {
        free(buffer);
        return;
    }

    wchar_t *text = (wchar_t *)(block + count);
    if (single)
    {
        block[0] = text;
        memcpy(text, folder, (folderLen + 1) * sizeof(wchar_t));
    }
    else
    {
        int i = 0;
        for (const wchar_t *name = names; *name; name += wcslen(name) + 1)
        {
            size_t nameLen = wcslen(name);
            block[i++] = text;
            memcpy(text, folder, folderLen * sizeof(wchar_t));
            text += folderLen;
            if (needSeparator) *text++ = L'\\';
            memcpy(text, name, (nameLen + 1) * sizeof(wchar_t));
            text += nameLen + 1;
        }
    }

    free(buffer);
    *array = block;
    *length = count;
}
