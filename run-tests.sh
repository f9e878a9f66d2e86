#!/usr/bin/env bash
# Builds everything and runs all tests with xunit's console runner under Mono, in an X display of
# Xvfb, with the serial line's stand-in preloaded. Ends with the line "N passed, N failed".
set -u
top=$(cd "$(dirname "$0")" && pwd)
dotnet build "$top/FileManager.sln" -nologo -v q || exit 1

packages=$(dotnet nuget locals global-packages -l | sed 's/^global-packages: //')
runner="$packages/xunit.runner.console/2.9.3/tools/net472/xunit.console.exe"
tests="$top/tests/FileManager.Tests/bin/Debug/net48"
log=$(mktemp)
cd "$tests"
LD_PRELOAD="$top/stubs/ReceiverStandIn/bin/Debug/net48/libptyioctl.so" \
  xvfb-run -a mono "$runner" FileManager.Tests.dll -noappdomain -parallel none 2>&1 | tee "$log"
status=${PIPESTATUS[0]}

summary=$(grep -E 'Total: [0-9]+, Errors: [0-9]+, Failed: [0-9]+, Skipped: [0-9]+' "$log" | tail -n 1)
rm -f "$log"
if [ -z "$summary" ]; then
  echo "0 passed, 1 failed"
  exit 1
fi
total=$(echo "$summary" | sed -E 's/.*Total: ([0-9]+).*/\1/')
errors=$(echo "$summary" | sed -E 's/.*Errors: ([0-9]+).*/\1/')
failed=$(echo "$summary" | sed -E 's/.*Failed: ([0-9]+).*/\1/')
skipped=$(echo "$summary" | sed -E 's/.*Skipped: ([0-9]+).*/\1/')
echo "$((total - failed - skipped)) passed, $((failed + errors)) failed"
exit $status
