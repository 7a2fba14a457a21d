#!/usr/bin/env bash
# Builds the whole solution and runs every test. Installs Mono and Xvfb where missing.
set -euo pipefail
cd "$(dirname "$0")"
missing=()
command -v mono >/dev/null 2>&1 || missing+=(mono-complete)
command -v xvfb-run >/dev/null 2>&1 || missing+=(xvfb)
command -v xauth >/dev/null 2>&1 || missing+=(xauth)
command -v gcc >/dev/null 2>&1 || missing+=(gcc libc6-dev)
command -v openssl >/dev/null 2>&1 || missing+=(openssl)
command -v curl >/dev/null 2>&1 || missing+=(curl)
command -v sshd >/dev/null 2>&1 || [ -x /usr/sbin/sshd ] || missing+=(openssh-server)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi
export MONO_IOMAP=all
dotnet build ClientApps.sln -nologo -v q
# A server number of its own, so that other xvfb-run users on the machine do not race for the same display.
xvfb-run -a -n $((200 + $$ % 700)) -s "-screen 0 1280x1024x24" dotnet test ClientApps.sln --no-build -nologo
