#!/usr/bin/env bash
# Installs what the build and the tests need, builds the plug-in and its tests, and runs every test under Mono.
set -euo pipefail
cd "$(dirname "$0")"

if ! command -v mono >/dev/null || ! dpkg -s libgtk-3-0 >/dev/null 2>&1; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y mono-complete libgtk-3-0
fi

dotnet build src/NunitTest/Fenvaza.Velox.Tests.csproj -c Release
out=src/NunitTest/bin/Release/net48
packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
status=0
# The plug-in's data directory (Fenvaza.Velox.dll.config) is relative: run beside the tests.
(cd "$out" && mono "$packages/nunit.consolerunner/3.16.3/tools/nunit3-console.exe" Fenvaza.Velox.Tests.dll) || status=$?
sed -n 's/.*<test-run [^>]* passed="\([0-9]*\)" failed="\([0-9]*\)".*/\1 passed, \2 failed/p' "$out/TestResult.xml"
exit $status
