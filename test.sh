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
[ -x /usr/sbin/vsftpd ] || missing+=(vsftpd)
[ -x /usr/sbin/slapd ] || missing+=(slapd)
if [ ${#missing[@]} -gt 0 ]; then
  apt-get update -qq
  DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${missing[@]}"
fi
export MONO_IOMAP=all
dotnet build ClientApps.sln -nologo -v q
# Each test project runs on its own, with a Mono registry of its own (HKLM under MONO_REGISTRY_PATH, HKCU under
# $HOME/.mono), so that projects do not see each other's keys; dotnet keeps its own state in the real home.
# A server number of its own, so that other xvfb-run users on the machine do not race for the same display.
export DOTNET_CLI_HOME="${DOTNET_CLI_HOME:-$HOME}" NUGET_PACKAGES="${NUGET_PACKAGES:-$HOME/.nuget/packages}"
rm -rf /tmp/clientapps-registry
failed=0
for proj in tests/*/*.Tests.csproj; do
  name=$(basename "$proj" .csproj)
  mkdir -p /tmp/clientapps-registry/$name/home
  HOME=/tmp/clientapps-registry/$name/home MONO_REGISTRY_PATH=/tmp/clientapps-registry/$name/hklm \
    xvfb-run -a -n $((200 + $$ % 700)) -s "-screen 0 1280x1024x24 -maxclients 512 -ac" \
    dotnet test "$proj" --no-build -nologo || failed=1
done
exit $failed
