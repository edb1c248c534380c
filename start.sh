#!/usr/bin/env bash
# Starts the stand-in IDE with GroveKit loaded: the sample project's Data folder selected, and the
# sample class Sample.Customer selected for the Class Members window.
set -e
cd "$(dirname "$0")"
./setup.sh
dotnet build stubs/VsIde -v q -nologo
cd stubs/VsIde/bin/Debug/net48
[ -n "$DISPLAY" ] || run="xvfb-run -a"
MONO_IOMAP=all exec $run mono VsIde.exe ../../../Sample/Data Sample.Customer
