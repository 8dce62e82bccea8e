#!/usr/bin/env bash
# Builds the game and its tests, runs them under Xvfb with Mono and prints "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build Tests.csproj -c Debug -nologo -v q 2>&1 | grep -E "error" ; 
[ "${PIPESTATUS[0]}" = 0 ] || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
rm -f results.xml
MONO_IOMAP=all xvfb-run -a -s "-screen 0 800x600x24" mono "$runner" bin/Debug/net48/Tests.dll -parallel none -noappdomain -xml results.xml "$@"
python3 - <<'PY'
import sys, xml.etree.ElementTree as ET
try:
    a = ET.parse("results.xml").getroot().find("assembly")
    t, f, e = int(a.get("total")), int(a.get("failed")), int(a.get("errors"))
    s = int(a.get("skipped"))
except Exception as x:
    print("no results:", x); print("0 passed, 1 failed"); sys.exit(1)
print(f"{t - f - s} passed, {f + e} failed")
sys.exit(1 if f + e or t == 0 else 0)
PY
