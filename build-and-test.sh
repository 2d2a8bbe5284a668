#!/usr/bin/env bash
# Restores and builds the whole solution into out/, then runs the tests under Mono and Xvfb.
# Prints the runner's closing line as "N passed, N failed".
set -u
cd "$(dirname "$0")"
dotnet build Galrotro.sln -nologo -v:q || exit 1
runner="${NUGET_PACKAGES:-$HOME/.nuget/packages}/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe"
rm -f out/TestResults.xml
MONO_IOMAP=all xvfb-run -a mono "$runner" out/Galrotro.Tests.dll -noshadow -xml out/TestResults.xml
status=$?
python3 - <<'PY' || exit 1
import xml.etree.ElementTree as ET
a = ET.parse("out/TestResults.xml").getroot().find("assembly")
print(f"{int(a.get('passed'))} passed, {int(a.get('failed')) + int(a.get('errors', '0'))} failed, {int(a.get('skipped'))} skipped")
PY
exit $status
