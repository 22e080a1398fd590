#!/bin/bash
# Installs what is missing, builds Program.exe and runs it on the 32-bit Mono.
set -e
cd "$(dirname "$0")"
./setup.sh
dotnet build Program.csproj -nologo -v q
MONO_CONFIG=$PWD/.mono32/config exec .mono32/usr/bin/mono-sgen bin/Debug/net48/Program.exe "$@"
