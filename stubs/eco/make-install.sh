#!/usr/bin/env bash
# Lays out a stand-in ECO install folder (stubs/eco; NOT the game): the client and launcher
# stand-ins, eco.ver, launch.dat (UTF-16 with every byte inverted, the launcher's file format)
# pointing at the member-site stand-in on 127.0.0.1:PORT, and the user data that
# Client.BackupUserData copies. Usage: make-install.sh DIR [PORT] [SSO(1|0)]
set -euo pipefail
here=$(cd "$(dirname "$0")" && pwd)
dir=$1; port=${2:-8780}; sso=${3:-1}
mkdir -p "$dir"/config "$dir"/chat "$dir"/mail_1 "$dir"/data/scrshot
cp "$here"/out/eco.exe "$here"/out/eco_launch.exe "$dir"/
echo 100 > "$dir"/eco.ver
printf '%s\r\n' \
	'# launch settings' \
	"LAUNCH_SINGLESIGNON_ENABLE,\"$sso\"" \
	"LAUNCH_SINGLESIGNON_URL,\"http://127.0.0.1:$port/front/member/onetimepassword.aspx\"" \
	'LAUNCH_UPINFO_DL_URL,"127.0.0.1"' \
	"LAUNCH_PATCHDATA_DL_PORT,\"$port\"" \
	'LAUNCH_PATCHDATA_DL_PATH,"patch"' \
	| iconv -f UTF-8 -t UTF-16LE | perl -0777 -pe '$_ = ~$_' > "$dir"/launch.dat
[ -f "$dir"/eco.ini ] || printf '[Option]\r\nSound=1\r\n' > "$dir"/eco.ini
[ -f "$dir"/ecownd.ini ] || printf '[Window]\r\nX=0\r\n' > "$dir"/ecownd.ini
[ -f "$dir"/config/user.cfg ] || echo 'config' > "$dir"/config/user.cfg
[ -f "$dir"/mail_1/mail.txt ] || echo 'mail' > "$dir"/mail_1/mail.txt
[ -f "$dir"/data/scrshot/shot.bmp ] || echo 'shot' > "$dir"/data/scrshot/shot.bmp
echo "$dir"
