#!/usr/bin/env bash
# Builds the program and the tests, starts the program with its stand-ins on fresh databases
# (start.sh), runs all tests under Mono, and stops it all again.
set -u
cd "$(dirname "$0")/.."
dotnet build tests -v q -nologo || exit 1
rm -rf src/Log src/SysSet.xml
FRESH=1 ./start.sh > .run-start.log 2>&1 &
site=$!
for i in $(seq 1 300); do grep -q "is running" .run-start.log 2>/dev/null && break; sleep 0.5; done
grep -q "is running" .run-start.log || { cat .run-start.log; kill $site; exit 1; }
# the first request compiles the site
curl -s -o /dev/null -m 120 http://127.0.0.1:8080/Sys/Login.aspx
mono "${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe" tests/bin/Tests.dll -parallel none "$@"
rc=$?
kill $site; wait $site
exit $rc
