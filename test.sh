#!/usr/bin/env bash
# Builds everything and runs all the tests under Mono; prints "N passed, N failed" at the end.
set -uo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
dotnet build Security.slnx -v q -nologo || exit 1
mono ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe out/Security.Tests.dll | tee out/tests.txt
rc=${PIPESTATUS[0]}
grep -o 'Total: [0-9]*, Errors: [0-9]*, Failed: [0-9]*' out/tests.txt | awk -F'[:,] *' '{print "tests: " $2-$4-$6 " passed, " $4+$6 " failed"}'
exit $rc
