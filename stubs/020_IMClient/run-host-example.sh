#!/usr/bin/env bash
# Runs the host example against the loopback stand-ins: Google Chat sign-in through the browser
# stand-in, contacts, share. Build first (dotnet build of IMHostExample and IMServiceStandIn).
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
standin="$here/../021_IMService/IMServiceStandIn/bin/Debug/net48/IMServiceStandIn.exe"
host="$here/IMHostExample/bin/Debug/net48/IMHostExample.exe"
fifo="$(mktemp -u)"; mkfifo "$fifo"; out="$(mktemp)"
mono "$standin" < "$fifo" > "$out" & standin_pid=$!
exec 3> "$fifo"
until [ -s "$out" ]; do sleep 0.2; done
base="$(head -1 "$out")"
for h in GOOGLE_ACCOUNTS GOOGLEAPIS GOOGLE_CHAT GOOGLE_PEOPLE MS_LOGIN GRAPH SLACK FACEBOOK VENDOR_SERVER; do export "IMSERVICE_${h}_BASE=$base"; done
export IMCLIENT_BROWSER="$here/browser.sh" MONO_IOMAP=all
# The stand-in starts empty each run, so the example starts without a signed-in account (Mono registry).
rm -rf "$HOME/.mono/registry/CurrentUser/software/imhostexample"
status=0
xvfb-run -a mono "$host" GoogleChat "Minutes of today" minutes.pdf "https://files.example/minutes" || status=$?
exec 3>&-; wait "$standin_pid"; tail -n +2 "$out"; rm -f "$fifo" "$out"
exit $status
