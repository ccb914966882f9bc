#!/usr/bin/env bash
# The README's start command: builds everything, lays out the stand-in ECO install folder, starts the
# member-site stand-in and runs EcoLoginWizard under Mono with the stand-ins (arguments are passed on:
# /ghid:ID /pass:PASSWORD /atid:ATTRID). Needs a display (or run it under xvfb-run -a).
set -euo pipefail
root=$(cd "$(dirname "$0")/.." && pwd)
port=${ECO_SITE_PORT:-8780}
install=${ECO_INSTALL_DIR:-$HOME/EcoStandIn/ECO}

bash "$root/stubs/build.sh"
dotnet build "$root/EcoLoginWizard.sln" -nologo -v q
bash "$root/stubs/eco/make-install.sh" "$install" "$port" 1 > /dev/null
mono "$root/stubs/membersite/bin/Debug/net48/membersite.exe" "$root/stubs/membersite/accounts.txt" "$port" > "$install/membersite.log" 2>&1 &
site=$!
trap 'kill $site 2> /dev/null' EXIT

echo "ECO install folder (pick its eco.exe when the program asks): $install"
echo "member-site stand-in: http://127.0.0.1:$port/ (accounts: stubs/membersite/accounts.txt, log: $install/membersite.log)"
MONO_IOMAP=all LD_LIBRARY_PATH="$root/stubs/win32/out" \
MONO_BROWSER_ENGINE=webkit MONO_PATH="$root/stubs/browser/out" ECO_MEMBER_SITE="http://127.0.0.1:$port" \
	mono "$root/EcoLoginWizard/bin/Debug/net48/EcoLoginWizard.exe" "$@"
