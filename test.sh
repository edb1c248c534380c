#!/usr/bin/env bash
# Builds GroveKit and its stand-ins and runs the tests under Mono and Xvfb.
set -e
cd "$(dirname "$0")"
./setup.sh
MONO_IOMAP=all xvfb-run -a dotnet test tests/GroveKit.Tests "$@"
