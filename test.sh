#!/bin/bash
# Installs what is missing, builds the program and its tests, and runs the tests on the 32-bit Mono.
set -e
cd "$(dirname "$0")"
./setup.sh
dotnet build tests/Program.Tests.csproj -nologo -v q
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
MONO_CONFIG=$PWD/.mono32/config .mono32/usr/bin/mono-sgen "$packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe" tests/bin/Debug/net48/Program.Tests.dll "$@"
