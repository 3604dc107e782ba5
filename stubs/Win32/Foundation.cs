// Stand-in for the Windows.Win32.Foundation types Microsoft.Windows.CsWin32 would generate: HWND, BOOL, PWSTR and
// FreeLibrarySafeHandle, with the conversions their callers use.
using System.Runtime.InteropServices;
using Microsoft.Win32.SafeHandles;

namespace Windows.Win32.Foundation;

public readonly struct HWND(nint value)
{
    public readonly nint Value = value;

    public static explicit operator HWND(nint value) => new(value);
}

public readonly struct BOOL(int value)
{
    public readonly int Value = value;

    public static implicit operator BOOL(bool value) => new(value ? 1 : 0);
}

public readonly unsafe struct PWSTR(char* value)
{
    public readonly char* Value = value;

    public static implicit operator PWSTR(char* value) => new(value);
}

/// <summary>A module handle from LoadLibrary, freed with FreeLibrary.</summary>
public class FreeLibrarySafeHandle() : SafeHandleZeroOrMinusOneIsInvalid(true)
{
    [DllImport("kernel32")]
    private static extern int FreeLibrary(nint hLibModule);

    protected override bool ReleaseHandle() => FreeLibrary(handle) != 0;
}
