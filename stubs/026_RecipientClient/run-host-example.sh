#!/usr/bin/env bash
# Runs the contacts host example against the loopback stand-ins (stubs/028_RecipientService/ContactsStandIn):
# google and outlook sign in through the browser stand-in (stubs/020_IMClient/browser.sh as xdg-open);
# exchange and ldap show their sign-in dialog (on $DISPLAY, else on a virtual one), to be filled in
# with the values printed first. Build first (dotnet build of HostExample and ContactsStandIn).
# Usage: run-host-example.sh google|outlook|outlookpo|exchange|ldap
set -euo pipefail
here="$(cd "$(dirname "$0")" && pwd)"
standin="$here/../028_RecipientService/ContactsStandIn/bin/Debug/net48/ContactsStandIn.exe"
host="$here/HostExample/bin/Debug/net48/RecipientHostExample.exe"
browser="$(mktemp -d)"; ln -s "$here/../020_IMClient/browser.sh" "$browser/xdg-open"
fifo="$(mktemp -u)"; mkfifo "$fifo"; out="$(mktemp)"
mono "$standin" < "$fifo" > "$out" & standin_pid=$!
exec 3> "$fifo"
until [ "$(wc -l < "$out")" -ge 8 ]; do sleep 0.2; done
while IFS= read -r setting; do export "$setting"; done < "$out"
export PATH="$browser:$PATH" MONO_IOMAP=all
# The stand-ins start empty each run, so the example starts without a signed-in profile (Mono registry).
rm -rf "$HOME/.mono/registry/CurrentUser/software/recipienthostexample"
status=0
if [ -n "${DISPLAY:-}" ]; then mono "$host" "$1" || status=$?; else xvfb-run -a mono "$host" "$1" || status=$?; fi
exec 3>&-; wait "$standin_pid"; rm -rf "$fifo" "$out" "$browser"
exit $status
