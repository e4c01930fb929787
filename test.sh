#!/usr/bin/env bash
# Builds every project of the solution and runs the tests under Mono and Xvfb.
set -euo pipefail
cd "$(dirname "$0")"
export MONO_IOMAP=all
for c in stubs/native/*.c; do  # native stand-ins (see README)
  gcc -shared -fPIC -O2 -o "stubs/native/lib$(basename "$c" .c).so" "$c" -lpthread
done
dotnet build ElleLix.sln -c Release -nologo -v q
# The runner is copied next to the tests: on Mono a new AppDomain (ScriptImports makes one) takes
# the base directory of the process, and must find the tested assemblies there.
cp ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/* tests/bin/Release/
runner=tests/bin/Release/xunit.console.exe
status=0
# MONO_PATH: the script-library domains that ScriptImports creates load ScriptFx from the tests' folder.
MONO_PATH="$PWD/tests/bin/Release" xvfb-run -a mono "$runner" tests/bin/Release/Tests.dll -noshadow -xml tests/bin/Release/results.xml || status=$?
python3 - <<'PY'
import xml.etree.ElementTree as ET
a = ET.parse("tests/bin/Release/results.xml").getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', 0))} failed, {int(a.get('skipped'))} skipped")
PY
exit $status
