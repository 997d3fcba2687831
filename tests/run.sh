#!/bin/bash
# Builds every project of ElveRo.sln and runs the tests under mono (xvfb for the windows), one test class per
# process so that no run piles up the X server's resources; a run that hangs is stopped after 10 minutes.
# Ends with the plain line "N passed, N failed"; exits non-zero when the build or a test fails.
set -e
cd "$(dirname "$0")/.."
dotnet build ElveRo.sln -c Debug -v q -nologo -clp:ErrorsOnly
runner="$(ls -d ${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe)"
args=("$@")
if [ ${#args[@]} -eq 0 ]; then
  for c in $(grep -l '\[Fact\]\|\[Theory\]' tests/*.cs | xargs grep -ohE 'public (unsafe )?class [A-Za-z]+Tests\b' | awk '{print $NF}'); do
    args+=("-class Tests.$c")
  done
else
  args=("$(echo "$@")")
fi
passed=0; failed=0; rc=0
# the per-user settings the programs write (layouts, macros, options) go to a folder of this run
export XDG_DATA_HOME="$(mktemp -d)"
: > tests/out.log
for a in "${args[@]}"; do
  MONO_IOMAP=all timeout 600 xvfb-run -a -s "-screen 0 1600x1200x24" mono "$runner" tests/bin/Debug/net48/Tests.dll -noappdomain -parallel none $a > tests/run1.log 2>&1 && r=0 || r=$?
  cat tests/run1.log >> tests/out.log
  grep -E '\[FAIL\]' -A6 tests/run1.log || true
  line=$(grep -E 'Total: [0-9]+' tests/run1.log | tail -1)
  field() { echo "$line" | grep -oE "$1: [0-9]+" | grep -oE '[0-9]+' || echo 0; }
  t=$(field Total); f=$(field Failed); e=$(field Errors); s=$(field Skipped)
  if [ $r -ne 0 ] && [ $((f + e)) -eq 0 ]; then e=1; echo "$a: runner stopped ($r)"; fi
  passed=$((passed + t - f - s)); failed=$((failed + f + e))
  [ $r -ne 0 ] && rc=1
done
rm -f tests/run1.log
rm -rf "$XDG_DATA_HOME"
echo "$passed passed, $failed failed"
exit $rc
