#!/usr/bin/env bash
# Builds the native stand-ins under stubs/ (see README.md): the Win32 library.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p win32/out
gcc -shared -fPIC -O2 -Wall -o win32/out/libuser32.so win32/win32.c
cp win32/out/libuser32.so win32/out/USER32.DLL
cp win32/out/libuser32.so win32/out/libkernel32.so
