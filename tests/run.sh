#!/bin/bash
# Builds every project of ElveRo.sln and runs the tests under mono (xvfb for the windows).
# Ends with the plain line "N passed, N failed"; exits non-zero when the build or a test fails.
set -e
cd "$(dirname "$0")/.."
dotnet build ElveRo.sln -c Debug -v q -nologo -clp:ErrorsOnly
runner="$(ls -d ${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)"
set +e
MONO_IOMAP=all xvfb-run -a mono "$runner" tests/bin/Debug/net48/Tests.dll -noappdomain -parallel none "$@" | tee tests/out.log
rc=${PIPESTATUS[0]}
set -e
line=$(grep -E 'Total: [0-9]+' tests/out.log | tail -1)
field() { echo "$line" | grep -oE "$1: [0-9]+" | grep -oE '[0-9]+' || echo 0; }
total=$(field Total); failed=$(field Failed); errors=$(field Errors); skipped=$(field Skipped)
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $rc
