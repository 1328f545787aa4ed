#!/usr/bin/env bash
# Builds miviVel.sln and runs the tests under Mono; the last line is "N passed, N failed".
set -u
cd "$(dirname "$0")"
# WinForms' Screen (read by 005) needs an X display under Mono: start a private Xvfb when none is set.
# Mono, and Xvfb when it is needed, are installed in one apt-get run when missing.
missing=""
command -v mono >/dev/null 2>&1 || missing="mono-complete"
if [ -z "${DISPLAY:-}" ] && ! command -v Xvfb >/dev/null 2>&1; then
    missing="$missing xvfb"
fi
if [ -n "$missing" ]; then
    apt-get update && apt-get install -y $missing || exit 1
fi
if [ -z "${DISPLAY:-}" ]; then
    xdisplay=$(mktemp)
    Xvfb -displayfd 3 -screen 0 1920x1080x24 -nolisten tcp 3>"$xdisplay" >/dev/null 2>&1 &
    xvfb_pid=$!
    trap 'kill $xvfb_pid 2>/dev/null' EXIT
    for _ in $(seq 50); do [ -s "$xdisplay" ] && break; sleep 0.1; done
    export DISPLAY=":$(head -1 "$xdisplay")"
fi
export MONO_IOMAP=all
export MONO_REGISTRY_PATH="${MONO_REGISTRY_PATH:-$(mktemp -d)}"
dotnet build miviVel.sln -nologo -v q -clp:ErrorsOnly || { echo "0 passed, 1 failed"; exit 1; }
runner=$(ls ~/.nuget/packages/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe)
out=$(mktemp -d)
mono "$runner" tests/miviVel.Tests/bin/Debug/net48/miviVel.Tests.dll -noappdomain -xml "$out/results.xml" -parallel none
rc=$?
passed=$(grep -o 'passed="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
failed=$(grep -o 'failed="[0-9]*"' "$out/results.xml" | head -1 | grep -o '[0-9]*')
echo "${passed:-0} passed, ${failed:-1} failed"
[ $rc -eq 0 ] && [ "${failed:-1}" = "0" ]
