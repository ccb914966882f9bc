#!/usr/bin/env bash
# Builds the native stand-ins under stubs/ (see README.md): the Win32 library, the ECO client and launcher.
set -euo pipefail
cd "$(dirname "$0")"
mkdir -p win32/out
gcc -shared -fPIC -O2 -Wall -o win32/out/libuser32.so win32/win32.c
cp win32/out/libuser32.so win32/out/USER32.DLL
cp win32/out/libuser32.so win32/out/libkernel32.so
# The ECO client and launcher stand-ins.
mkdir -p eco/out
gcc -O2 -Wall -o eco/out/eco.exe eco/eco.c
gcc -O2 -Wall -o eco/out/eco_launch.exe eco/eco_launch.c
