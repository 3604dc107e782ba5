#!/usr/bin/env bash
# Builds the stand-in SelectFileDialog.dll (x64) with Debian's mingw-w64 cross compiler (gcc-mingw-w64-x86-64).
# Output: stubs/SelectFileDialog/bin/x64/SelectFileDialog.dll; the program loads it from SelectFilePlugin\x64\ beside WinUnzip.exe.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p bin/x64
x86_64-w64-mingw32-gcc -O2 -s -shared -Wall -o bin/x64/SelectFileDialog.dll SelectFileDialog.c -lcomdlg32 -lole32
